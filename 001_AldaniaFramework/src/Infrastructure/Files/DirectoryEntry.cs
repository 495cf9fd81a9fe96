namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// Represents a directory entry for file browser UI.
/// DirectoryEntry can represent both files and directories.
/// </summary>
/// <param name="Path">Full path relative to the root.</param>
/// <param name="Name">The directory or file name without path.</param>
/// <param name="IsDirectory">True if this entry represents a directory.</param>
public record DirectoryEntry(
    string Path,
    string Name,
    bool IsDirectory
);
