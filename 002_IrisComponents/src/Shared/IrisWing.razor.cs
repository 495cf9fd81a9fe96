/*
 * Draws a rectangular MudSkeleton whose Width and Height are CSS lengths and whose Animation
 * defaults to pulse. Reverse swaps the iris-wing class for iris-wing-reverse. ShadowColor feeds
 * both a surrounding box-shadow and a semi-transparent background, and the caller's Class and
 * Style are appended last.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Shared;

public class IrisWing : IrisBaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudSkeleton>(0);
        __builder.AddComponentParameter(1, "Animation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Animation>(Animation));
        __builder.AddComponentParameter(2, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Rectangle));
        __builder.AddComponentParameter(3, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Height));
        __builder.AddComponentParameter(4, "Width", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Width));
        // Reverse picks the base class and the caller's Class follows it. For example, Reverse
        // true with Class "ml-auto" gives "iris-wing-reverse ml-auto".
        __builder.AddComponentParameter(5, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((Reverse ? "iris-wing-reverse" : "iris-wing") + " " + Class));
        // Appending "7a" turns a six-digit hex ShadowColor into an eight-digit colour with alpha.
        // For example, "#3366ff" becomes "#3366ff7a", the same colour at 122/255 (about 48%)
        // opacity. The caller's Style comes last, so it can override either declaration.
        __builder.AddComponentParameter(6, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>($"box-shadow:0px 0px 0.2em 0.3em {ShadowColor};background-color:{ShadowColor}7a;{Style}"));
        __builder.CloseComponent();
    }
#nullable enable
    [Parameter] public string ShadowColor { get; set; } = "var(--bs-primary)";
    [Parameter] public string Height { get; set; } = "100px";
    [Parameter] public string Width { get; set; } = "100px";
    [Parameter] public bool Reverse { get; set; }
    [Parameter] public Animation Animation { get; set; } = Animation.Pulse;
}
