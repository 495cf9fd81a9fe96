using Aldania.Framework.Infrastructure.Plugins;

namespace Aldania.Framework.Infrastructure.Environment;

/// <summary>
/// Where the app runs: the platform (desktop shell or browser) and whether it is a production build.
/// </summary>
public interface IRuntimeEnvironment
{
	Platform Platform { get; }
	bool IsProduction();
}
