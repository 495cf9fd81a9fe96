using Aldania.Framework.Components.FeatureFlags;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings;
using Aldania.Framework.Infrastructure.Settings.Events;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Aldania.Framework.Infrastructure.FeatureFlags;

public record FeatureFlag( string Feature, bool Enabled );

public interface IFeatureFlagService
{
	Task<IEnumerable<FeatureFlag>> GetFeatureFlagsAsync( bool enabledOnly );
}

/// <summary>The flags the registered feature-flag settings sections declare, with their values.</summary>
public class FeatureFlagService( ISettingsProvider settings ) : IFeatureFlagService
{
	public Task<IEnumerable<FeatureFlag>> GetFeatureFlagsAsync( bool enabledOnly ) => Task.FromResult(
		settings.GetAllSettings().OfType<FeatureFlagsSettingsBase>()
			.SelectMany( s => s.GetFeatureFlags().Select( f => new FeatureFlag( f.Key, s.GetFlagValue( f.Key ) ) ) )
			.Where( f => f.Enabled || !enabledOnly ) );
}

/// <summary>Refreshes the flag state when a feature-flag section is loaded or saved.</summary>
internal sealed class FeatureFlagSettingsConsumer( DefaultFeatureFlagStateProvider provider ) : IConsumer<SettingsModelChanged>
{
	public Task Consume( SettingsModelChanged message )
	{
		if ( message.Settings is FeatureFlagsSettingsBase ) provider.NotifyStateChanged();
		return Task.CompletedTask;
	}
}

public static class FeatureFlagRegistrationExtensions
{
	/// <summary>
	/// The flag service and the state provider that CascadingFeatureFlagState reads; the provider
	/// subscribes to settings changes (the bus scan skips FeatureFlags consumers).
	/// </summary>
	public static IServiceCollection AddFeatureFlags( this IServiceCollection services )
	{
		services.TryAddSingleton<IFeatureFlagService, FeatureFlagService>();
		services.TryAddSingleton( sp =>
		{
			var provider = ActivatorUtilities.CreateInstance<DefaultFeatureFlagStateProvider>( sp );
			sp.GetRequiredService<IMessageBus>().Subscribe<SettingsModelChanged>( new FeatureFlagSettingsConsumer( provider ) );
			return provider;
		} );
		services.TryAddSingleton<FeatureFlagStateProvider>( sp => sp.GetRequiredService<DefaultFeatureFlagStateProvider>() );
		return services;
	}
}
