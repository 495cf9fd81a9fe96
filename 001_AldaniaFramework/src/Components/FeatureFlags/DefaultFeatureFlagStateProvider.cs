/*
 * Turns the flag service's flag list into a feature name state. The result is handed to the base
 * class's notification method without being awaited.
 */
using Aldania.Framework.Infrastructure.FeatureFlags;

namespace Aldania.Framework.Components.FeatureFlags;

public class DefaultFeatureFlagStateProvider : FeatureFlagStateProvider
{
    private readonly IFeatureFlagService _flagService;

    public DefaultFeatureFlagStateProvider(IFeatureFlagService flagService)
    {
        _flagService = flagService;
    }

    public override async Task<FeatureFlagState> GetFeatureFlagState()
    {
        return new FeatureFlagState((
                await _flagService.GetFeatureFlagsAsync(true)).Select(f => f.Feature).ToList());
    }

    public void NotifyStateChanged()
    {
        // The task from GetFeatureFlagState is passed along unawaited, so a new service call
        // starts on every notification.
        NotifyFeatureFlagStateChanged(GetFeatureFlagState());
    }
}
