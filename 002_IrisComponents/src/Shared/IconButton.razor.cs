/*
 * Renders an icon-only button inside a tooltip, where Title is the tooltip text and Placement sets
 * where it appears. Optional ChildContent goes after the icon inside the same button. Color and
 * Disabled go to the button, Size and Name go to the icon, and clicks are forwarded to the
 * parent's ButtonClicked callback.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Shared;

public class IconButton : IrisBaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudTooltip>(0);
        __builder.AddComponentParameter(1, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Title));
        __builder.AddComponentParameter(2, "Placement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Placement>(Placement));
        __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudIconButton>(4);
            __builder2.AddComponentParameter(5, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color));
            // String concatenation treats a null Class as empty. Class "ml-2" gives "icon-btn
            // ml-2", and no Class gives "icon-btn " with only a trailing space.
            __builder2.AddComponentParameter(6, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("icon-btn " + Class));
            // The MouseEventArgs are discarded because ButtonClicked takes no arguments, so the
            // parent learns only that a click happened.
            __builder2.AddComponentParameter(7, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ButtonClicked)));
            // Disables only the button; the tooltip around it is still rendered.
            __builder2.AddComponentParameter(8, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Disabled));
            __builder2.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<global::MudBlazor.MudIcon>(10);
                __builder3.AddComponentParameter(11, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(Size));
                // Name is passed through exactly as given, including when it is null.
                __builder3.AddComponentParameter(12, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Name));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(13, "\r\n        ");
                // Renders after the icon inside the same button, so any extra content shares the
                // button's click handling and disabled state.
                __builder3.AddContent(14, ChildContent);
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
#nullable enable
    /// <summary>
    /// Empty by default, so the tooltip text stays empty unless the parent sets it.
    /// </summary>
    [Parameter] public string Title { get; set; } = "";
    [Parameter] public Placement Placement { get; set; } = Placement.Bottom;
    [Parameter] public Size Size { get; set; } = Size.Medium;
    [Parameter] public Color Color { get; set; } = Color.Primary;
    [Parameter] public string? Name { get; set; }
    [Parameter] public EventCallback ButtonClicked { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public bool Disabled { get; set; }
}
