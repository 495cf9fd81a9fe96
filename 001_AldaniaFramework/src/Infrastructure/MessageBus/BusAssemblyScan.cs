/*
 * Finds the concrete types in an assembly that implement IConsumer<T> or IQueryHandler<,>, and
 * caches the result per assembly. Get returns the cached Result, or runs Scan on the first
 * request. Scan filters the assembly's types once, then turns each matching closed interface into
 * a registration record.
 */
using System.Runtime.CompilerServices;

namespace Aldania.Framework.Infrastructure.MessageBus;

/// <summary>
/// Per-assembly cached type-walk results: which types implement <c>IConsumer&lt;T&gt;</c>
/// or <c>IQueryHandler&lt;,&gt;</c>. Type metadata never changes at runtime, so the
/// <c>AssemblyTypes.Get</c> walk only needs to happen once per assembly.
/// </summary>
internal static class BusAssemblyScan
{
    /// <summary>
    /// Keys are held weakly, so an unloadable assembly can still be collected together with its
    /// cached Result.
    /// </summary>
    private static readonly ConditionalWeakTable<System.Reflection.Assembly, Result> Cache = new();

    public static Result Get(System.Reflection.Assembly assembly)
        => Cache.GetValue(assembly, Scan);

    private static Result Scan(System.Reflection.Assembly assembly)
    {
        // Drops abstract types, interfaces, Blazor components, and types from the excluded
        // namespaces before either projection runs.
        var concreteTypes = AssemblyTypes.Get(assembly)
            .Where(t => !t.IsAbstract && !t.IsInterface)
            .Where(t => !IsMcpHandler(t))
            .Where(t => !IsFeatureFlagHandler(t))
            .Where(t => !typeof(Microsoft.AspNetCore.Components.ComponentBase).IsAssignableFrom(t))
            .ToArray();

        // A type implementing both IConsumer<A> and IConsumer<B> yields two registrations. Entries
        // whose message type still has open generic parameters are removed.
        var consumers = concreteTypes
            .SelectMany(t => t.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>))
                .Select(i => new ConsumerRegistration(t, i.GetGenericArguments()[0])))
            .Where(c => !c.MessageType.ContainsGenericParameters)
            .ToArray();

        // Unlike consumers, handlers with open generic arguments are kept.
        var queryHandlers = concreteTypes
            .SelectMany(t => t.GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQueryHandler<,>))
                .Select(i => new QueryHandlerRegistration(
                    t,
                    i.GetGenericArguments()[0],
                    i.GetGenericArguments()[1])))
            .ToArray();

        return new Result(consumers, queryHandlers);
    }

    /// <summary>
    /// This is a substring match on a null-safe namespace, so "App.McpTools" also counts, and a
    /// null namespace gives false.
    /// </summary>
    private static bool IsMcpHandler(Type type)
        => type.Namespace?.Contains(".Mcp") == true;

    private static bool IsFeatureFlagHandler(Type type)
        => type.Namespace?.Contains(".FeatureFlags") == true;

    internal sealed record Result(ConsumerRegistration[] Consumers, QueryHandlerRegistration[] QueryHandlers);

    internal readonly record struct ConsumerRegistration(Type ConsumerType, Type MessageType);
    internal readonly record struct QueryHandlerRegistration(Type HandlerType, Type MessageType, Type ResponseType);
}
