using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Aldania.Framework.Components.HoverStack;

/// <summary>
/// Wraps a MudStack in a full-width div so that an optional actions area can sit beside the stack
/// content. The stylesheet reveals that area on hover.
/// </summary>
public class HoverStack : MudComponentBase
{
    /// <summary>
    /// Sequence numbers are fixed per call site so that Blazor can diff renders. Keep them constant
    /// and unique when adding elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", RowClass);
        builder.AddAttribute(2, "style", Style);
        // Clicks anywhere in the row reach OnClick, including clicks inside the Actions area.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, OnClick));
        builder.OpenComponent<MudStack>(4);
        builder.AddComponentParameter(5, "Class", "hover-stack-content");
        builder.AddComponentParameter(6, "Row", Row);
        builder.AddComponentParameter(7, "Reverse", Reverse);
        builder.AddComponentParameter(8, "Spacing", Spacing);
        builder.AddComponentParameter(9, "Wrap", Wrap);
        builder.AddComponentParameter(10, "Justify", Justify);
        builder.AddComponentParameter(11, "AlignItems", AlignItems);
        builder.AddComponentParameter(12, "StretchItems", StretchItems);
        // ChildContent is wrapped in a new fragment rather than passed directly. When ChildContent
        // is null, the stack still gets a fragment that renders nothing.
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, ChildContent)));
        builder.CloseComponent();
        // The actions div is emitted only when Actions is set, so rows without actions get no
        // empty hover area.
        if (Actions != null)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "mt-hover-actions");
            builder.AddContent(17, Actions);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The content to display in the stack
    /// </summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    
    /// <summary>
    /// Layout direction of the stack. Default is vertical (false).
    /// </summary>
    [Parameter] public bool Row { get; set; } = false;

    /// <summary>
    /// Reverses the order of the stack elements.
    /// </summary>
    [Parameter] public bool Reverse { get; set; } = false;

    /// <summary>
    /// Wrap behaviour of the stack. Default is NoWrap.
    /// </summary>
    [Parameter] public Wrap Wrap { get; set; }

    /// <summary>
    /// Spacing between stack items. Default is 3 (1rem gap).
    /// </summary>
    [Parameter] public int Spacing { get; set; } = 3;
    
    /// <summary>
    /// Content rendered in the hover actions area (shown on hover)
    /// </summary>
    [Parameter] public RenderFragment Actions { get; set; }

    /// <summary>
    /// Alignment of contents of the stack. Default is Stretch.
    /// </summary>
    [Parameter] public AlignItems AlignItems { get; set; } = AlignItems.Stretch;

    /// <summary>
    /// Justify content for the stack
    /// </summary>
    [Parameter] public Justify Justify { get; set; } = Justify.FlexStart;

    /// <summary>
    /// Determines if the stack children should be stretched to the full width of the container
    /// </summary>
    [Parameter] public StretchItems StretchItems { get; set; } = StretchItems.None;

    /// <summary>
    /// Callback for when the hover stack is clicked
    /// </summary>
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    /// <summary>
    /// Base classes always come first and a caller's Class is appended after them. A blank or
    /// whitespace-only Class adds nothing.
    /// </summary>
    private string RowClass
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(Class))
            {
                return $"mt-hover-row mud-width-full {Class}";
            }
            return "mt-hover-row mud-width-full";
        }
    }
}
