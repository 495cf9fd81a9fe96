using Microsoft.Extensions.DependencyInjection;

namespace Iris.Components.CommandPalette;

public static class CommandPaletteServiceCollectionExtensions
{
    public static IServiceCollection AddCommandPalette(this IServiceCollection services)
    {
        // Scoped: one instance per DI scope. Providers register under ICommandProvider so several
        // can be resolved together.
        services.AddScoped<CommandPaletteService>();
        
        // Register built-in command providers
        services.AddScoped<ICommandProvider, NavigationPaletteCommandProvider>();
        return services;
    }
}
