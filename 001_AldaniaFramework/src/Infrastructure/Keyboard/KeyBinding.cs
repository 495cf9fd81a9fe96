using MudBlazor.Utilities;

namespace Aldania.Framework.Infrastructure.Keyboard;

/// <summary>A chord: one key (a DOM e.code name) with Ctrl (Cmd on macOS), Shift and Alt.</summary>
public sealed record KeyBinding( JsKey Key, bool Ctrl, bool Shift, bool Alt )
{
	/// <summary>Modifiers first, then the key ("KeyP" shows as "P", "Digit1" as "1"); Ctrl is "Cmd", which MtKbd shows as Ctrl off macOS.</summary>
	public IEnumerable<string> ToTokens()
	{
		if ( Ctrl ) yield return "Cmd";
		if ( Shift ) yield return "Shift";
		if ( Alt ) yield return "Alt";
		string key = Key.ToString();
		yield return key is ['K', 'e', 'y', _] or ['D', 'i', 'g', 'i', 't', _] ? key[^1..] : key;
	}
}

/// <summary>An action that can be bound to a chord; registered with AddKeyBindingAction and run in the user's scope.</summary>
public sealed record KeyBindingAction( string Id, string DisplayName, string Category, KeyBinding? DefaultBinding, Func<IServiceProvider, Task> InvokeAsync, string? Description = null );

/// <summary>An action with the chord it has now: the user's own if set (null when removed), else the default.</summary>
public sealed record ResolvedKeyBinding( string Id, string DisplayName, string? Description, string Category, KeyBinding? CurrentBinding, bool IsCustomized );
