using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Aldania.Framework.Components.Progress;

public partial class Countdown : ComponentBase
{
    /// <summary>
    /// Duration of the countdown in milliseconds.
    /// </summary>
    [Parameter]
    public int Duration { get; set; } = 5000;

    /// <summary>
    /// Color of the progress bar.
    /// </summary>
    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// Whether the progress bar should have rounded corners.
    /// </summary>
    [Parameter]
    public bool Rounded { get; set; } = true;

    /// <summary>
    /// Whether the progress bar should be striped.
    /// </summary>
    [Parameter]
    public bool Striped { get; set; }

    /// <summary>
    /// Size of the progress bar.
    /// </summary>
    [Parameter]
    public Size Size { get; set; }
}
