/*
 * Display component whose only input is an optional key binding, which may be null.
 */
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.Keyboard;

namespace Aldania.Framework.Components.Kbd;

public partial class MtKeyBindingDisplay : ComponentBase {
    [Parameter]
    public KeyBinding? Binding { get; set; }
}
