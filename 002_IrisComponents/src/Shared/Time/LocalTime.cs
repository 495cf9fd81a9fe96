using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Iris.Components.Shared.Time;

/// <summary>Shows a point in time in this machine's time zone (the desktop shell's window runs on it).</summary>
public class LocalTime : ComponentBase
{
    [Parameter] public DateTimeOffset DateTimeOffset { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        builder.AddContent(0, TimeProvider.System.ToLocalDateTime(DateTimeOffset).ToString("G"));
}
