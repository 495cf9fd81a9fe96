/*
 * Renders a MudLink to a fixed external site, labelled with fixed text, using a fixed font class
 * and the surrounding text color.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Shared;

public class AldaniaWebsiteLink : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudLink>(0);
        builder.AddComponentParameter(1, "Href", "https://www.studio.example");
        // The "_blank" target opens the link in a new browser tab or window.
        builder.AddComponentParameter(2, "Target", "_blank");
        builder.AddComponentParameter(3, "Class", "gotu-regular");
        builder.AddComponentParameter(4, "Color", Color.Inherit);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(link => link.AddContent(6, "Example Studio")));
        builder.CloseComponent();
    }
}
