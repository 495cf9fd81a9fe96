using Aldania.Framework.Components.Kbd;
using Aldania.Framework.Infrastructure.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Aldania.Framework.Infrastructure.Keyboard;

public interface IKeyBindingService
{
	/// <summary>True while a recorder is on screen: chords pressed then are being recorded, not run.</summary>
	bool IsRecording { get; set; }
	IEnumerable<ResolvedKeyBinding> GetAll();
	IEnumerable<IGrouping<string, ResolvedKeyBinding>> GetByCategory();
	Task InvokeAsync( string id );
	bool TryFindConflict( string id, KeyBinding binding, out string? conflictingId );
	Task SetBindingAsync( string id, KeyBinding binding );
	Task ReassignAsync( string id, KeyBinding binding );
	Task UnbindAsync( string id );
	Task ResetAsync( string id );
}

/// <summary>
/// The registered actions with the user's chords from KeyBindingSettings. Each change is saved at
/// once, and its SettingsModelChanged makes MtKeyBindings bind the new chords.
/// </summary>
public class KeyBindingService( IEnumerable<KeyBindingAction> actions, ISettingsProvider settingsProvider, IServiceProvider services ) : IKeyBindingService
{
	private KeyBindingSettings Settings => settingsProvider.GetSettings<KeyBindingSettings>()!;

	public IEnumerable<ResolvedKeyBinding> GetAll() => actions.Select( a =>
	{
		KeyBinding? binding = Settings.Overrides.TryGetValue( a.Id, out KeyBinding? custom ) ? custom : a.DefaultBinding;
		return new ResolvedKeyBinding( a.Id, a.DisplayName, a.Description, a.Category, binding, binding != a.DefaultBinding );
	} );

	public IEnumerable<IGrouping<string, ResolvedKeyBinding>> GetByCategory() => GetAll().GroupBy( b => b.Category );

	public bool IsRecording { get; set; }

	public Task InvokeAsync( string id ) => IsRecording ? Task.CompletedTask : actions.First( a => a.Id == id ).InvokeAsync( services );

	/// <summary>A chord conflicts when another action holds the same one now.</summary>
	public bool TryFindConflict( string id, KeyBinding binding, out string? conflictingId )
	{
		conflictingId = GetAll().FirstOrDefault( b => b.Id != id && b.CurrentBinding == binding )?.Id;
		return conflictingId is not null;
	}

	public Task SetBindingAsync( string id, KeyBinding binding ) => SaveAsync( id, binding );

	/// <summary>Gives the chord to this action and removes it from the action that held it.</summary>
	public Task ReassignAsync( string id, KeyBinding binding )
	{
		if ( TryFindConflict( id, binding, out string? other ) ) Settings.Overrides[other!] = null;
		return SaveAsync( id, binding );
	}

	public Task UnbindAsync( string id ) => SaveAsync( id, null );

	public Task ResetAsync( string id )
	{
		Settings.Overrides.Remove( id );
		return settingsProvider.NotifySettingsChangedAsync( Settings );
	}

	private Task SaveAsync( string id, KeyBinding? binding )
	{
		Settings.Overrides[id] = binding;
		return settingsProvider.NotifySettingsChangedAsync( Settings );
	}
}

public static class KeyBindingRegistrationExtensions
{
	/// <summary>The key-binding service (per user scope) and the platform detector of the machine the app runs on.</summary>
	public static IServiceCollection AddKeyBindings( this IServiceCollection services )
	{
		services.TryAddScoped<IKeyBindingService, KeyBindingService>();
		services.TryAddSingleton<IPlatformDetector, HostPlatformDetector>();
		return services;
	}

	public static IServiceCollection AddKeyBindingAction( this IServiceCollection services, KeyBindingAction action ) => services.AddSingleton( action );
}
