using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.FeatureFlags;

/// <summary>
/// A settings section of feature flags: each bool [Setting] property of the derived class is one
/// flag, keyed by the property's name, so the flags are kept and reverted like any other setting.
/// </summary>
public abstract class FeatureFlagsSettingsBase : SettingsBase
{
	public override string DisplayName => "Feature Flags";
	public override string? Icon => AldaniaFrameworkIcons.Flag;

	/// <summary>Set once a flag was toggled in the settings panel.</summary>
	public bool IsDirty { get; private set; }

	public IEnumerable<FeatureFlagInfo> GetFeatureFlags() =>
		SettingsPropertyCache.GetSettingProperties( GetType() )
			.Where( p => p.Property.PropertyType == typeof( bool ) && !p.Attribute.Hide )
			.Select( p => new FeatureFlagInfo( p.Property.Name, p.Attribute.Label, p.Attribute.Description, p.Attribute.Group ?? "General", p.Attribute.Order, this ) );

	public bool GetFlagValue( string key ) => (bool) GetType().GetProperty( key )!.GetValue( this )!;

	public void SetFlagValue( string key, bool value ) => GetType().GetProperty( key )!.SetValue( this, value );

	public void MarkDirty() => IsDirty = true;
}

public record FeatureFlagInfo( string Key, string Label, string? Description, string Group, int Order, FeatureFlagsSettingsBase SourceSettings );
