/*
 * Registers itself with an enclosing KeyboardShortcutHints on initialization; if none is cascaded,
 * nothing is registered.
 */
using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Components.Kbd;

public partial class ShortcutHint : ComponentBase {
    [CascadingParameter]
    private KeyboardShortcutHints? Parent { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void OnInitialized() => Parent?.AddHint( this );
}
