using Aldania.Framework.Components.Secrets;
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Secrets;

/// <summary>The chosen secret manager, kept in the settings; its section opens the Secret Manager.</summary>
public class SecretManagerSettings : SettingsBase
{
	public override string DisplayName => "Secret Manager";
	public override string? Icon => AldaniaFrameworkIcons.Key;
	public override Type? BeginningContent => typeof( SecretManagerLauncher );

	public string? ActiveManagerName { get; set; }
}
