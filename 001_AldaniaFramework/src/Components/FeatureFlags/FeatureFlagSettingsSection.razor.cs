using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.FeatureFlags;

namespace Aldania.Framework.Components.FeatureFlags;

/// <summary>
/// Settings section component for feature flags.
/// Renders toggle switches for each feature flag, grouped by category.
/// </summary>
public partial class FeatureFlagSettingsSection
{
    [Parameter, EditorRequired]
    public FeatureFlagsSettingsBase Settings { get; set; } = null!;

    /// <summary>
    /// Event callback fired when any setting value changes.
    /// Used to trigger persistence.
    /// </summary>
    [Parameter]
    public EventCallback OnSettingChanged { get; set; }

    private Dictionary<string, List<FeatureFlagInfo>> GetFlagGroups()
    {
        // Sorting before grouping keeps the flags inside each group in Order. ToDictionary throws
        // if any flag's Group is null.
        return Settings.GetFeatureFlags()
            .OrderBy(f => f.Order)
            .GroupBy(f => f.Group)
            .ToDictionary(g => g.Key, g => g.ToList());
    }
}
