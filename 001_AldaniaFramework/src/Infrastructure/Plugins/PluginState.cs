using System.Reflection;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// The installed plugins. Each one lives in its own folder under the plugins folder, where the
/// start loads it from; its bus consumers are subscribed while it is loaded and filtered while it
/// is disabled. Which plugins are disabled is kept in PluginSettings.
/// </summary>
public class PluginState( PluginSettings settings, ISettingsProvider settingsProvider, PluginLoader loader, IMessageBus bus, IServiceProvider services )
{
	private readonly List<PluginInfo> _plugins = [];

	public event EventHandler? StateChanged;

	public IReadOnlyCollection<PluginInfo> Plugins { get { lock ( _plugins ) return _plugins.ToArray(); } }

	public string? PluginDirectory => settings.PluginDirectory;

	public bool PluginsActive => settings.PluginsActive;

	public IEnumerable<PluginComponentMetadata> EnabledContextPanelComponentsMetadata =>
		PluginsActive ? Plugins.Where( p => p.IsEnabled ).SelectMany( p => p.ContextPanelComponents ) : [];

	public PluginInfo? GetPlugin( string id ) => Plugins.FirstOrDefault( p => p.Manifest.Id == id );

	public bool BlocksConsumersFrom( Assembly assembly ) => Plugins.Any( p => p.Assembly == assembly && !( p.IsEnabled && PluginsActive ) );

	/// <summary>Loads the plugins in the plugins folder (the start's initialization step).</summary>
	public Task LoadAsync()
	{
		foreach ( var plugin in loader.LoadPluginsFromDirectory( settings.PluginDirectory ).Where( p => GetPlugin( p.Manifest.Id ) == null ) )
			Add( plugin );
		StateChanged?.Invoke( this, EventArgs.Empty );
		return Task.CompletedTask;
	}

	/// <summary>
	/// Adds a loaded plugin; one from outside the plugins folder is copied into a folder of its own there.
	/// </summary>
	public Task RegisterPluginAsync( PluginInfo plugin )
	{
		if ( GetPlugin( plugin.Manifest.Id ) != null )
			throw new InvalidOperationException( $"Plugin '{plugin.Manifest.Id}' is already registered." );
		if ( FolderOf( plugin ) == null )
		{
			var target = Path.Combine( settings.PluginDirectory, Path.GetFileNameWithoutExtension( plugin.SourcePath )!, Path.GetFileName( plugin.SourcePath )! );
			Directory.CreateDirectory( Path.GetDirectoryName( target )! );
			File.Copy( plugin.SourcePath!, target, true );
			plugin.SourcePath = target;
		}
		Add( plugin );
		StateChanged?.Invoke( this, EventArgs.Empty );
		return Task.CompletedTask;
	}

	/// <summary>Replaces an installed plugin of the same id (and its folder, if the new one lives elsewhere).</summary>
	public Task RegisterOrUpgradePluginAsync( PluginInfo plugin )
	{
		if ( GetPlugin( plugin.Manifest.Id ) is { } installed )
		{
			Unload( installed );
			if ( FolderOf( installed ) != FolderOf( plugin ) ) DeleteFolder( installed );
		}
		return RegisterPluginAsync( plugin );
	}

	public Task EnablePluginAsync( string id ) => SetEnabledAsync( id, true );

	public Task DisablePluginAsync( string id ) => SetEnabledAsync( id, false );

	/// <summary>Unloads the plugin and deletes its folder.</summary>
	public async Task RemovePluginAsync( string id )
	{
		if ( GetPlugin( id ) is not { } plugin ) return;
		Unload( plugin );
		DeleteFolder( plugin );
		settings.DisabledPlugins.Remove( id );
		await settingsProvider.NotifySettingsChangedAsync( settings );
		StateChanged?.Invoke( this, EventArgs.Empty );
	}

	private async Task SetEnabledAsync( string id, bool enabled )
	{
		if ( GetPlugin( id ) is not { } plugin ) return;
		plugin.IsEnabled = enabled;
		settings.DisabledPlugins.Remove( id );
		if ( !enabled ) settings.DisabledPlugins.Add( id );
		await settingsProvider.NotifySettingsChangedAsync( settings );
		StateChanged?.Invoke( this, EventArgs.Empty );
	}

	/// <summary>Subscribes the plugin's consumers (found as the bus scan finds them) and lists it.</summary>
	private void Add( PluginInfo plugin )
	{
		plugin.IsEnabled = !settings.DisabledPlugins.Contains( plugin.Manifest.Id );
		foreach ( var registration in BusAssemblyScan.Get( plugin.Assembly ).Consumers )
		{
			var consumer = ActivatorUtilities.CreateInstance( services, registration.ConsumerType );
			BusMethod( nameof( IMessageBus.Subscribe ), registration.MessageType ).Invoke( bus, [consumer] );
			plugin.Consumers.Add( (registration.MessageType, consumer) );
		}
		lock ( _plugins ) _plugins.Add( plugin );
	}

	private void Unload( PluginInfo plugin )
	{
		foreach ( var (messageType, consumer) in plugin.Consumers )
			BusMethod( nameof( IMessageBus.Unsubscribe ), messageType ).Invoke( bus, [consumer] );
		lock ( _plugins ) _plugins.Remove( plugin );
		plugin.LoadContext.Unload();
	}

	private static MethodInfo BusMethod( string name, Type messageType ) => typeof( IMessageBus ).GetMethod( name )!.MakeGenericMethod( messageType );

	/// <summary>The plugin's own folder in the plugins folder; null when it lives elsewhere.</summary>
	private string? FolderOf( PluginInfo plugin )
	{
		var relative = Path.GetRelativePath( settings.PluginDirectory, plugin.SourcePath! );
		var parts = relative.Split( Path.DirectorySeparatorChar );
		return parts.Length > 1 && parts[0] != ".." && !Path.IsPathRooted( relative ) ? Path.Combine( settings.PluginDirectory, parts[0] ) : null;
	}

	private void DeleteFolder( PluginInfo plugin )
	{
		if ( FolderOf( plugin ) is { } folder && Directory.Exists( folder ) ) Directory.Delete( folder, true );
	}
}
