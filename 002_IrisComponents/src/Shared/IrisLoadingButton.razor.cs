/*
 * Renders a small outlined button with an idle state and a busy state chosen by Loading. While
 * Loading is true the button is disabled and shows LoadingText followed by animated dots;
 * otherwise it shows Text. The parent owns Loading and must set it true before its work and false
 * afterwards, because this component never changes it. An optional icon precedes the label in both
 * states.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Shared;

public class IrisLoadingButton : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudButton>(0);
        __builder.AddComponentParameter(1, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
        __builder.AddComponentParameter(2, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color));
        // Disabling the button while Loading keeps repeat clicks from reaching OnClick until the
        // parent clears the flag.
        __builder.AddComponentParameter(3, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Loading));
        __builder.AddComponentParameter(4, "Class", "btn-sm");
        __builder.AddComponentParameter(5, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick)));
        __builder.AddComponentParameter(6, "FullWidth", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(FullWidth));
        __builder.AddAttribute(7, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // An empty or whitespace Icon skips the icon entirely, so the default empty string
            // gives a button with a label only.
            if (!string.IsNullOrWhiteSpace(Icon))
            {
                __builder2.OpenComponent<global::MudBlazor.MudIcon>(8);
                __builder2.AddComponentParameter(9, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Icon));
                __builder2.AddComponentParameter(10, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(global::MudBlazor.Size.Small));
                __builder2.CloseComponent();
            }
            // The two branches use separate sequence numbers. Switching state therefore replaces
            // the span instead of only updating its text.
            if (!Loading)
            {
                __builder2.OpenElement(11, "span");
                __builder2.AddAttribute(12, "class", "px-2");
                __builder2.AddContent(13, Text);
                __builder2.CloseElement();
            }
            else
            {
                __builder2.OpenElement(14, "span");
                __builder2.AddAttribute(15, "class", "px-2");
                __builder2.AddContent(16, LoadingText);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(17, "\r\n        ");
                // The negative left margin pulls the dots back toward the loading text, cancelling
                // part of the span's px-2 padding.
                __builder2.OpenComponent<global::Iris.Components.Shared.Loaders.LoadingDots>(18);
                __builder2.AddComponentParameter(19, "Class", "mt-1");
                __builder2.AddComponentParameter(20, "Style", "margin-left:-0.5em;");
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }
#nullable enable
    [Parameter] public string Text { get; set; } = "";
    /// <summary>
    /// Empty by default, so a parent that sets Loading without LoadingText gets an empty span
    /// followed by the dots.
    /// </summary>
    [Parameter] public string LoadingText { get; set; } = "";
    [Parameter] public string Icon { get; set; } = "";
    [Parameter] public bool Loading { get; set; }
    [Parameter] public Color Color { get; set; } = Color.Primary;
    [Parameter] public EventCallback OnClick { get; set; }
    /// <summary>
    /// Passed to the button to stretch it across the width of its container.
    /// </summary>
    [Parameter] public bool FullWidth { get; set; }
}
