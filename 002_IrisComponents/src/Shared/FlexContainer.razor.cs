using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

public partial class FlexContainer
{
    /// <summary>
    /// The string parameters are put into class names verbatim; for example, Gap 2 with
    /// ContainerSize "md" yields gap-2 and container-md.
    /// </summary>
    [Parameter] public RenderFragment ChildContent { get; set; } = null!;
    /// <summary>Gap between children — uses Bootstrap spacer scale (0, 1, 2, 3, 4, 5)</summary>
    [Parameter] public int Gap { get; set; } = 3;
    /// <summary>Container size: sm, md, lg, fluid (centers content)</summary>
    [Parameter] public string ContainerSize { get; set; } = "lg";
    /// <summary>Flex direction: flex-row, flex-column</summary>
    [Parameter] public string Direction { get; set; } = "flex-row";
    /// <summary>Wrap behavior: nowrap, wrap, wrap-reverse</summary>
    [Parameter] public string Wrap { get; set; } = "nowrap";
    /// <summary>Main axis justify: start, end, center, between, around, evenly</summary>
    [Parameter] public string JustifyContent { get; set; } = "start";
    /// <summary>Cross axis align: start, end, center, baseline, stretch</summary>
    [Parameter] public string AlignItems { get; set; } = "stretch";
    /// <summary>Align content when wrapping: start, end, center, stretch</summary>
    [Parameter] public string AlignContent { get; set; } = "stretch";
    /// <summary>
    /// Any CSS length; inserted raw before Style, so a min-height set in Style comes later and
    /// takes precedence.
    /// </summary>
    [Parameter] public string MinHeight { get; set; } = "80vh";
    [Parameter] public string Class { get; set; } = "";
    [Parameter] public string Style { get; set; } = "";
}
