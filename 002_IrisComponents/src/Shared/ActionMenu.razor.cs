/*
 * Code-behind parameters for a menu that receives a list of actions and reports the chosen action
 * to its parent through a callback.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Iris.Components.Shared;

public partial class ActionMenu
{
    [Parameter]
    public List<ActionMenuModel> Actions { get; set; } = null!;

    [Parameter]
    public EventCallback<ActionMenuModel> ActionSelected { get; set; }

    public class ActionMenuModel
    {
        public string Icon { get; set; } = "";
        public string Text { get; set; } = "";
    }
}
