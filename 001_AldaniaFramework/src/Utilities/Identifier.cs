namespace Aldania.Framework.Utilities;

/// <summary>
/// Element ids unique within a page: the prefix followed by random hex digits.
/// </summary>
public static class Identifier
{
	public static string Create(string prefix) => prefix + Guid.NewGuid().ToString("N")[..12];
}
