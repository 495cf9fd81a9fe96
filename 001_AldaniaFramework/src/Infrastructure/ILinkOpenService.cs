namespace Aldania.Framework.Infrastructure;

/// <summary>
/// Opens an address outside the app (the system browser of a desktop shell).
/// </summary>
public interface ILinkOpenService
{
	Task OpenLinkAsync(string url);
}
