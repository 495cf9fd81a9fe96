/*
 * Renders a MudToolBar with fixed classes plus the caller's Class and Style from
 * IrisBaseComponent, and passes the density, gutter setting and child content straight through.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Shared.Toolbar;

public class IrisToolBar : IrisBaseComponent
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    [Parameter]
    public bool Dense { get; set; }
    [Parameter]
    public bool Gutters { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudToolBar>(0);
        builder.AddComponentParameter(1, "Class", "darkmorphic gap-4 " + Class);
        builder.AddComponentParameter(2, "Style", Style);
        builder.AddComponentParameter(3, "Dense", Dense);
        builder.AddComponentParameter(4, "Gutters", Gutters);
        // If no ChildContent is supplied, it stays null and the toolbar renders empty.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(toolbar => toolbar.AddContent(6, ChildContent)));
        builder.CloseComponent();
    }
}
