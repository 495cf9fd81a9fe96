using Aldania.Framework.Infrastructure.FeatureFlags;
using Aldania.Framework.Infrastructure.Guards;
using Aldania.Framework.Infrastructure.Initialization;
using Aldania.Framework.Infrastructure.Keyboard;
using Aldania.Framework.Infrastructure.Mcp.Server;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Plugins;
using Aldania.Framework.Infrastructure.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework;

/// <summary>The framework part's one registration method; the start calls it.</summary>
public static class AldaniaFrameworkRegistrationExtensions
{
    public static IServiceCollection AddAldaniaFramework(this IServiceCollection services)
    {
        // Message bus, with the consumers and query handlers of this assembly
        services.AddMessageBus(typeof(IMessageBus).Assembly);
        // Settings models of this assembly, kept in a JSON file; the start's initialization loads them
        services.AddSettingsProvider(typeof(SettingsBase).Assembly);
        services.AddInitializationStep(sp => sp.GetRequiredService<SettingsProvider>().LoadSettingsAsync());
        // Key bindings (the user's chords are kept in KeyBindingSettings) and the platform detector
        services.AddKeyBindings();
        // MCP server: state, options and the consumers that start and stop it
        services.AddMcpServerFramework();
        // Plugins: loaded from the plugins folder at start (after the settings); disabled ones get no messages
        services.AddSingleton<PluginLoader>();
        services.AddSingleton<PluginState>();
        services.AddScoped<PluginContext>();
        services.AddHttpClient();
        services.AddScoped<IPluginRegistryService, PluginRegistryService>();
        services.AddSingleton<IConsumerFilter, DisabledPluginConsumerFilter>();
        services.AddInitializationStep(sp => sp.GetRequiredService<PluginState>().LoadAsync());
        // Feature flags: the flag service and the state provider behind CascadingFeatureFlagState
        services.AddFeatureFlags();
        // JS guards: which named JS dependencies have loaded
        services.AddJsGuards();
        return services;
    }
}
