/*
 * Maps a setting's value type to the component type that edits it, through a fixed dictionary of
 * five entries.
 */
using Aldania.Framework.Components.Settings.Editors;

namespace Aldania.Framework.Infrastructure.Settings;

/// <summary>Which editor component edits a setting of a given type (typeof(Enum) for all enums).</summary>
public interface ISettingsEditorRegistry
{
	bool HasEditorForType( Type type );
	Type GetEditorForType( Type type );
}

public class SettingsEditorRegistry : ISettingsEditorRegistry
{
	private readonly Dictionary<Type, Type> _editors = new()
	{
		[typeof( bool )] = typeof( BoolSettingEditor ),
		[typeof( int )] = typeof( IntSettingEditor ),
		[typeof( double )] = typeof( DoubleSettingEditor ),
		[typeof( Enum )] = typeof( EnumSettingEditor ),
		[typeof( string )] = typeof( StringSettingEditor ),
	};

	/// <summary>
	/// The lookup is exact, so a concrete enum type or int? reports false; enums match only when
	/// callers pass typeof(Enum).
	/// </summary>
	public bool HasEditorForType( Type type ) => _editors.ContainsKey( type );

	/// <summary>
	/// Throws KeyNotFoundException for a type not in the map, so call HasEditorForType first.
	/// </summary>
	public Type GetEditorForType( Type type ) => _editors[type];
}
