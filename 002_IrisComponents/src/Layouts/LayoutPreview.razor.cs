/*
 * Renders a read-only text summary of a tab layout. It shows a caption with LayoutName, then one
 * row for the top zone and one for the bottom zone, and each row lists the Name of every tab
 * placed in that zone. The render tree is built by hand, nesting MudStack and MudText through
 * ChildContent render fragments. Layout is read on every render, so a parent that passes a
 * different list changes the preview.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Layouts;

public partial class LayoutPreview : ComponentBase
{
    /// <summary>
    /// Must be non-null at render time, since both zone rows enumerate it directly; null entries
    /// inside the list are skipped by the filters.
    /// </summary>
    [Parameter]
    public List<DynamicTabView> Layout { get; set; }

    [Parameter]
    public string LayoutName { get; set; } = "Default";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(3);
            stack.AddComponentParameter(4, "Style", "align-self: center;");
            stack.AddComponentParameter(5, "Class", "mud-text-secondary");
            stack.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, LayoutName)));
            stack.CloseComponent();

            stack.OpenComponent<MudStack>(9);
            stack.AddComponentParameter(10, "Row", true);
            stack.AddComponentParameter(11, "AlignItems", AlignItems.Center);
            stack.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudText>(13);
                row.AddComponentParameter(14, "Typo", Typo.body2);
                row.AddComponentParameter(15, "Class", "mud-text-secondary");
                // The fixed width makes the first tab name in both zone rows start at the same
                // position, since the Top and Bottom labels take the same space.
                row.AddComponentParameter(16, "Style", "width:100px");
                row.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Top Zone")));
                row.CloseComponent();
                // Only tabs whose AreaIdentifier is exactly "top-dropzone" appear here, sorted by
                // AreaIndex, and a tab with any other identifier shows in neither row. For two
                // tabs with indices 2 and 0, the index-0 tab is listed first; equal indices keep
                // their list order because OrderBy is stable.
                foreach (var tab in Layout.Where(x => x != null && x.AreaIdentifier == "top-dropzone").OrderBy(y => y.AreaIndex))
                {
                    row.OpenComponent<MudText>(19);
                    row.AddAttribute(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, tab.Name)));
                    row.CloseComponent();
                }
            }));
            stack.CloseComponent();

            stack.OpenComponent<MudStack>(23);
            stack.AddComponentParameter(24, "Row", true);
            stack.AddComponentParameter(25, "AlignItems", AlignItems.Center);
            stack.AddAttribute(26, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudText>(27);
                row.AddComponentParameter(28, "Typo", Typo.body2);
                row.AddComponentParameter(29, "Class", "mud-text-secondary");
                row.AddComponentParameter(30, "Style", "width:100px");
                row.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, "Bottom Zone")));
                row.CloseComponent();
                // Uses the same null filter and AreaIndex ordering as the top row, but matches
                // "bottom-dropzone".
                foreach (var tab in Layout.Where(x => x != null && x.AreaIdentifier == "bottom-dropzone").OrderBy(y => y.AreaIndex))
                {
                    row.OpenComponent<MudText>(33);
                    row.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, tab.Name)));
                    row.CloseComponent();
                }
            }));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
