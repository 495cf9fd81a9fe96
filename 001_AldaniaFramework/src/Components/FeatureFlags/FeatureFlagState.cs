/*
 * Wraps a list of feature names, built from either a single name or an existing list.
 */
namespace Aldania.Framework.Components.FeatureFlags;

public class FeatureFlagState
{
    private readonly List<string> _features = new();
	
    public FeatureFlagState(string feature)
    {
        if (!_features.Contains(feature))
        {
            _features.Add(feature);
        }
    }

    public FeatureFlagState(List<string> features)
    {
        // Keeps the caller's list itself, so later changes to that list show through FeatureFlags.
        _features = features;
    }

    public List<string> FeatureFlags => _features;
}
