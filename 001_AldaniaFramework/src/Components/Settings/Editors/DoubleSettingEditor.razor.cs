/*
 * Edits one double property of a settings object through reflection, and the setting's attribute
 * picks the control. When Attribute.HasRange is true, the editor shows a slider bounded by Min,
 * Max and Step, with a text showing the current value beside it. Otherwise it shows a plain
 * numeric field. Both controls read the property at render time. Both send changes through
 * OnValueChangedAsync, which writes the property and then raises OnValueChanged, so the owner sees
 * the updated object.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Infrastructure.Settings;
using System.Reflection;
using System.Threading.Tasks;

namespace Aldania.Framework.Components.Settings.Editors
{
    public class DoubleSettingEditor : ComponentBase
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
            // The slider branch uses sequence numbers 0 to 15 and the field branch uses 16 to 21.
            // Because of this, Blazor's diff treats a switch between the two layouts as different
            // content and does not patch one into the other.
            if (Attribute.HasRange)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "mf-setting-slider-container");
                builder.OpenComponent<MudSlider<double>>(2);
                builder.AddComponentParameter(3, "Value", GetValue());
                builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<double>(this, OnValueChangedAsync));
                builder.AddComponentParameter(5, "Min", Attribute.Min);
                builder.AddComponentParameter(6, "Max", Attribute.Max);
                builder.AddComponentParameter(7, "Step", Attribute.Step);
                builder.AddComponentParameter(8, "Color", Color.Primary);
                builder.AddComponentParameter(9, "Class", "mf-setting-slider");
                builder.CloseComponent();
                builder.AddMarkupContent(10, "\n        ");
                builder.OpenComponent<MudText>(11);
                builder.AddComponentParameter(12, "Typo", Typo.body2);
                builder.AddComponentParameter(13, "Class", "mf-setting-slider-value");
                // The label reads the property again on each render and formats it to one decimal
                // place in the current culture, so 3.14159 shows as 3.1.
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, GetValue().ToString("F1"))));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<MudNumericField<double>>(16);
            builder.AddComponentParameter(17, "Value", GetValue());
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<double>(this, OnValueChangedAsync));
            builder.AddComponentParameter(19, "Variant", Variant.Outlined);
            builder.AddComponentParameter(20, "Margin", Margin.Dense);
            builder.AddComponentParameter(21, "Class", "mf-setting-numeric");
            builder.CloseComponent();
        }

        private double GetValue()
        {
            // A null from the getter shows as 0.0.
            return (double)(Property.GetValue(Settings) ?? 0.0);
        }

        private async Task OnValueChangedAsync(double value)
        {
            // The value is written before the owner is notified, so any handler on OnValueChanged
            // already sees the new value.
            Property.SetValue(Settings, value);
            await OnValueChanged.InvokeAsync();
        }
    }
}
