using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework.Components.CommandPalette;

public static class CommandPaletteRegistrationExtensions
{
    /// <summary>
    /// Registers the Command Palette infrastructure.
    /// After calling this, register your own <see cref="ICommandProvider"/> implementations as needed.
    ///
    /// A default <see cref="Aldania.Framework.Components.Kbd.IPlatformDetector"/> is registered
    /// only if no platform detector has been registered yet.
    /// </summary>
    public static IServiceCollection AddCommandPalette(this IServiceCollection services)
    {
        // Scoped means one instance per scope, which is a circuit in Blazor Server.
        services.AddScoped<CommandPaletteService>();

        // Safe fallback: only register a default detector if nothing else has.
        // Dev may have already called AddKbdComponents / AddAldaniaFramework.
        TryAddSingletonPlatformDetector(services);

        return services;
    }

    /// <summary>
    /// Registers a single command provider. The provider will be instantiated per scope
    /// (circuit, for Blazor Server) so it can safely hold scoped dependencies like
    /// <c>NavigationManager</c>.
    /// </summary>
    public static IServiceCollection AddCommandProvider<TProvider>(this IServiceCollection services)
        where TProvider : class, ICommandProvider
    {
        // Each call adds another descriptor, and every one is resolved through
        // IEnumerable<ICommandProvider>. Registering the same type twice yields two instances.
        services.AddScoped<ICommandProvider, TProvider>();
        return services;
    }

    private static void TryAddSingletonPlatformDetector(this IServiceCollection services)
    {
        // Match by service type rather than implementation type, so a custom
        // implementation registered by the dev is kept and no duplicate
        // default descriptor is added.
        if (services.Any(d => d.ServiceType == typeof(Kbd.IPlatformDetector)))
        {
            return;
        }

        // Because it is a singleton, the default detector cannot take scoped dependencies.
        services.AddSingleton<Kbd.IPlatformDetector, Kbd.DefaultPlatformDetector>();
    }
}
