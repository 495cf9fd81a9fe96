/*
 * Renders a fixed loading placeholder: an icon beside a wide bar, then a black panel holding a
 * grid of skeleton blocks. It takes no parameters, injects nothing and keeps no state, so every
 * render emits the same tree. The grid uses MudBlazor's 12-column layout. The first line is split
 * 1/5/1/5, then comes a divider, then six identical lines split 6/5/1, produced by a loop. Every
 * size is a literal, so the placeholder's dimensions never depend on loaded data.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Home;

public class ProviderEndpointCardLoader : ComponentBase
{
    /// <summary>
    /// Nesting is HomeCard, then a MudStack row, then a MudPaper wrapping a MudGrid of MudItem
    /// cells. Sequence numbers stay fixed literals so diffs line up. The loop reuses 49 to 71 on
    /// each pass, which Blazor accepts because every pass emits the same frames in the same order.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Iris.Components.Home.HomeCard>(0);
        // The overflow-visible class keeps the card from clipping its content at the edges. An
        // auto height lets the card grow to fit the top line, the divider and the six looped
        // lines, rather than a set height.
        __builder.AddComponentParameter(1, "Class", "overflow-visible");
        __builder.AddComponentParameter(2, "Height", "auto");
        __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Top row of icon and bar; pb-4 leaves space between it and the dark panel below.
            __builder2.OpenComponent<MudBlazor.MudStack>(4);
            __builder2.AddComponentParameter(5, "Row", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder2.AddComponentParameter(6, "Class", "pb-4");
            __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<MudBlazor.MudIcon>(8);
                __builder3.AddComponentParameter(9, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IrisIcons.Endpoints));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(10, "\r\n        ");
                // A 450px by 24px bar. Its width is fixed in pixels rather than relative to the
                // card.
                __builder3.OpenComponent<MudBlazor.MudSkeleton>(11);
                __builder3.AddComponentParameter(12, "Class", "loading-box-shadow");
                __builder3.AddComponentParameter(13, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                __builder3.AddComponentParameter(14, "Width", "450px");
                __builder3.AddComponentParameter(15, "Height", "24px");
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(16, "\r\n\r\n    ");
            // The pa-4 class pads the panel, mud-width-full stretches it across the card, and
            // bg-black gives the dark background that the grey skeletons sit on.
            __builder2.OpenComponent<MudBlazor.MudPaper>(17);
            __builder2.AddComponentParameter(18, "Class", "pa-4 mud-width-full bg-black");
            __builder2.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                // The xs values of the items add up to 12 on each line: 1+5+1+5 on the first and
                // 6+5+1 on each looped line. Each group therefore fills exactly one grid line, and
                // only xs is set, so the split is the same at every breakpoint.
                __builder3.OpenComponent<MudBlazor.MudGrid>(20);
                __builder3.AddAttribute(21, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    // A 1-column, 24px block in the first column of the top line.
                    __builder4.OpenComponent<MudBlazor.MudItem>(22);
                    __builder4.AddComponentParameter(23, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(1));
                    __builder4.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<MudBlazor.MudSkeleton>(25);
                        __builder5.AddComponentParameter(26, "Class", "loading-box-shadow");
                        __builder5.AddComponentParameter(27, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder5.AddComponentParameter(28, "Height", "24px");
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(29, "\r\n            ");
                    // A 5-column spacer that leaves columns 2 to 6 empty.
                    __builder4.OpenComponent<MudBlazor.MudItem>(30);
                    __builder4.AddComponentParameter(31, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(5));
                    __builder4.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<MudBlazor.MudSpacer>(33);
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(34, "\r\n            ");
                    // A second 1-column block in column 7, mirroring the first half of the line.
                    __builder4.OpenComponent<MudBlazor.MudItem>(35);
                    __builder4.AddComponentParameter(36, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(1));
                    __builder4.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<MudBlazor.MudSkeleton>(38);
                        __builder5.AddComponentParameter(39, "Class", "loading-box-shadow");
                        __builder5.AddComponentParameter(40, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder5.AddComponentParameter(41, "Height", "24px");
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(42, "\r\n            ");
                    // A trailing 5-column spacer that fills columns 8 to 12 and completes the 12.
                    __builder4.OpenComponent<MudBlazor.MudItem>(43);
                    __builder4.AddComponentParameter(44, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(5));
                    __builder4.AddAttribute(45, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<MudBlazor.MudSpacer>(46);
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(47, "\r\n            ");
                    // The divider sits between the top line and the repeated lines.
                    __builder4.OpenComponent<Iris.Components.Shared.Dividers.PrimaryDivider>(48);
                    __builder4.CloseComponent();
                    // The counter serves only as a repeat count and is never read in the body. It
                    // yields six lines and 18 items; changing 6 changes how many placeholder lines
                    // appear.
                    for (var i = 0; i < 6; i++)
                    {
                        // A 6-column block, 36px tall, so the looped lines are taller than the
                        // 24px blocks on the top line.
                        __builder4.OpenComponent<MudBlazor.MudItem>(49);
                        __builder4.AddComponentParameter(50, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                        __builder4.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(52);
                            __builder5.AddComponentParameter(53, "Class", "loading-box-shadow");
                            __builder5.AddComponentParameter(54, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                            __builder5.AddComponentParameter(55, "Height", "36px");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(56, "\r\n                ");
                        // A 5-column block in columns 7 to 11.
                        __builder4.OpenComponent<MudBlazor.MudItem>(57);
                        __builder4.AddComponentParameter(58, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(5));
                        __builder4.AddAttribute(59, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(60);
                            __builder5.AddComponentParameter(61, "Class", "loading-box-shadow");
                            __builder5.AddComponentParameter(62, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                            __builder5.AddComponentParameter(63, "Height", "36px");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(64, "\r\n                ");
                        // A 1-column block in column 12 that closes the line (6+5+1=12), so the
                        // next pass starts on a fresh grid line.
                        __builder4.OpenComponent<MudBlazor.MudItem>(65);
                        __builder4.AddComponentParameter(66, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(1));
                        __builder4.AddAttribute(67, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                        {
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(68);
                            __builder5.AddComponentParameter(69, "Class", "loading-box-shadow");
                            __builder5.AddComponentParameter(70, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                            __builder5.AddComponentParameter(71, "Height", "36px");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
