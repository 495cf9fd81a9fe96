using Aldania.Framework.Components.CommandPalette;
using Iris.Components.Navigation;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Components.CommandPalette;

public static class CommandPaletteServiceCollectionExtensions
{
    public static IServiceCollection AddCommandPalette(this IServiceCollection services)
    {
        // Scoped: one instance per DI scope. Providers register under ICommandProvider so several
        // can be resolved together.
        // The framework's palette (its CommandPaletteService and platform detector) serves Iris's too.
        CommandPaletteRegistrationExtensions.AddCommandPalette(services);
        
        // Register built-in command providers
        services.AddScoped<ICommandProvider, NavigationPaletteCommandProvider>();
        return services;
    }
}
