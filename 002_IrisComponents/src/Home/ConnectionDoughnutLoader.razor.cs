/*
 * Renders a fixed loading skeleton laid out like ConnectionDoughnut. A small rectangle and a 175px
 * circle stand in for the count and the doughnut, and a row of four rounded 100x32 rectangles
 * stands in for the chips. It takes no parameters and holds no state; both helpers are static and
 * each opens its own region so its sequence numbers restart at 0.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Home;

public class ConnectionDoughnutLoader : ComponentBase
{
    /// <summary>
    /// How many chip-shaped skeletons RenderChipPlaceholders draws.
    /// </summary>
    private const int ChipPlaceholderCount = 4;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 6);
        builder.AddComponentParameter(2, "Class", "mt-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            RenderChartPlaceholder(content);
            content.AddMarkupContent(4, "\r\n    ");
            RenderChipPlaceholders(content);
        }));
        builder.CloseComponent();
    }

    private static void RenderChartPlaceholder(RenderTreeBuilder builder)
    {
        builder.OpenRegion(10);
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Spacing", 12);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudSkeleton>(4);
            row.AddComponentParameter(5, "Class", "loading-box-shadow rounded");
            row.AddComponentParameter(6, "SkeletonType", SkeletonType.Rectangle);
            // The small rectangle sits where the count heading appears, and the circle sits where
            // the doughnut does.
            row.AddComponentParameter(7, "Width", "35px");
            row.AddComponentParameter(8, "Height", "40px");
            row.CloseComponent();
            row.AddMarkupContent(9, "\r\n        ");

            row.OpenComponent<MudSkeleton>(10);
            row.AddComponentParameter(11, "Class", "loading-box-shadow ml-4");
            row.AddComponentParameter(12, "SkeletonType", SkeletonType.Circle);
            row.AddComponentParameter(13, "Width", "175px");
            row.AddComponentParameter(14, "Height", "175px");
            row.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderChipPlaceholders(RenderTreeBuilder builder)
    {
        builder.OpenRegion(20);
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 4);
        builder.AddComponentParameter(2, "Row", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(row =>
        {
            // Every pass reuses the same sequence numbers, as render-tree loops do; whitespace
            // markup goes only between skeletons, never before the first.
            for (var index = 0; index < ChipPlaceholderCount; index++)
            {
                if (index > 0)
                    row.AddMarkupContent(4, "\r\n        ");

                row.OpenComponent<MudSkeleton>(5);
                row.AddComponentParameter(6, "Class", "loading-box-shadow");
                // The 1rem radius rounds each rectangle into a pill shape like a chip.
                row.AddComponentParameter(7, "Style", "border-radius:1rem;");
                row.AddComponentParameter(8, "SkeletonType", SkeletonType.Rectangle);
                row.AddComponentParameter(9, "Width", "100px");
                row.AddComponentParameter(10, "Height", "32px");
                row.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
