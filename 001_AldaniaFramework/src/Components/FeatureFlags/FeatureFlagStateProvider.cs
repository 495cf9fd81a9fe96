namespace Aldania.Framework.Components.FeatureFlags;

public delegate void FeatureFlagStateHandler(Task<FeatureFlagState> task);

/// This is analogous to AuthenticationStateProvider.
/// It provides the feature flag state across your app to components that need it,
/// and allows the provider to notify when the state has changed.
public abstract class FeatureFlagStateProvider
{
    public abstract Task<FeatureFlagState> GetFeatureFlagState();

    public event FeatureFlagStateHandler? FeatureFlagStateChanged;

    protected void NotifyFeatureFlagStateChanged(Task<FeatureFlagState> task)
    {
        ArgumentNullException.ThrowIfNull(task, nameof(task));

        // Subscribers get the task rather than a resolved state, so each awaits it itself; with no
        // subscribers nothing happens.
        FeatureFlagStateChanged?.Invoke(task);
    }

}
