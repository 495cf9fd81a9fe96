using System.Reflection;
using System.Runtime.Loader;

namespace Aldania.Framework.Infrastructure.Plugins;

public enum Platform { Desktop, WebAssembly }

/// <summary>A file a plugin ships beside its assembly, relative to the plugin's folder.</summary>
public record PluginAsset( string Path );

/// <summary>
/// Put on a plugin's component to offer it as a context panel; the loader fills in ComponentType.
/// </summary>
[AttributeUsage( AttributeTargets.Class )]
public sealed class PluginComponentMetadata : Attribute
{
	public string Title { get; set; } = "";
	public string? Icon { get; set; }
	public int Order { get; set; }
	public Type ComponentType { get; internal set; } = null!;
}

/// <summary>
/// A loaded plugin: its manifest, its components, the file it came from and whether it is enabled.
/// </summary>
public class PluginInfo
{
	public IPluginManifest Manifest { get; init; } = null!;
	public bool IsEnabled { get; internal set; } = true;
	public DateTime LoadedAt { get; } = DateTime.Now;
	public string? SourcePath { get; internal set; }
	public IReadOnlyList<Type> MenuComponents { get; init; } = [];
	public IReadOnlyList<PluginComponentMetadata> ContextPanelComponents { get; init; } = [];

	internal Assembly Assembly { get; init; } = null!;
	internal AssemblyLoadContext LoadContext { get; init; } = null!;
	internal List<(Type MessageType, object Consumer)> Consumers { get; } = [];

	public bool IsOlderThan( Version version ) => Manifest.Version < version;

	public bool IsSameVersion( Version version ) => Manifest.Version == version;

	public static Version? ParseVersion( string version ) => Version.TryParse( version, out var parsed ) ? parsed : null;
}
