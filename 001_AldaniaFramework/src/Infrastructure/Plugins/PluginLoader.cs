using System.Reflection;
using System.Runtime.Loader;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// Loads each plugin assembly into a collectible load context of its own, so a removed plugin can
/// be unloaded. The plugin shares the host's assemblies (the framework's types); other references
/// come from the plugin's folder. Files are read into memory, so they are never locked.
/// </summary>
public class PluginLoader
{
	/// <summary>Every assembly in the folder and below that holds a plugin manifest.</summary>
	public IReadOnlyList<PluginInfo> LoadPluginsFromDirectory( string directory ) =>
		Directory.Exists( directory )
			? Directory.GetFiles( directory, "*.dll", SearchOption.AllDirectories ).Select( LoadPlugin ).OfType<PluginInfo>().ToList()
			: [];

	/// <summary>Null when the file is no assembly or holds no manifest.</summary>
	public PluginInfo? LoadPlugin( string dllPath )
	{
		var context = new PluginLoadContext( dllPath );
		try
		{
			using var file = File.OpenRead( dllPath );
			var assembly = context.LoadFromStream( file );
			var types = AssemblyTypes.Get( assembly ).Where( t => !t.IsAbstract && !t.IsInterface ).ToArray();
			var manifest = types.FirstOrDefault( typeof( IPluginManifest ).IsAssignableFrom );
			if ( manifest != null )
			{
				return new PluginInfo
				{
					Manifest = (IPluginManifest) Activator.CreateInstance( manifest )!,
					SourcePath = Path.GetFullPath( dllPath ),
					MenuComponents = types.Where( typeof( PluginMenu ).IsAssignableFrom ).ToList(),
					ContextPanelComponents = types.Select( PanelOf ).OfType<PluginComponentMetadata>().ToList(),
					Assembly = assembly,
					LoadContext = context
				};
			}
		}
		catch ( Exception ex ) when ( ex is BadImageFormatException or ReflectionTypeLoadException or FileLoadException ) { }
		context.Unload();
		return null;
	}

	private static PluginComponentMetadata? PanelOf( Type type )
	{
		var metadata = type.GetCustomAttribute<PluginComponentMetadata>();
		if ( metadata != null ) metadata.ComponentType = type;
		return metadata;
	}

	private sealed class PluginLoadContext( string dllPath ) : AssemblyLoadContext( Path.GetFileName( dllPath ), isCollectible: true )
	{
		protected override Assembly? Load( AssemblyName name )
		{
			var path = Path.Combine( Path.GetDirectoryName( dllPath )!, name.Name + ".dll" );
			if ( Default.Assemblies.Any( a => a.GetName().Name == name.Name ) || !File.Exists( path ) ) return null;
			using var file = File.OpenRead( path );
			return LoadFromStream( file );
		}
	}
}
