/*
 * Shows one feature flag as a toggle, writes each change back to the flag's source settings, marks
 * them dirty and then notifies the parent.
 */
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.FeatureFlags;

namespace Aldania.Framework.Components.FeatureFlags;

/// <summary>
/// Renders a toggle switch for a feature flag.
/// </summary>
public partial class FeatureFlagToggleEditor
{
    [Parameter, EditorRequired]
    public FeatureFlagInfo FlagInfo { get; set; } = null!;

    [Parameter]
    public EventCallback OnFlagChanged { get; set; }

    private bool _value;

    protected override void OnParametersSet()
    {
        // Re-read on every parameter set, so the toggle follows the settings object instead of an
        // old local copy.
        _value = FlagInfo.SourceSettings.GetFlagValue(FlagInfo.Key);
    }

    private async Task OnValueChangedAsync(bool newValue)
    {
        _value = newValue;
        FlagInfo.SourceSettings.SetFlagValue(FlagInfo.Key, newValue);
        FlagInfo.SourceSettings.MarkDirty();
        await OnFlagChanged.InvokeAsync();
    }
}
