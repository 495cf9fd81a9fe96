namespace Aldania.Framework.Components.Kbd;

public interface IPlatformDetector
{
	bool IsMacOS { get; }
}

/// <summary>Auto (the default) uses the detected platform; MacOS and Default force one.</summary>
public enum KbdPlatform
{
	Auto,
	Default,
	MacOS,
}

/// <summary>The app runs in a desktop shell on the user's machine, so that machine's OS is the user's platform.</summary>
public sealed class HostPlatformDetector : IPlatformDetector
{
	public bool IsMacOS => OperatingSystem.IsMacOS();
}
