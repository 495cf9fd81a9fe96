/*
 * Renders one row of the JSON tree as a MudBlazor tree item, using Key as the row text and leading
 * the body, followed by a value display chosen from the Value string. A plain "null" gives a
 * warning chip. A container summary of the form "Kind count" gives a kind label plus a count chip.
 * Anything else is shown as secondary text. Child rows come in through ChildContent, and the row
 * keeps its own expanded state to switch its expand icon.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Diagnostics.CodeAnalysis;

namespace Iris.Components.Shared.JsonTreeView;

public class JsonTreeViewItem : ComponentBase
{
    /// <summary>
    /// Nested forces the label-and-chip display, which reads the second space-separated word of
    /// Value, so a nested row's Value needs at least two words.
    /// </summary>
    [Parameter] public bool Nested { get; set; } = false;
    [Parameter] public string Key { get; set; } = "";
    [Parameter] public string Value { get; set; } = "";
    [Parameter] public string Icon { get; set; } = "";
    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// Rows start expanded, so nested levels render open until the user collapses them.
    /// </summary>
    protected bool Expanded { get; set; } = true;
    /// <summary>
    /// Set by the component reference capture at the end of the render tree, so it holds the
    /// MudBlazor item only after it has rendered.
    /// </summary>
    protected MudTreeViewItem<string>? _treeViewItem;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudTreeViewItem<string>>(0);
        __builder.AddComponentParameter(1, "ChildContent", ChildContent);
        __builder.AddComponentParameter(2, "Class", "iris-json-treeview-item");
        __builder.AddComponentParameter(3, "Text", Key);
        __builder.AddComponentParameter(4, "Icon", "icon-size-small mt-n2 bi " + Icon);
        __builder.AddComponentParameter(5, "IconColor", MudBlazor.Color.Default);
        // Expanded rows show a filled record icon in the primary colour, and collapsed rows show
        // an empty circle in the secondary colour.
        __builder.AddComponentParameter(6, "ExpandButtonIcon", "icon-size-xs bi " + (Expanded == true ? "bi-record-circle" : "bi-circle"));
        __builder.AddComponentParameter(7, "ExpandButtonIconColor", Expanded == true ? MudBlazor.Color.Primary : MudBlazor.Color.Secondary);
        __builder.AddComponentParameter(8, "Expanded", Expanded);
        // Two-way binding of the tree item's Expanded keeps this Expanded in step when the user
        // toggles the row, so the icon and colour above change with it.
        __builder.AddComponentParameter(9, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, __value => Expanded = __value));
        __builder.AddAttribute(10, "BodyContent", (RenderFragment<MudTreeViewItem<string>>)((context) => (__builder2) =>
        {
            __builder2.OpenComponent<MudBlazor.MudStack>(11);
            __builder2.AddComponentParameter(12, "Row", true);
            __builder2.AddComponentParameter(13, "Class", "mud-width-full");
            __builder2.AddComponentParameter(14, "Spacing", 2);
            __builder2.AddAttribute(15, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<MudBlazor.MudText>(16);
                __builder3.AddComponentParameter(17, "Color", MudBlazor.Color.Default);
                __builder3.AddAttribute(18, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(19, Key);
                }));
                __builder3.CloseComponent();

                // The match is exact and case-sensitive, so a JSON null and a string whose text is
                // null both reach this chip, because the node component passes "null" for either.
                if (Value.Equals("null"))
                {
                    __builder3.OpenComponent<MudBlazor.MudChip<string>>(20);
                    __builder3.AddComponentParameter(21, "Class", "m-0");
                    __builder3.AddComponentParameter(22, "Size", MudBlazor.Size.Small);
                    __builder3.AddComponentParameter(23, "Variant", MudBlazor.Variant.Text);
                    __builder3.AddComponentParameter(24, "Color", MudBlazor.Color.Warning);
                    __builder3.AddAttribute(25, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(26, "Null");
                    }));
                    __builder3.CloseComponent();
                }
                else if (Nested || (Value?.Split(" ").Length > 1 && (Value.Split(" ")[0].Equals("object", StringComparison.OrdinalIgnoreCase) || Value.Split(" ")[0].Equals("array", StringComparison.OrdinalIgnoreCase))))
                {
                    __builder3.OpenComponent<MudBlazor.MudText>(27);
                    __builder3.AddComponentParameter(28, "Typo", MudBlazor.Typo.subtitle2);
                    __builder3.AddComponentParameter(29, "Class", "mud-info-text");
                    __builder3.AddAttribute(30, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(31, Value.Split(" ")[0]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(32, "\r\n                ");
                    __builder3.OpenComponent<MudBlazor.MudChip<string>>(33);
                    __builder3.AddComponentParameter(34, "Class", "m-0");
                    __builder3.AddComponentParameter(35, "Size", MudBlazor.Size.Small);
                    __builder3.AddComponentParameter(36, "Variant", MudBlazor.Variant.Text);
                    __builder3.AddComponentParameter(37, "Color", decimal.TryParse(Value.Split(" ")[1], out _) == true ? MudBlazor.Color.Tertiary : MudBlazor.Color.Warning);
                    __builder3.AddAttribute(38, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(39, Value.Split(" ")?[1]);
                    }));
                    __builder3.CloseComponent();
                }
                else
                {
                    // All other values, such as numbers, dates and strings already formatted by
                    // the node component, show as secondary text.
                    __builder3.OpenComponent<MudBlazor.MudText>(40);
                    __builder3.AddComponentParameter(41, "Class", "mud-text-secondary");
                    __builder3.AddAttribute(42, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddContent(43, Value);
                    }));
                    __builder3.CloseComponent();
                }
            }));
            __builder2.CloseComponent();
        }));
        // Stores the rendered MudTreeViewItem in _treeViewItem after each render.
        __builder.AddComponentReferenceCapture(44, value => _treeViewItem = (MudBlazor.MudTreeViewItem<string>)value);
        __builder.CloseComponent();
    }
}
