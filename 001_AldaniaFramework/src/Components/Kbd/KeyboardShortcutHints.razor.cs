/*
 * Collects ShortcutHint children, which add themselves through AddHint on initialization; hints
 * keep their insertion order and duplicates are kept.
 */
using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Components.Kbd;

public partial class KeyboardShortcutHints : ComponentBase {
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    private readonly List<ShortcutHint> _hints = [];

    internal void AddHint( ShortcutHint hint ) => _hints.Add( hint );
}
