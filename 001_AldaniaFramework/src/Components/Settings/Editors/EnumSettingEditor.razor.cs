/*
 * Edits one enum property of a settings object through a dropdown whose options are the enum's
 * member names. The selection is carried as a string. The current value is turned into its name
 * for display, and a picked name is parsed back into the enum type before it is written with
 * reflection and announced through OnValueChanged. Option labels are the names reworded for
 * reading, while item values stay the raw names, so Enum.Parse always receives a name that came
 * from Enum.GetNames.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Infrastructure.Settings;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Aldania.Framework.Components.Settings.Editors
{
    public class EnumSettingEditor : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public SettingsBase Settings { get; set; } = null!;

        [Parameter]
        [EditorRequired]
        public PropertyInfo Property { get; set; } = null!;

        [Parameter]
        [EditorRequired]
        public SettingAttribute Attribute { get; set; } = null!;

        [Parameter]
        public EventCallback OnValueChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<string>>(0);
            builder.AddComponentParameter(1, "Value", GetEnumStringValue());
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, SetEnumValueAsync));
            builder.AddComponentParameter(3, "Variant", Variant.Outlined);
            builder.AddComponentParameter(4, "Margin", Margin.Dense);
            builder.AddComponentParameter(5, "Dense", true);
            builder.AddComponentParameter(6, "Class", "mf-setting-select");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(options =>
            {
                // Options come from the property's declared type, so Property has to be an enum
                // property, or Enum.GetNames throws.
                foreach (var enumName in Enum.GetNames(Property.PropertyType))
                {
                    options.OpenComponent<MudSelectItem<string>>(8);
                    options.AddComponentParameter(9, "Value", enumName);
                    options.AddComponentParameter(10, "ChildContent", (RenderFragment)(label => label.AddContent(11, FormatOptionLabel(enumName))));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private string GetEnumStringValue()
        {
            var value = Property.GetValue(Settings);
            // A null value becomes an empty string, which matches no option name.
            return value?.ToString() ?? "";
        }

        private async Task SetEnumValueAsync(string value)
        {
            Property.SetValue(Settings, Enum.Parse(Property.PropertyType, value));
            await OnValueChanged.InvokeAsync();
        }

        private static string FormatOptionLabel(string option)
        {
            // Guards the spaced[0] index below, which would throw on an empty string.
            if (string.IsNullOrEmpty(option))
            {
                return option;
            }
            
            // For example, "DarkMode_Auto" becomes "Dark Mode_Auto" after the regex and "Dark Mode
            // Auto" after the underscore step. "highContrast" ends as "High Contrast". A run of
            // capitals such as "HTTPServer" is left unsplit, because the regex only matches a
            // lowercase letter followed by an uppercase one.
            var spaced = System.Text.RegularExpressions.Regex.Replace(option, "([a-z])([A-Z])", "$1 $2");
            spaced = spaced.Replace("_", " ");
            return char.ToUpperInvariant(spaced[0]) + spaced.Substring(1);
        }
    }
}
