using System.Reflection;
using System.Runtime.CompilerServices;

namespace Aldania.Framework.Infrastructure;

/// <summary>
/// Cached access to Assembly.GetTypes(), computed once per assembly.
/// </summary>
internal static class AssemblyTypes
{
    /// <summary>
    /// Weak keys let entries go away with collectible assemblies. If GetTypes throws, nothing is
    /// cached and the next call retries.
    /// </summary>
    private static readonly ConditionalWeakTable<Assembly, Type[]> Cache = new();

    public static Type[] Get(Assembly assembly) =>
        Cache.GetValue(assembly, static a => a.GetTypes());
}
