/*
 * Renders one horizontal, vertically centered row that pairs a muted label with a value. A spacer
 * pushes the label and value apart. Key, Value and Class are read again on every render, so
 * changes to these parameters show up on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Shared;

public class KeyValueRow : ComponentBase
{
    [Parameter, EditorRequired]
    public string Key { get; set; } = null!;

    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public string Class { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Spacing", 2);
        builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
        // The caller's Class is appended after the fixed classes. With the default empty Class,
        // the string ends in a trailing space, which the browser ignores.
        builder.AddComponentParameter(4, "Class", "key-value-row w-100 " + Class);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudText>(6);
            row.AddComponentParameter(7, "Typo", Typo.body2);
            row.AddComponentParameter(8, "Class", "text-muted");
            row.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, Key)));
            row.CloseComponent();
            row.AddMarkupContent(11, "\r\n    ");
            // The spacer between the two texts pushes the value to the far end of the full-width
            // row.
            row.OpenComponent<FlexSpacer>(12);
            row.CloseComponent();
            row.AddMarkupContent(13, "\r\n    ");
            row.OpenComponent<MudText>(14);
            row.AddComponentParameter(15, "Typo", Typo.body2);
            row.AddComponentParameter(16, "Class", "key-value-row-value");
            // A null Value shows an em dash instead of leaving the cell blank. An empty string is
            // not null, so it renders nothing.
            row.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, Value ?? "—")));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
