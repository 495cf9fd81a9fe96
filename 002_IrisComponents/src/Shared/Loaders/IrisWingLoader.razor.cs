/*
 * Renders a fixed, parameterless loading screen: a centered block holding a row of two mirrored
 * wing fans around a pair of glowing circles, followed by an indeterminate progress bar and a
 * "Loading Iris..." caption. BuildRenderTree nests MudBlazor containers and stacks through
 * ChildContent render fragments, and each lambda fills the content slot of the component opened
 * just before it. All sizes, colors and offsets are literals, so every instance renders the same
 * way and nothing changes after the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
namespace Iris.Components.Shared.Loaders;

#pragma warning disable 1591

public class IrisWingLoader : ComponentBase
{
    /// <summary>
    /// The integer passed with each builder call is a sequence number that Blazor's diffing uses to
    /// match frames between renders. Every number here is unique and rises in source order, so a
    /// new frame needs a fresh number and must not reuse an existing one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudContainer>(0);
        __builder.AddComponentParameter(1, "Class", "d-flex");
        // The container is a column flexbox centered on both axes, with a minimum height of 75% of
        // the viewport. The wing row, the progress bar and the caption therefore stack vertically
        // in the middle of an otherwise empty area.
        __builder.AddComponentParameter(2, "Style", "justify-content:center;align-items:center;flex-direction:column;text-align:center;min-height:75vh;");
        // The container's maximum width is the largest named MudBlazor breakpoint.
        __builder.AddComponentParameter(3, "MaxWidth", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.MaxWidth>(MudBlazor.MaxWidth.ExtraExtraLarge));
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // This horizontal stack (Row is true) holds three columns in order: the left wing fan,
            // the two circles and the right wing fan. They are centered on both axes with a
            // spacing of 1.
            __builder2.OpenComponent<MudBlazor.MudStack>(5);
            __builder2.AddComponentParameter(6, "Class", "mud-width-full");
            __builder2.AddComponentParameter(7, "AlignItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.AlignItems?>(MudBlazor.AlignItems.Center));
            __builder2.AddComponentParameter(8, "Justify", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Justify?>(MudBlazor.Justify.Center));
            __builder2.AddComponentParameter(9, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(1));
            __builder2.AddComponentParameter(10, "Row", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // Left fan: three reversed wings in a stack with zero spacing. Negative top
                // margins pull them up into each other, so they overlap like feathers.
                __builder3.OpenComponent<MudBlazor.MudStack>(12);
                __builder3.AddComponentParameter(13, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                __builder3.AddAttribute(14, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    // Top wing of the left fan, 110px tall. A z-index of 30 keeps it above the two
                    // wings below it (20 and 10), and its -10deg tilt mirrors the +10deg on the
                    // matching right wing.
                    __builder4.OpenComponent<IrisWing>(15);
                    __builder4.AddComponentParameter(16, "Style", "margin-top:-4em;z-index:30;transform:rotate(-10deg);margin-left:2em;");
                    __builder4.AddComponentParameter(17, "Height", "110px");
                    __builder4.AddComponentParameter(18, "Width", "65px");
                    __builder4.AddComponentParameter(19, "Reverse", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder4.AddComponentParameter(20, "ShadowColor", "#3498db");
                    __builder4.CloseComponent();
                    // This is only whitespace text carried over from the markup layout. Inside a
                    // flex stack it does not become a visible item.
                    __builder4.AddMarkupContent(21, "\r\n            ");
                    __builder4.OpenComponent<IrisWing>(22);
                    // The middle wing omits Height, so IrisWing's own default height applies. Its
                    // 65px width matches the other two wings.
                    __builder4.AddComponentParameter(23, "Style", "margin-top:-4em;margin-left:1.5em;z-index:20;");
                    __builder4.AddComponentParameter(24, "Reverse", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder4.AddComponentParameter(25, "Width", "65px");
                    __builder4.AddComponentParameter(26, "ShadowColor", "#00bc8c");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(27, "\r\n            ");
                    __builder4.OpenComponent<IrisWing>(28);
                    // The shortest wing (50px) sits at z-index 10 and is rotated -40deg, so it
                    // fans out further than the top wing. The bottom right wing mirrors it with
                    // +40deg.
                    __builder4.AddComponentParameter(29, "Style", "margin-top: -2em;margin-left:2em;z-index:10; transform: rotate(-40deg);");
                    __builder4.AddComponentParameter(30, "Height", "50px");
                    __builder4.AddComponentParameter(31, "Width", "65px");
                    __builder4.AddComponentParameter(32, "Reverse", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder4.AddComponentParameter(33, "ShadowColor", "#fd7e14");
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(34, "\r\n        ");
                // Middle column: two black circular skeletons at z-index 50, above every wing, so
                // they sit over the inner edges of both fans.
                __builder3.OpenComponent<MudBlazor.MudStack>(35);
                __builder3.AddAttribute(36, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.OpenComponent<MudBlazor.MudSkeleton>(37);
                    __builder4.AddComponentParameter(38, "Class", "bg-black");
                    // The glow is a box-shadow whose color comes from the --iris-accent custom
                    // property, so it follows whatever value the page's styles give that variable.
                    // The 0.35em left margin shifts the 30px circle relative to the 40px one below
                    // it.
                    __builder4.AddComponentParameter(39, "Style", "z-index:50;box-shadow: 0 0 0.7em 0.7em var(--iris-accent);margin-left:0.35em;");
                    __builder4.AddComponentParameter(40, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Circle));
                    __builder4.AddComponentParameter(41, "Height", "30px");
                    __builder4.AddComponentParameter(42, "Width", "30px");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(43, "\r\n            ");
                    __builder4.OpenComponent<MudBlazor.MudSkeleton>(44);
                    __builder4.AddComponentParameter(45, "Class", "bg-black");
                    // The larger, lower circle takes its glow color from --bs-primary and keeps
                    // 0.5em of space beneath it.
                    __builder4.AddComponentParameter(46, "Style", "z-index:50;box-shadow: 0 0 0.5em 0.5em var(--bs-primary);margin-bottom:0.5em;");
                    __builder4.AddComponentParameter(47, "SkeletonType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Circle));
                    __builder4.AddComponentParameter(48, "Height", "40px");
                    __builder4.AddComponentParameter(49, "Width", "40px");
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(50, "\r\n        ");
                // Right fan: the same three-wing arrangement as the left, but without Reverse,
                // with positive rotations and smaller left margins, so it reads as a mirror image.
                __builder3.OpenComponent<MudBlazor.MudStack>(51);
                __builder3.AddComponentParameter(52, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                __builder3.AddAttribute(53, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.OpenComponent<IrisWing>(54);
                    // Top right wing, 110px tall at z-index 30 and rotated +10deg, against the
                    // left's -10deg.
                    __builder4.AddComponentParameter(55, "Style", "margin-top: -4em; z-index: 30; transform: rotate(10deg); ");
                    __builder4.AddComponentParameter(56, "Height", "110px");
                    __builder4.AddComponentParameter(57, "Width", "65px");
                    __builder4.AddComponentParameter(58, "ShadowColor", "#0d6efd");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(59, "\r\n            ");
                    __builder4.OpenComponent<IrisWing>(60);
                    // As on the left side, no Height is given, so IrisWing's default applies.
                    __builder4.AddComponentParameter(61, "Style", "margin-top:-4em;margin-left:0.5em;z-index:20;");
                    __builder4.AddComponentParameter(62, "Width", "65px");
                    __builder4.AddComponentParameter(63, "ShadowColor", "#6610f2");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(64, "\r\n            ");
                    __builder4.OpenComponent<IrisWing>(65);
                    // The shortest right wing sits at z-index 10 and is rotated +40deg to mirror
                    // the bottom left wing.
                    __builder4.AddComponentParameter(66, "Style", "margin-top: -2em;margin-left:0em; z-index: 10; transform: rotate(40deg);");
                    __builder4.AddComponentParameter(67, "Height", "50px");
                    __builder4.AddComponentParameter(68, "Width", "65px");
                    __builder4.AddComponentParameter(69, "ShadowColor", "#e83e8c");
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(70, "\r\n    ");
            // Indeterminate is true and no Value is passed, so the bar animates without tracking
            // any real progress.
            __builder2.OpenComponent<MudBlazor.MudProgressLinear>(71);
            __builder2.AddComponentParameter(72, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
            __builder2.AddComponentParameter(73, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.AddComponentParameter(74, "Class", "w-100 my-4");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(75, "\r\n    ");
            // The caption is a fixed string in the text-muted class, and no parameter can change
            // it.
            __builder2.OpenComponent<MudBlazor.MudText>(76);
            __builder2.AddComponentParameter(77, "Class", "text-muted");
            __builder2.AddAttribute(78, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(79, "Loading Iris...");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
