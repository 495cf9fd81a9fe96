namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// Metadata about a directory.
/// </summary>
/// <param name="Path">Full path of the directory.</param>
/// <param name="Name">The directory name without path.</param>
/// <param name="CreatedUtc">When the directory was created (UTC).</param>
/// <param name="ModifiedUtc">When the directory was last modified (UTC).</param>
/// <param name="IsEmpty">True if the directory has no files or subdirectories.</param>
public record DirectoryMetadata(
    string Path,
    string Name,
    DateTime CreatedUtc,
    DateTime ModifiedUtc,
    bool IsEmpty
);
