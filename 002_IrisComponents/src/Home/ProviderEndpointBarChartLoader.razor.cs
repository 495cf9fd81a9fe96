/*
 * Draws a fixed loading layout from MudBlazor skeleton shapes, with no parameters, state or data
 * access, so every render yields the same tree. An outer vertical stack holds two rows. The first
 * row pairs a small square with a column of three wide bars. The second row holds four rounded
 * pills of equal size. Only the nested ChildContent fragments link the parts, each one filling the
 * stack that opens just before it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Home;

/// <summary>
/// Takes no parameters and injects no services, so nothing outside can change what it draws.
/// </summary>
public class ProviderEndpointBarChartLoader : ComponentBase
{
    /// <summary>
    /// Each sequence number is a fixed literal and appears once (0 to 65). Blazor's diff matches
    /// frames by these numbers, so reusing or reordering them can make later renders patch the
    /// wrong element.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The outer vertical stack separates the two rows with Spacing 10 and adds top margin
        // through the mt-2 class. Spacing counts MudBlazor spacing steps, not pixels.
        __builder.OpenComponent<MudStack>(0);
        __builder.AddComponentParameter(1, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(10));
        __builder.AddComponentParameter(2, "Class", "mt-2");
        // The lambda parameter is renamed at each nesting level (__builder2, __builder3, ...) so
        // every fragment writes into the builder it receives and not into the enclosing one.
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) =>
        {
            // First row: Row true lays the children side by side, with Spacing 4 between the
            // square and the bar column.
            __builder2.OpenComponent<MudStack>(4);
            __builder2.AddComponentParameter(5, "Row", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder2.AddComponentParameter(6, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(4));
            __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // A 40px by 40px square, whose "rounded" class curves its corners.
                __builder3.OpenComponent<MudSkeleton>(8);
                __builder3.AddComponentParameter(9, "Class", "loading-box-shadow rounded");
                __builder3.AddComponentParameter(10, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                __builder3.AddComponentParameter(11, "Width", "40px");
                __builder3.AddComponentParameter(12, "Height", "40px");
                __builder3.CloseComponent();
                // Only whitespace between the shapes. It does not change their size or order.
                __builder3.AddMarkupContent(13, "\r\n        ");
                // An inner vertical stack with Spacing 6 places the three bars under one another
                // beside the square.
                __builder3.OpenComponent<MudStack>(14);
                __builder3.AddComponentParameter(15, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(6));
                __builder3.AddAttribute(16, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    // The three bars share a size of 285px by 35px, so the column is 3 × 35 =
                    // 105px tall plus two Spacing-6 gaps. That is taller than the 40px square next
                    // to it.
                    __builder4.OpenComponent<MudSkeleton>(17);
                    __builder4.AddComponentParameter(18, "Class", "loading-box-shadow");
                    __builder4.AddComponentParameter(19, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                    __builder4.AddComponentParameter(20, "Width", "285px");
                    __builder4.AddComponentParameter(21, "Height", "35px");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(22, "\r\n            ");
                    __builder4.OpenComponent<MudSkeleton>(23);
                    __builder4.AddComponentParameter(24, "Class", "loading-box-shadow");
                    __builder4.AddComponentParameter(25, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                    __builder4.AddComponentParameter(26, "Width", "285px");
                    __builder4.AddComponentParameter(27, "Height", "35px");
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(28, "\r\n            ");
                    __builder4.OpenComponent<MudSkeleton>(29);
                    __builder4.AddComponentParameter(30, "Class", "loading-box-shadow");
                    __builder4.AddComponentParameter(31, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                    __builder4.AddComponentParameter(32, "Width", "285px");
                    __builder4.AddComponentParameter(33, "Height", "35px");
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            // Whitespace between the first row and the second.
            __builder2.AddMarkupContent(34, "\r\n    ");
            // Second row: Row true and Spacing 4, the same settings as the first row, given in the
            // other order, which has no effect.
            __builder2.OpenComponent<MudStack>(35);
            __builder2.AddComponentParameter(36, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(4));
            __builder2.AddComponentParameter(37, "Row", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder2.AddAttribute(38, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // Each of the four pills is 100px by 32px, and border-radius 1rem in Style rounds
                // the ends. The row is at least 4 × 100 = 400px wide plus three gaps.
                __builder3.OpenComponent<MudSkeleton>(39);
                __builder3.AddComponentParameter(40, "Class", "loading-box-shadow");
                __builder3.AddComponentParameter(41, "Style", "border-radius:1rem;");
                __builder3.AddComponentParameter(42, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                __builder3.AddComponentParameter(43, "Width", "100px");
                __builder3.AddComponentParameter(44, "Height", "32px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(45, "\r\n        ");
                __builder3.OpenComponent<MudSkeleton>(46);
                __builder3.AddComponentParameter(47, "Class", "loading-box-shadow");
                __builder3.AddComponentParameter(48, "Style", "border-radius:1rem;");
                __builder3.AddComponentParameter(49, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                __builder3.AddComponentParameter(50, "Width", "100px");
                __builder3.AddComponentParameter(51, "Height", "32px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(52, "\r\n        ");
                __builder3.OpenComponent<MudSkeleton>(53);
                __builder3.AddComponentParameter(54, "Class", "loading-box-shadow");
                __builder3.AddComponentParameter(55, "Style", "border-radius:1rem;");
                __builder3.AddComponentParameter(56, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                __builder3.AddComponentParameter(57, "Width", "100px");
                __builder3.AddComponentParameter(58, "Height", "32px");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(59, "\r\n        ");
                __builder3.OpenComponent<MudSkeleton>(60);
                __builder3.AddComponentParameter(61, "Class", "loading-box-shadow");
                __builder3.AddComponentParameter(62, "Style", "border-radius:1rem;");
                __builder3.AddComponentParameter(63, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(SkeletonType.Rectangle));
                __builder3.AddComponentParameter(64, "Width", "100px");
                __builder3.AddComponentParameter(65, "Height", "32px");
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        // Closes the outer stack, so all 66 frames sit inside one root component.
        __builder.CloseComponent();
    }
}
