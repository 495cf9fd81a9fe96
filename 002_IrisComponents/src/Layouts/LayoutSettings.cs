using Aldania.Framework.Infrastructure.Settings;
using Iris.Components.Theme;

namespace Iris.Components.Layouts;

/// <summary>The Messaging tab layout's section of the settings: its current and default layouts, and Reset.</summary>
public class LayoutSettings : SettingsBase
{
    public override string DisplayName => "Layout";
    public override string? Icon => IrisIcons.Editor;
    public override Type? BeginningContent => typeof(LayoutSettingsDisplay);
}
