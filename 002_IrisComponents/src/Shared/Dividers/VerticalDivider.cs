/*
 * Renders a one-pixel vertical bar in the MudBlazor primary palette colour, centred by align-self
 * when its parent is a flex container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Iris.Components.Shared.Dividers;
public class VerticalDivider : IrisBaseComponent
{
    [Parameter] public string Height { get; set; } = "60px";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "border-solid border-1");
        // Height goes into the style text as given, so it must be a complete CSS length such as
        // the default 60px.
        __builder.AddAttribute(2, "style", "width:1px;height:" + Height + ";color: var(--mud-palette-primary);background-color: var(--mud-palette-primary);align-self: center;");
        __builder.CloseElement();
    }
}
