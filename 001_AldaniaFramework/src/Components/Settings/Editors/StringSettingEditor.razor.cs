/*
 * Edits one string property of a settings object through reflection. The value is read from
 * Settings on each render, and each edit is written back before OnValueChanged tells the parent.
 * FormatOptionLabel turns option keys into display labels.
 */
using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Components.Settings.Editors;

public partial class StringSettingEditor
{
    [Parameter, EditorRequired]
    public Infrastructure.Settings.SettingsBase Settings { get; set; } = null!;

    [Parameter, EditorRequired]
    public System.Reflection.PropertyInfo Property { get; set; } = null!;

    [Parameter, EditorRequired]
    public Infrastructure.Settings.SettingAttribute Attribute { get; set; } = null!;

    [Parameter]
    public EventCallback OnValueChanged { get; set; }

    private string GetValue()
    {
        // Property must be of type string, or the cast throws; a null value shows as empty.
        return (string)(Property.GetValue(Settings) ?? string.Empty);
    }

    private async Task OnValueChangedAsync(string value)
    {
        Property.SetValue(Settings, value);
        await OnValueChanged.InvokeAsync();
    }

    /// <summary>
    /// Null or empty input is returned unchanged. For example, "max_size" has no lower-upper pair,
    /// becomes "max size", then "Max size".
    /// </summary>
    private static string FormatOptionLabel(string option)
    {
        if (string.IsNullOrEmpty(option))
            return option;
        
        // Convert camelCase/PascalCase to Title Case with spaces: "darkHardcore" -> "Dark Hardcore", "Blacks" -> "Blacks"
        var formatted = System.Text.RegularExpressions.Regex.Replace(option, "([a-z])([A-Z])", "$1 $2");
        // Convert snake_case to spaces
        formatted = formatted.Replace("_", " ");
        // Capitalize first letter
        return char.ToUpperInvariant(formatted[0]) + formatted.Substring(1);
    }
}
