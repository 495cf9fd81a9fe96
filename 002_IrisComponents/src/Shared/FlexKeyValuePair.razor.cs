using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

public partial class FlexKeyValuePair
{
    /// <summary>
    /// Key and Value default to null!, so the parent is expected to supply both.
    /// </summary>
    [Parameter] public string Key { get; set; } = null!;
    [Parameter] public string Value { get; set; } = null!;
    [Parameter] public string? IconClass { get; set; }
    [Parameter] public int KeyColSize { get; set; } = 2;
    [Parameter] public string MinWidth { get; set; } = "100";
    [Parameter] public string MaxWidth { get; set; } = "350";

    [Parameter] public bool LinkValue { get; set; }
    
    [Parameter] public string Class { get; set; } = "";

    /// <summary>
    /// Null, empty or whitespace-only IconClass such as " " makes HasIcon false, so a blank
    /// parameter counts as no icon.
    /// </summary>
    private bool HasIcon => !string.IsNullOrWhiteSpace(IconClass);
}
