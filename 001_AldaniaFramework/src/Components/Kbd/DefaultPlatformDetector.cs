/*
 * Platform detector whose IsMacOS is always false, whatever the client runs.
 */
namespace Aldania.Framework.Components.Kbd;

public sealed class DefaultPlatformDetector : IPlatformDetector
{
    public bool IsMacOS => false;
}
