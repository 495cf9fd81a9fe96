namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// A named group of file extensions for a native file dialog, e.g. ( "Assemblies", "dll" ).
/// </summary>
public record FileFilter( string Name, params string[] Extensions );
