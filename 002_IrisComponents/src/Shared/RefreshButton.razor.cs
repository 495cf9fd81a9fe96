/*
 * Wraps IconButton with the shared refresh icon, passing on a caller-supplied click handler and a
 * title that defaults to "Refresh".
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Iris.Components.Shared;

public class RefreshButton : ComponentBase
{

    [Parameter]
    public EventCallback OnClick { get; set; }
    
    [Parameter]
    public string Title { get; set; } = "Refresh";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IconButton>(0);
        builder.AddComponentParameter(1, "Name", IrisIcons.Refresh);
        builder.AddComponentParameter(2, "Title", Title);
        // The caller's OnClick becomes IconButton's ButtonClicked. If no handler was set, invoking
        // the default callback does nothing.
        builder.AddComponentParameter(3, "ButtonClicked", EventCallback.Factory.Create(this, OnClick));
        builder.CloseComponent();
    }
}
