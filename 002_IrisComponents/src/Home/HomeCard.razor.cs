/*
 * Renders its child content inside a flat MudPaper card, prefixing fixed rounding, shadow and
 * padding classes to the caller's Class and a height, 300px by default, to the caller's Style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Home;

public class HomeCard : IrisBaseComponent
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string Height { get; set; } = "300px";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "rounded box-shadow-primary pa-4 " + Class);
        // Height comes first, so a height declared in Style wins as the later declaration.
        builder.AddComponentParameter(2, "Style", "height:" + Height + ";" + Style);
        builder.AddComponentParameter(3, "Elevation", 0);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(5, ChildContent);
        }));
        builder.CloseComponent();
    }
}
