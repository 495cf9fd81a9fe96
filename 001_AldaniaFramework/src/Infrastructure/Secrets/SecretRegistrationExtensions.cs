using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Aldania.Framework.Infrastructure.Secrets.Consumers;
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Secrets;

/// <summary>
/// Service registration helpers for Secret Manager components
/// </summary>
public static class SecretRegistrationExtensions
{
    /// <summary>
    /// Registers the Secret Manager framework state objects (SecretManagerState and
    /// SecretManagerSettings). Does not register any ISecretManager implementation —
    /// the consuming application must register one via IServiceCollection.AddSecretManager<T>()
    /// or by registering an ISecretManager directly.
    /// 
    /// Should be called BEFORE AddSettingsProvider() to ensure SecretManagerSettings is registered.
    /// </summary>
    public static IServiceCollection AddSecretManagerFramework(this IServiceCollection services)
    {
        // TryAdd keeps a single state and settings instance when this runs more than once, as both
        // AddSecretManager overloads call it.
        services.TryAddSingleton<SecretManagerState>();
        services.TryAddSingleton<SecretManagerSettings>();

        // Every call queues another Configure delegate, so the Contains check keeps
        // SecretManagerSettings in the list only once.
        services.Configure<SettingsRegistrationOptions>(options =>
        {
            if (!options.DiscoveredSettingsTypes.Contains(typeof(SecretManagerSettings)))
            {
                options.DiscoveredSettingsTypes.Add(typeof(SecretManagerSettings));
            }
        });

        return services;
    }

    /// <summary>
    /// Registers a concrete Secret Manager implementation AND the Secret Manager framework.
    /// </summary>
    public static IServiceCollection AddSecretManager<T>(this IServiceCollection services)
        where T : class, ISecretManager
    {
        services.AddSecretManagerFramework();
        // Plain AddSingleton rather than TryAdd, so several managers can be registered side by
        // side and UseSecretManager hands each to the state.
        services.AddSingleton<ISecretManager, T>();
        return services;
    }

    /// <summary>
    /// Registers an explicit Secret Manager instance AND the Secret Manager framework.
    /// </summary>
    public static IServiceCollection AddSecretManager(this IServiceCollection services, ISecretManager manager)
    {
        ArgumentNullException.ThrowIfNull(manager);
        services.AddSecretManagerFramework();
        services.AddSingleton(manager);
        return services;
    }

    /// <summary>
    /// Initializes the Secret Manager subsystem at app startup by passing the registered
    /// ISecretManager instances to the framework state.
    /// 
    /// Should be called after AddSettingsProvider() and before SettingsProvider.LoadSettingsAsync().
    /// The settings load will restore the active manager via SecretManagerSettingsConsumer.
    /// </summary>
    public static IServiceProvider UseSecretManager(this IServiceProvider services)
    {
        var state = services.GetRequiredService<SecretManagerState>();
        // Yields every ISecretManager registration; with none registered the loop does nothing and
        // the state gets no managers.
        var managers = services.GetServices<ISecretManager>();
        foreach (var manager in managers)
        {
            state.RegisterManager(manager);
        }
        return services;
    }
}
