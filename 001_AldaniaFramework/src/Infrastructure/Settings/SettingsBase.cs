using System.Reflection;

namespace Aldania.Framework.Infrastructure.Settings;

/// <summary>
/// A settings model: one section of the settings panel, kept in the settings file under its
/// SettingsId. Its public read-write properties are its values; [Setting] ones get an editor.
/// </summary>
public abstract class SettingsBase
{
	public virtual string SettingsId => GetType().Name;
	public virtual string DisplayName => SettingsId;
	public virtual string? Icon => null;
	public virtual bool ShowInPanel => true;
	public virtual Type? BeginningContent => null;
	public virtual Type? EndingContent => null;

	public Dictionary<string, object?> CreateSnapshot() => ValueProperties().ToDictionary( p => p.Name, p => p.GetValue( this ) );

	/// <summary>Sets the values the snapshot holds; properties it lacks keep theirs.</summary>
	public void RestoreFromSnapshot( Dictionary<string, object?> snapshot )
	{
		foreach ( var property in ValueProperties().Where( p => snapshot.ContainsKey( p.Name ) ) )
			property.SetValue( this, snapshot[property.Name] );
	}

	internal IEnumerable<PropertyInfo> ValueProperties() =>
		GetType().GetProperties().Where( p => p.CanRead && p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0 );
}
