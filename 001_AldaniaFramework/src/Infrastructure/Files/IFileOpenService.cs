namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// The desktop shell's native "open file" dialog.
/// </summary>
public interface IFileOpenService
{
	/// <summary>Returns the chosen paths; an empty array when cancelled.</summary>
	Task<string[]> OpenFileAsync( string title, string? defaultPath = null, bool multiple = false, params FileFilter[] filters );
}
