using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>The plugin registry's index: the plugins it offers.</summary>
public class PluginRegistry
{
	public List<RegistryPluginEntry> Plugins { get; set; } = [];
}

public class RegistryPluginEntry
{
	public string Id { get; set; } = "";
	public string Name { get; set; } = "";
	public string Version { get; set; } = "";
	/// <summary>Where the plugin's .dll or .zip is downloaded from.</summary>
	public string Uri { get; set; } = "";
	public bool IsDevPlugin { get; set; }
	public bool IsPreview { get; set; }
	/// <summary>Platform names; none means every platform.</summary>
	public string[]? Platforms { get; set; }

	public Platform[]? ParsedPlatforms => Platforms?.Select( p => Enum.TryParse<Platform>( p, true, out var platform ) ? platform : (Platform?) null ).OfType<Platform>().ToArray();

	public bool SupportsPlatform( Platform platform ) => Platforms == null || ParsedPlatforms!.Contains( platform );
}

public interface IPluginRegistryService
{
	/// <summary>Null when the registry gives no index.</summary>
	Task<PluginRegistry?> FetchRegistryAsync();
}

/// <summary>
/// Reads the index at PluginSettings.RegistryUrl; relative addresses (the registry's and its
/// entries') are taken from the app's own address and the index's.
/// </summary>
public class PluginRegistryService( PluginSettings settings, IHttpClientFactory httpClients, NavigationManager navigation ) : IPluginRegistryService
{
	public async Task<PluginRegistry?> FetchRegistryAsync()
	{
		var url = new Uri( new Uri( navigation.BaseUri ), settings.RegistryUrl );
		var registry = await httpClients.CreateClient().GetFromJsonAsync<PluginRegistry>( url );
		foreach ( var entry in registry?.Plugins ?? [] ) entry.Uri = new Uri( url, entry.Uri ).ToString();
		return registry;
	}
}
