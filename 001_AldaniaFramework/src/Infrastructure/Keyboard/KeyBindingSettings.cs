using Aldania.Framework.Components.Kbd;
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Keyboard;

/// <summary>The user's chords, kept in the settings file; its settings section is the key-bindings editor.</summary>
public class KeyBindingSettings : SettingsBase
{
	public override string SettingsId => "KeyBindings";
	public override string DisplayName => "Keyboard Shortcuts";
	public override string? Icon => AldaniaFrameworkIcons.Keyboard;
	public override Type? BeginningContent => typeof( MtKeyBindingsEditor );

	/// <summary>Chords by action id; null means removed. Actions not listed keep their default.</summary>
	public Dictionary<string, KeyBinding?> Overrides { get; set; } = new();
}
