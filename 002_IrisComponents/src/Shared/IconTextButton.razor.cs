/*
 * Renders a text-variant button that shows a small icon followed by a label. Clicks go to OnClick,
 * and Color, Class and Style pass through unchanged. With no parameters set it shows the Add icon
 * and the label "Add Property" in the primary colour.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Shared;

public class IconTextButton : IrisBaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudButton>(0);
        __builder.AddComponentParameter(1, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Text));
        __builder.AddComponentParameter(2, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color));
        // The click's MouseEventArgs are discarded because OnClick takes no arguments.
        __builder.AddComponentParameter(3, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick)));
        __builder.AddComponentParameter(4, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Class));
        __builder.AddComponentParameter(5, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Style));
        __builder.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudIcon>(7);
            __builder2.AddComponentParameter(8, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder2.AddComponentParameter(9, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Icon));
            // The mr-2 margin separates the icon from the label text that follows it.
            __builder2.AddComponentParameter(10, "Class", "mr-2");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(11, "\r\n    ");
            // Text is added as content, not markup, so any HTML in it appears as literal
            // characters.
            __builder2.AddContent(12, Text);
        }
        ));
        __builder.CloseComponent();
    }
#nullable enable
    /// <summary>
    /// The defaults of Icon and Text fit an add-property action. Any other use must override both,
    /// or the button keeps the Add icon and the "Add Property" label.
    /// </summary>
    [Parameter] public string Icon { get; set; } = IrisIcons.Add;
    [Parameter] public string Text { get; set; } = "Add Property";
    [Parameter] public Color Color { get; set; } = Color.Primary;
    [Parameter] public EventCallback OnClick { get; set; }
}
