/*
 * Renders a password input whose masking is toggled by clicking its trailing icon. Dense picks the
 * framework's MtTextField over a filled MudBlazor MudTextField. Both get the same value binding,
 * label, input type, icon and click handler. ToggleMask changes the visibility flag, the input
 * type and the icon together. OnInitialized seeds the icon from VisibilityOffIcon, so the field
 * starts masked with the matching icon.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Aldania.Framework.Components.Input
{
    public class ProtectedTextField : ComponentBase
    {
        /// <summary>
        /// True while the text is shown in clear; false pairs with the Password input type below.
        /// </summary>
        private bool _showing = false;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The two branches use separate sequence numbers (0–9 and 10–21), so the diff never
            // confuses their frames.
            if (Dense)
            {
                __builder.OpenComponent<MtTextField<string>>(0);
                __builder.AddComponentParameter(1, "Value", Value);
                // The text is not stored here; edits go straight to the parent through
                // ValueChanged, and the parent supplies Value again.
                __builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                __builder.AddComponentParameter(3, "Label", Label);
                __builder.AddComponentParameter(4, "InputType", _passwordInput);
                __builder.AddComponentParameter(5, "Adornment", Adornment.End);
                __builder.AddComponentParameter(6, "AdornmentIcon", _passwordInputIcon);
                __builder.AddComponentParameter(7, "AdornmentColor", Color.Default);
                // The callback is bound to this component, so after ToggleMask runs, Blazor
                // re-renders it with the new input type and icon.
                __builder.AddComponentParameter(8, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMask));
                __builder.AddComponentParameter(9, "Class", "mud-width-full");
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<MudTextField<string>>(10);
                __builder.AddComponentParameter(11, "Class", "mud-width-full");
                __builder.AddComponentParameter(12, "Value", Value);
                __builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
                __builder.AddComponentParameter(14, "Label", Label);
                __builder.AddComponentParameter(15, "Variant", Variant.Filled);
                __builder.AddComponentParameter(16, "InputType", _passwordInput);
                __builder.AddComponentParameter(17, "Adornment", Adornment.End);
                __builder.AddComponentParameter(18, "AdornmentIcon", _passwordInputIcon);
                __builder.AddComponentParameter(19, "IconSize", Size.Small);
                __builder.AddComponentParameter(20, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMask));
                __builder.AddComponentParameter(21, "AdornmentAriaLabel", "Show Password");
                __builder.CloseComponent();
            }
            
        }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public string Value { get; set; } = "";

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public string VisibilityOnIcon { get; set; } = AldaniaFrameworkIcons.Visibility;

        [Parameter]
        public string VisibilityOffIcon { get; set; } = AldaniaFrameworkIcons.VisibilityOff;

        [Parameter]
        public bool Dense { get; set; } = false;

        /// <summary>
        /// These two fields are read on every render and are changed only by OnInitialized and
        /// ToggleMask.
        /// </summary>
        InputType _passwordInput = InputType.Password;
        string _passwordInputIcon = AldaniaFrameworkIcons.VisibilityOff;

        protected override void OnInitialized()
        {
            // Parameters are set before this runs, so a caller's custom VisibilityOffIcon replaces
            // the default while the input stays masked.
            _passwordInputIcon = VisibilityOffIcon;
        }

        void ToggleMask()
        {
            // Example: the first click moves _showing from false to true, switching to Text with
            // VisibilityOnIcon. A second click restores Password with VisibilityOffIcon.
            if (_showing)
            {
                _showing = false;
                _passwordInputIcon = VisibilityOffIcon;
                _passwordInput = InputType.Password;
            }
            else
            {
                _showing = true;
                _passwordInputIcon = VisibilityOnIcon;
                _passwordInput = InputType.Text;
            }
        }
    }
}
