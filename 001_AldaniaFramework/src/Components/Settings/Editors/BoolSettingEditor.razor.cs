/*
 * Renders a switch that edits one bool property of a settings object through reflection. The
 * switch reads the property on every render, writes a change back into it, and only then raises
 * OnValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Components.Switch;
using Aldania.Framework.Infrastructure.Settings;
using System.Reflection;
using System.Threading.Tasks;

namespace Aldania.Framework.Components.Settings.Editors
{
    public class BoolSettingEditor : ComponentBase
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
            builder.OpenComponent<MtSwitch<bool>>(0);
            builder.AddComponentParameter(1, "Value", GetValue());
            // The callback is created with this component as receiver, so Blazor re-renders it
            // after the handler finishes, and GetValue then reads the value just stored.
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => OnValueChangedAsync(v)));
            builder.AddComponentParameter(3, "Color", Color.Primary);
            builder.CloseComponent();
        }

        private bool GetValue()
        {
            // A null from the getter shows the switch as off.
            return (bool)(Property.GetValue(Settings) ?? false);
        }

        private async Task OnValueChangedAsync(bool value)
        {
            Property.SetValue(Settings, value);
            await OnValueChanged.InvokeAsync();
        }
    }
}
