namespace Aldania.Framework.Infrastructure.Files;

/// <summary>
/// The desktop shell's native "save file" dialog and file writing.
/// </summary>
public interface IFileSaveService
{
	/// <summary>Asks where to save; null when cancelled.</summary>
	Task<string?> PromptFileSaveAsync( string defaultName, string extension );

	Task SaveFileAsync( string fileName, string content );
}
