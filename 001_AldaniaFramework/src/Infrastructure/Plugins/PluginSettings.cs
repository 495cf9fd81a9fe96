/*
 * Plugin settings shown under the "Plugins" heading: a master switch, the folder plugins live in,
 * the address of the registry index and the names of plugins the user turned off.
 */
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// Where plugins are kept and found, whether they run, and which of them the user disabled.
/// </summary>
public class PluginSettings : SettingsBase
{
	public override string DisplayName => "Plugins";

	[Setting( "Plugins active", Description = "Off disables every plugin" )]
	public bool PluginsActive { get; set; } = true;

	/// <summary>
	/// Defaults to the application-data folder, then the entry assembly's name ("Aldania" when
	/// there is none), then "plugins". The Create option makes sure the application-data folder
	/// exists.
	/// </summary>
	[Setting( "Plugins folder" )]
	public string PluginDirectory { get; set; } = Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create ),
		System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "Aldania", "plugins" );

	[Setting( "Plugin registry", Description = "Address of the registry's index; a relative one is taken from the app's own address" )]
	public string RegistryUrl { get; set; } = "plugin-registry/index.json";

	/// <summary>
	/// Carries no Setting attribute, unlike the other properties.
	/// </summary>
	public List<string> DisabledPlugins { get; set; } = [];
}
