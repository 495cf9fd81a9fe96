using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Privacy;

/// <summary>
/// If PrivacySettings is missing, the dialog counts as unseen. Smoke runs on a concrete
/// SettingsProvider always count as seen.
/// </summary>
public static class PrivacySettingsExtensions
{
    /// <summary>
    /// Whether the privacy dialog has already been seen. Always <c>true</c> during
    /// smoke runs so it never blocks CI.
    /// </summary>
    public static bool HasSeenPrivacyDialog(this ISettingsProvider provider) =>
        provider is SettingsProvider { IsSmokeRun: true } ||
        (provider.GetSettings<PrivacySettings>()?.HasSeenPrivacyDialog ?? false);
}
