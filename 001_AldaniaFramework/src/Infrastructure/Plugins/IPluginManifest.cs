/*
 * Contract for a plugin's identity, version, author, description, assets, supported platforms and
 * release flags.
 */
namespace Aldania.Framework.Infrastructure.Plugins;

public interface IPluginManifest
{
    string Id { get; }
    /// <summary>
    /// Bodied members have defaults, so implementers must supply only the five bodiless properties.
    /// </summary>
    string? Icon => null;
    string Name { get; }
    Version Version { get; }
    string Developer { get; }
    string Description { get; }
    string? ProjectUrl => null;
    Version? MinimumFrameworkVersion => null;
    PluginAsset[] Assets => [];
    Platform[]? SupportedPlatforms => null;
    bool IsDevPlugin => false;
    bool IsPreview => false;
}
