namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// Shows a folder in the operating system's file manager (a desktop shell's job).
/// </summary>
public interface IShowFileService
{
	Task ShowFolderAsync( string path );
}
