using System.Collections.Concurrent;
using System.Reflection;

namespace Aldania.Framework.Infrastructure.Settings;

/// <summary>The [Setting] properties of a settings type, in declaration order, read once per type.</summary>
public static class SettingsPropertyCache
{
	private static readonly ConcurrentDictionary<Type, (PropertyInfo Property, SettingAttribute Attribute)[]> Cache = new();

	public static IEnumerable<(PropertyInfo Property, SettingAttribute Attribute)> GetSettingProperties( Type type ) =>
		Cache.GetOrAdd( type, t => t.GetProperties()
			.Select( p => (p, p.GetCustomAttribute<SettingAttribute>()) )
			.Where( x => x.Item2 is not null )
			.ToArray()! );
}
