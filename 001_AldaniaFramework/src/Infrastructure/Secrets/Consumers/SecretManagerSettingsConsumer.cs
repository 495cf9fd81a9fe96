namespace Aldania.Framework.Infrastructure.Secrets.Consumers;

/// <summary>
/// Message consumer that listens for settings changes and restores the active secret manager.
/// </summary>
public class SecretManagerSettingsConsumer : Infrastructure.MessageBus.IConsumer<Infrastructure.Settings.Events.SettingsModelChanged<SecretManagerSettings>>
{
    private readonly SecretManagerState? _state;

    /// <summary>
    /// State is optional; when none is supplied, settings changes are received but nothing is
    /// restored.
    /// </summary>
    public SecretManagerSettingsConsumer(SecretManagerState? state = null)
    {
        _state = state;
    }

    public Task Consume(Infrastructure.Settings.Events.SettingsModelChanged<SecretManagerSettings> message)
    {
        // Runs on every settings change, not only the first load.
        _state?.RestoreActiveManager(message.Settings.ActiveManagerName);
        return Task.CompletedTask;
    }
}
