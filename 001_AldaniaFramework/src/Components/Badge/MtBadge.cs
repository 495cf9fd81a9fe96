using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Enums;

namespace Aldania.Framework.Components.Badge;

/// <summary>
/// A variant-based Badge component that renders as styled inline content.
/// </summary>
public class MtBadge : MudComponentBase
{
    /// <summary>
    /// The badge renders as a div holding an optional icon followed by either ChildContent or Text.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", this.GetBadgeClass());
        __builder.AddAttribute(2, "style", this.GetBadgeStyle());
        __builder.AddAttribute(3, "onclick", this.Disabled ? default : this.OnClick);
        __builder.AddAttribute(4, "onkeydown", (Func<KeyboardEventArgs, Task>) (e => this.HandleKeyDown(e)));
        // Blazor omits an attribute whose value is null. A badge without a click handler therefore
        // gets no button role.
        __builder.AddAttribute(5, "role", this.OnClick.HasDelegate ? (object) "button" : (object) null);
        // The badge is focusable only when it is clickable and not disabled, so disabled badges
        // are skipped in tab order.
        __builder.AddAttribute(6, "tabindex", this.OnClick.HasDelegate && !this.Disabled ? (object) 0 : (object) null);
        if (!string.IsNullOrWhiteSpace(this.Icon))
        {
            __builder.OpenComponent<MudIcon>(7);
            __builder.AddComponentParameter(8, "Icon", this.Icon);
            __builder.AddComponentParameter(9, "Size", this.IconSize);
            __builder.AddComponentParameter(10, "Class", "aldania-badge-icon");
            __builder.CloseComponent();
        }
        // ChildContent takes precedence, so Text is ignored whenever ChildContent is supplied.
        if (this.ChildContent != null)
        {
            __builder.OpenElement(11, "span");
            __builder.AddContent(12, this.ChildContent);
            __builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(this.Text))
        {
            __builder.OpenElement(13, "span");
            __builder.AddContent(14, this.Text);
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }

    /// <summary>
    /// The content to display inside the badge.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The text to display inside the badge. Alternative to ChildContent.
    /// </summary>
    [Parameter]
    public string? Text { get; set; }

    /// <summary>
    /// The color of the badge. Default is Primary.
    /// </summary>
    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// The size of the badge.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Small;

    /// <summary>
    /// The variant of the badge. Default is Filled.
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; } = Variant.Filled;

    /// <summary>
    /// The roundedness of the badge. Default is Pill (full rounded).
    /// </summary>
    [Parameter]
    public Roundedness Roundedness { get; set; } = Roundedness.Pill;

    /// <summary>
    /// An icon to display before the badge text.
    /// </summary>
    [Parameter]
    public string? Icon { get; set; }

    /// <summary>
    /// The size of the icon. Defaults to Small.
    /// </summary>
    [Parameter]
    public Size IconSize { get; set; }

    /// <summary>
    /// Callback when the badge is clicked.
    /// </summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>
    /// Whether the badge is disabled.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    private string GetBadgeClass()
    {
        // Enum names are lower-cased into modifier classes. With the defaults this gives
        // "aldania-badge aldania-badge--primary aldania-badge--small aldania-badge--filled"
        // followed by the Pill roundedness class.
        var classes = new List<string>
        {
            "aldania-badge",
            $"aldania-badge--{this.Color.ToString().ToLower()}",
            $"aldania-badge--{this.Size.ToString().ToLower()}",
            $"aldania-badge--{this.Variant.ToString().ToLower()}",
            this.Roundedness.Class()
        };

        if (this.OnClick.HasDelegate)
        {
            classes.Add("aldania-badge--clickable");
        }

        if (this.Disabled)
        {
            classes.Add("aldania-badge--disabled");
        }

        if (!string.IsNullOrWhiteSpace(this.Class))
        {
            // The caller's Class goes last so it can override the badge's own modifiers.
            classes.Add(this.Class);
        }

        return string.Join(" ", classes);
    }

    /// <summary>
    /// Returns an empty string when no Style is given, so the style attribute is rendered empty.
    /// </summary>
    private string GetBadgeStyle()
    {
        var styles = new List<string>();

        if (!string.IsNullOrWhiteSpace(this.Style))
        {
            styles.Add(this.Style);
        }

        return string.Join("; ", styles);
    }

    /// <summary>
    /// Lets keyboard users activate the badge the way a button is activated.
    /// </summary>
    private async Task HandleKeyDown(KeyboardEventArgs e)
    {
        // Support Enter and Space for accessibility
        if (e.Key == "Enter" || e.Key == " ")
        {
            // Keys are ignored while disabled or when there is no handler, matching the tabindex
            // rule above.
            if (this.OnClick.HasDelegate && !this.Disabled)
            {
                await this.OnClick.InvokeAsync();
            }
        }
    }
}
