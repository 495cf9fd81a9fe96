using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Privacy;

/// <summary>The user's consent to crash and error reports, set by PrivacyConsentDialog and kept in the settings.</summary>
public class PrivacySettings : SettingsBase
{
	public override string DisplayName => "Privacy";

	[Setting( "Send crash reports" )]
	public bool CrashReportingEnabled { get; set; }

	[Setting( "Send error reports" )]
	public bool ErrorReportingEnabled { get; set; }

	public bool HasSeenPrivacyDialog { get; set; }
}
