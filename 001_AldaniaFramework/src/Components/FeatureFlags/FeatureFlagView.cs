/*
 * Hands FeatureFlagCore the single Feature parameter as its flag data, or an empty array when
 * Feature is null.
 */
using Microsoft.AspNetCore.Components;
namespace Aldania.Framework.Components.FeatureFlags;
public class FeatureFlagView : FeatureFlagCore
{
    [Parameter]
    public string? Feature { get; set; }

    private string[]? _featureFlagData;

    protected override void OnParametersSet()
    {
        _featureFlagData = Feature is null ? Array.Empty<string>() : [Feature];
    }

    protected override string[] GetFeatureFlagData()
    {
        return _featureFlagData ?? [];
    }
}
