using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Aldania.Framework.Infrastructure.Guards;

/// <summary>
/// Service registration for JS guard services used by <see cref="JsGuard"/>.
/// </summary>
public static class GuardRegistrationExtensions
{
    /// <summary>
    /// Registers the JS guard service for tracking lazy-loaded JavaScript dependencies.
    /// This allows <see cref="JsGuard"/> components to wait for JS modules to load.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection AddJsGuards(this IServiceCollection services)
    {
        // TryAdd keeps any earlier IJsGuardService registration, so a second call or a custom
        // registration made beforehand is left unchanged. The singleton shares ready state across
        // every guard.
        services.TryAddSingleton<IJsGuardService, JsGuardService>();
        return services;
    }
}
