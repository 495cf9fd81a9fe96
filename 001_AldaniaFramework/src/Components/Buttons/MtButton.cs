using Aldania.Framework.Enums;
using Aldania.Framework.Utilities;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Aldania.Framework.Components.Buttons;

/// <summary>
/// MudButton that takes its label as Text (ChildContent still wins) and a Roundedness.
/// </summary>
public class MtButton : MudButton
{
    [Parameter] public string? Text { get; set; }

    [Parameter] public Roundedness Roundedness { get; set; }

    protected override void OnParametersSet()
    {
        ChildContent ??= label => label.AddContent(0, Text);
        Class = Css.Merge(Class, Roundedness.Class());
        base.OnParametersSet();
    }
}
