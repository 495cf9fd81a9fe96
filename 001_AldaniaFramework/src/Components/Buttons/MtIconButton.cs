/*
 * Renders a MudIconButton, wrapped in a MudTooltip when Tooltip has visible text, and forwards
 * this component's parameters to it with ripple turned off. The tooltip choice is made on every
 * render. Both branches pass the same set of values, so a parameter added to one branch must also
 * be added to the other. Class and Style go to the inner button rather than to the tooltip.
 * MtCopyButton uses this component for its icon variant and feeds it Icon, Tooltip and Color that
 * depend on its copy state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Variant = MudBlazor.Variant;

namespace Aldania.Framework.Components.Buttons;

/// <summary>
/// Wrapper around MudIconButton that adds an optional tooltip featuring Framework defaults.
/// </summary>
public class MtIconButton : MudComponentBase
{
    /// <summary>
    /// The color of the button.
    /// </summary>
    [Parameter]
    public MudBlazor.Color Color { get; set; }

    /// <summary>
    /// Button Icon
    /// </summary>
    [Parameter] public required string Icon { get; set; } = string.Empty;

    /// <summary>
    /// Button Size
    /// </summary>
    [Parameter] public Size Size { get; set; } = Size.Medium;

    /// <summary>
    /// If set, a tooltip is displayed on hover.
    /// </summary>
    [Parameter]
    public string Tooltip { get; set; } = "";
    
    /// <summary>
    /// Tooltip location preference
    /// </summary>
    [Parameter]
    public Placement TooltipPlacement { get; set; } = Placement.End;
    
    /// <summary>
    /// Tooltip color
    /// </summary>
    [Parameter]
    public MudBlazor.Color TooltipColor { get; set; } = MudBlazor.Color.Primary;
    
    /// <summary>
    /// The onclick event.
    /// </summary>
    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>
    /// The button content.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    
    /// <summary>
    /// Forwarded unchanged to MudIconButton in both branches; if unset, the enum's default value is
    /// passed.
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; }
    
    /// <summary>
    /// Passed through as is; callers such as MtCopyButton work out their own disabled rule before
    /// setting it.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A null, empty or whitespace-only Tooltip skips MudTooltip entirely, so a value of "  "
        // renders a bare button.
        if (!string.IsNullOrWhiteSpace(Tooltip))
        {
            // The two branches use different sequence numbers, so switching Tooltip between empty
            // and non-empty makes Blazor treat the button as a new component and recreate it
            // rather than update it.
            __builder.OpenComponent<MudBlazor.MudTooltip>(0);
            __builder.AddComponentParameter(1, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Tooltip));
            __builder.AddComponentParameter(2, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(this.TooltipColor));
            __builder.AddComponentParameter(3, "Placement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Placement>(this.TooltipPlacement));
            // The button is the tooltip's child content, so hovering over it shows Tooltip in
            // TooltipColor at TooltipPlacement.
            __builder.AddAttribute(4, "ChildContent", (RenderFragment) (__builder2 =>
            {
                __builder2.OpenComponent<MudBlazor.MudIconButton>(5);
                __builder2.AddComponentParameter(6, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Class));
                __builder2.AddComponentParameter(7, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(this.Color));
                // Turns the parameterless OnClick into the EventCallback<MouseEventArgs> type that
                // MudIconButton takes; the mouse event data is not passed on to the caller.
                __builder2.AddComponentParameter(8, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClick)));
                // Content from the caller is forwarded unchanged alongside Icon.
                __builder2.AddComponentParameter(9, "ChildContent", this.ChildContent);
                __builder2.AddComponentParameter(10, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Style));
                __builder2.AddComponentParameter(11, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Icon));
                __builder2.AddComponentParameter(12, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(this.Size));
                __builder2.AddComponentParameter(13, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.Disabled));
                // Ripple is always off here and in the plain branch; no parameter turns it on.
                __builder2.AddComponentParameter(14, "Ripple", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddComponentParameter(15, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(this.Variant));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        else
        {
            // Same parameters as the tooltip branch, with Ripple set before Disabled, which does
            // not change the result.
            __builder.OpenComponent<MudBlazor.MudIconButton>(16);
            __builder.AddComponentParameter(17, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Class));
            __builder.AddComponentParameter(18, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(this.Color));
            __builder.AddComponentParameter(19, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClick)));
            __builder.AddComponentParameter(20, "ChildContent", this.ChildContent);
            __builder.AddComponentParameter(21, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Style));
            __builder.AddComponentParameter(22, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Icon));
            __builder.AddComponentParameter(23, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(this.Size));
            __builder.AddComponentParameter(24, "Ripple", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
            __builder.AddComponentParameter(25, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.Disabled));
            __builder.AddComponentParameter(26, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(this.Variant));
            __builder.CloseComponent();
        }
    }
}
