/*
 * Wraps IrisNavLink in a div with the nav-item and px-4 classes and forwards its five parameters
 * unchanged. Alignment and padding therefore come from this wrapper, while link behaviour stays in
 * IrisNavLink.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Iris.Components.Navigation;

public class IrisNavLinkItem : ComponentBase
{
    [Parameter]
    public string Href { get; set; } = "";
    [Parameter]
    public string Icon { get; set; } = "";
    [Parameter]
    public string Text { get; set; } = "";

    [Parameter]
    public bool IconMenuActive { get; set; }

    [Parameter] 
    public NavLinkMatch Match { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "nav-item px-4");
        builder.AddAttribute(2, "b-ke77t5ztkc");
        builder.OpenComponent<IrisNavLink>(3);
        // Parameter names are plain strings; Blazor throws when rendering if a name does not match
        // a parameter property on IrisNavLink.
        builder.AddComponentParameter(4, "Href", Href);
        builder.AddComponentParameter(5, "Text", Text);
        builder.AddComponentParameter(6, "Icon", Icon);
        builder.AddComponentParameter(7, "IconMenuActive", IconMenuActive);
        builder.AddComponentParameter(8, "Match", Match);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
