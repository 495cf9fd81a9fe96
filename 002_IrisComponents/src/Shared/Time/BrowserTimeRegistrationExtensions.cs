using Microsoft.Extensions.DependencyInjection;

namespace Iris.Components.Shared.Time;

/// <summary>
/// Extension methods for registering browser time provider services.
/// </summary>
public static class BrowserTimeRegistrationExtensions
{
    /// <summary>
    /// Adds the browser-based TimeProvider as a scoped service.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection AddBrowserTimeProvider(this IServiceCollection services)
    {
        // Registered as scoped, so each scope (one per circuit in Blazor Server) gets its own
        // instance. Resolving TimeProvider returns the last registration.
        services.AddScoped<TimeProvider, BrowserTimeProvider>();
        return services;
    }
}
