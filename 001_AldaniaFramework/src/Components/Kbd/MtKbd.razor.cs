using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Components.Kbd;

public partial class MtKbd : ComponentBase {
	// Parameters

	/// <summary>
	/// The key to display. Virtual keys (Ctrl, Alt, Shift, Cmd/Meta/Command) and named
	/// keys (Enter, Escape/Esc, Tab, Backspace/Delete) are mapped to symbols on macOS;
	/// on other platforms Cmd/Meta/Command render as Ctrl.
	/// Unmapped keys are rendered verbatim.
	/// Examples: "H", "Ctrl", "Cmd", "Enter", "Escape"
	/// </summary>
	[Parameter, EditorRequired]
	public string Key { get; set; } = string.Empty;

	/// <summary>
	/// When true (default), virtual keys map to platform-appropriate symbols
	/// (⌘ ⌥ ⇧ ⌃ ⏎) based on the selected or detected platform.
	/// </summary>
	[Parameter]
	public bool PlatformAware { get; set; } = true;

	/// <summary>
	/// Explicit platform selection. MacOS forces macOS symbols, Default forces standard
	/// key names; any other value uses the detected platform.
	/// </summary>
	[Parameter]
	public KbdPlatform Platform { get; set; }

	// Component metadata & lifecycle
	private string MappedKey => PlatformAware ? MapKey( Key ) : Key;

	[Inject]
	private IPlatformDetector PlatformDetector { get; set; } = null!;

	/// <summary>
	/// Explicit MacOS or Default overrides detection; any other value defers to the detector.
	/// </summary>
	private bool UseMacOS => Platform switch {
		KbdPlatform.MacOS => true,
		KbdPlatform.Default => false,
		_ => PlatformDetector.IsMacOS,
	};

	// Key mapping
	private string MapKey( string key ) => UseMacOS
		? key switch {
			"Ctrl" or "Control" => "⌃",
			"Alt" or "Option" => "⌥",
			"Shift" => "⇧",
			"Cmd" or "Meta" or "Command" => "⌘",
			"Enter" or "Return" => "⏎",
			"Esc" or "Escape" => "⎋",
			"Backspace" or "Delete" => "⌫",
			"Tab" => "⇥",
			_ => key
		}
		: key switch {
			"Cmd" or "Meta" or "Command" => "Ctrl",
			_ => key
		};
}
