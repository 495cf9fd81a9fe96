/*
 * Describes an AWS region by its system name and display name, with a fixed table of fifteen
 * regions keyed by system name.
 */
namespace Iris.Contracts.Brokers.Models.Amazon;

/// <summary>An AWS region; a new instance is the default region (us-east-1).</summary>
public class RegionEndpoint
{
    /// <summary>
    /// Every instance made with new is us-east-1; other regions come only from Regions.
    /// </summary>
    public RegionEndpoint() : this("us-east-1", "US East (N. Virginia)") { }

    private RegionEndpoint(string systemName, string displayName) => (SystemName, DisplayName) = (systemName, displayName);

    public string SystemName { get; }
    public string DisplayName { get; }

    /// <summary>
    /// Built once through the private constructor. Looking up a name not in the table throws.
    /// Equality is not overridden, so these instances are never equal to ones made with new;
    /// compare by SystemName.
    /// </summary>
    public static IDictionary<string, RegionEndpoint> Regions { get; } = new (string, string)[]
    {
        ("us-east-1", "US East (N. Virginia)"), ("us-east-2", "US East (Ohio)"), ("us-west-1", "US West (N. California)"),
        ("us-west-2", "US West (Oregon)"), ("ca-central-1", "Canada (Central)"), ("sa-east-1", "South America (Sao Paulo)"),
        ("eu-west-1", "Europe (Ireland)"), ("eu-west-2", "Europe (London)"), ("eu-west-3", "Europe (Paris)"),
        ("eu-central-1", "Europe (Frankfurt)"), ("eu-north-1", "Europe (Stockholm)"), ("ap-south-1", "Asia Pacific (Mumbai)"),
        ("ap-northeast-1", "Asia Pacific (Tokyo)"), ("ap-southeast-1", "Asia Pacific (Singapore)"), ("ap-southeast-2", "Asia Pacific (Sydney)")
    }.ToDictionary(r => r.Item1, r => new RegionEndpoint(r.Item1, r.Item2));
}
