using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

public partial class FlexRow
{
    /// <summary>
    /// Always full width; Class comes before w-100, and the row class is also applied alongside
    /// d-flex.
    /// </summary>
    [Parameter] public RenderFragment ChildContent { get; set; } = null!;
    /// <summary>Gap between children — uses Bootstrap spacer scale (0, 1, 2, 3, 4, 5)</summary>
    [Parameter] public int Gap { get; set; } = 3;
    /// <summary>Main axis justify: start, end, center, between, around, evenly</summary>
    [Parameter] public string JustifyContent { get; set; } = "start";
    /// <summary>Cross axis align: start, end, center, baseline, stretch</summary>
    [Parameter] public string AlignItems { get; set; } = "start";
    /// <summary>Wrap behavior: nowrap, wrap, wrap-reverse</summary>
    [Parameter] public string FlexWrap { get; set; } = "nowrap";
    /// <summary>Additional CSS classes</summary>
    [Parameter] public string Class { get; set; } = "";
    /// <summary>Inline style</summary>
    [Parameter] public string Style { get; set; } = "";
}
