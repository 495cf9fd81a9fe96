/*
 * Edits one int property of a settings object through reflection, and the setting's attribute
 * picks the control. When Attribute.HasRange is true, the editor shows a slider bounded by the
 * attribute's Min, Max and Step, with the current number shown next to it. Otherwise it shows a
 * plain numeric field. Each render reads the property fresh. OnValueChangedAsync writes a changed
 * value back and then raises OnValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Infrastructure.Settings;
using System.Reflection;
using System.Threading.Tasks;

namespace Aldania.Framework.Components.Settings.Editors
{
    public class IntSettingEditor : ComponentBase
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
            // The slider branch uses sequence numbers 0 to 15 and the field branch uses 16 to 21,
            // so Blazor's diff treats a layout switch as new content.
            if (Attribute.HasRange)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mf-setting-slider-container");
                builder.OpenComponent<MudSlider<int>>(2);
                builder.AddComponentParameter(3, "Value", GetValue());
                builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int>(this, OnValueChangedAsync));
                // Min, Max and Step are cast so that MudSlider<int> receives int values for its
                // bounds and step.
                builder.AddComponentParameter(5, "Min", (int)Attribute.Min);
                builder.AddComponentParameter(6, "Max", (int)Attribute.Max);
                builder.AddComponentParameter(7, "Step", (int)Attribute.Step);
                builder.AddComponentParameter(8, "Color", Color.Primary);
                builder.AddComponentParameter(9, "Class", "mf-setting-slider");
                builder.CloseComponent();
                builder.AddMarkupContent(10, "\n        ");
                builder.OpenComponent<MudText>(11);
                builder.AddComponentParameter(12, "Typo", Typo.body2);
                builder.AddComponentParameter(13, "Class", "mf-setting-slider-value");
                // Shows the raw int with no formatting, unlike the double editor's one-decimal
                // text.
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, GetValue())));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<MudNumericField<int>>(16);
            builder.AddComponentParameter(17, "Value", GetValue());
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<int>(this, OnValueChangedAsync));
            builder.AddComponentParameter(19, "Variant", Variant.Outlined);
            builder.AddComponentParameter(20, "Margin", Margin.Dense);
            builder.AddComponentParameter(21, "Class", "mf-setting-numeric");
            builder.CloseComponent();
        }

        private int GetValue()
        {
            // A null from the getter shows as 0.
            return (int)(Property.GetValue(Settings) ?? 0);
        }

        private async Task OnValueChangedAsync(int value)
        {
            // The int is boxed and stored as it is, so the property has to be an int property for
            // SetValue to accept it.
            Property.SetValue(Settings, value);
            await OnValueChanged.InvokeAsync();
        }
    }
}
