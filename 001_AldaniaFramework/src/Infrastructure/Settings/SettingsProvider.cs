using System.Reflection;
using System.Text.Json;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings.Events;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Aldania.Framework.Infrastructure.Settings;

public interface ISettingsProvider
{
	T? GetSettings<T>() where T : SettingsBase;
	IEnumerable<SettingsBase> GetAllSettings();
	Task NotifySettingsChangedAsync( SettingsBase settings );
	IEnumerable<(SettingsBase Settings, string PropertyName)> SearchSettings( string term );
}

public class SettingsRegistrationOptions
{
	public IList<Type> DiscoveredSettingsTypes { get; } = new List<Type>();

	/// <summary>The JSON file the settings are kept in, in the user's application-data folder.</summary>
	public string FilePath { get; set; } = Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create ),
		Assembly.GetEntryAssembly()?.GetName().Name ?? "Aldania", "settings.json" );
}

/// <summary>
/// Holds the registered settings models (singletons), loads them from and saves them to the
/// settings file, and publishes SettingsModelChanged after a load and after each change.
/// </summary>
public class SettingsProvider( IServiceProvider services, IOptions<SettingsRegistrationOptions> options, IMessageBus bus ) : ISettingsProvider
{
	private readonly SettingsBase[] _settings = options.Value.DiscoveredSettingsTypes.Select( t => (SettingsBase) services.GetRequiredService( t ) ).ToArray();
	private readonly string _path = options.Value.FilePath;

	/// <summary>A smoke run (started with --smoke) counts the first-run dialogs as seen.</summary>
	public bool IsSmokeRun { get; } = System.Environment.GetCommandLineArgs().Contains( "--smoke" );

	public T? GetSettings<T>() where T : SettingsBase => _settings.OfType<T>().FirstOrDefault();

	public IEnumerable<SettingsBase> GetAllSettings() => _settings;

	public async Task LoadSettingsAsync()
	{
		if ( File.Exists( _path ) )
		{
			var saved = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>( await File.ReadAllTextAsync( _path ) )!;
			foreach ( var settings in _settings.Where( s => saved.ContainsKey( s.SettingsId ) ) )
			{
				var values = saved[settings.SettingsId];
				settings.RestoreFromSnapshot( settings.ValueProperties().Where( p => values.ContainsKey( p.Name ) )
					.ToDictionary( p => p.Name, p => values[p.Name].Deserialize( p.PropertyType ) ) );
			}
		}
		foreach ( var settings in _settings ) await SettingsModelChanged.PublishAsync( bus, settings );
	}

	/// <summary>Saves all settings to the file, then tells the consumers of this model.</summary>
	public async Task NotifySettingsChangedAsync( SettingsBase settings )
	{
		Directory.CreateDirectory( Path.GetDirectoryName( _path )! );
		await File.WriteAllTextAsync( _path, JsonSerializer.Serialize( _settings.ToDictionary( s => s.SettingsId, s => s.CreateSnapshot() ) ) );
		await SettingsModelChanged.PublishAsync( bus, settings );
	}

	/// <summary>
	/// One result per visible setting whose label, description or group contains the term, or
	/// every visible setting of a section whose name contains it.
	/// </summary>
	public IEnumerable<(SettingsBase Settings, string PropertyName)> SearchSettings( string term ) =>
		from settings in _settings.Where( s => s.ShowInPanel )
		from setting in SettingsPropertyCache.GetSettingProperties( settings.GetType() ).Where( p => !p.Attribute.Hide )
		where new[] { settings.DisplayName, setting.Attribute.Label, setting.Attribute.Description, setting.Attribute.Group }
			.Any( text => text?.Contains( term.Trim(), StringComparison.OrdinalIgnoreCase ) == true )
		select (settings, setting.Property.Name);
}

public static class SettingsRegistrationExtensions
{
	/// <summary>
	/// Registers each settings model found in the assemblies (a singleton, listed in
	/// SettingsRegistrationOptions), the provider and the editor registry.
	/// </summary>
	public static IServiceCollection AddSettingsProvider( this IServiceCollection services, params Assembly[] assemblies )
	{
		foreach ( var type in assemblies.SelectMany( AssemblyTypes.Get ).Where( t => t.IsSubclassOf( typeof( SettingsBase ) ) && !t.IsAbstract && !t.ContainsGenericParameters ) )
		{
			services.TryAddSingleton( type );
			services.Configure<SettingsRegistrationOptions>( o =>
			{
				if ( !o.DiscoveredSettingsTypes.Contains( type ) ) o.DiscoveredSettingsTypes.Add( type );
			} );
		}
		services.TryAddSingleton<SettingsProvider>();
		services.TryAddSingleton<ISettingsProvider>( sp => sp.GetRequiredService<SettingsProvider>() );
		services.TryAddSingleton<ISettingsEditorRegistry, SettingsEditorRegistry>();
		return services;
	}
}
