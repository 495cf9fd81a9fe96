/*
 * Shows a snackbar message as one coloured text line per line of Message, stacked with a spacer
 * and a Countdown component after them. GetColor maps the Severity to a theme colour that is
 * shared by the text and the Countdown. GetDuration passes the Countdown a fixed longer time for
 * errors, and for other severities the duration configured on the injected snackbar service.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Aldania.Framework.Components.Progress;
using MudBlazor;

namespace Aldania.Framework.Components.Snackbar
{
    public class AldaniaNotificationBar : ComponentBase
    {
        [Parameter] 
        public string Message { get; set; } = "";
        [Parameter] 
        public Severity Severity { get; set; } = Severity.Info;
        [Inject] protected ISnackbar Snackbar { get; set; } = null!;

        /// <summary>
        /// Any severity not listed, such as Normal, falls back to the primary colour.
        /// </summary>
        private static Color GetColor(Severity severity)
        {
            return severity switch
            {
                Severity.Error => Color.Error,
                Severity.Success => Color.Success,
                Severity.Warning => Color.Warning,
                Severity.Info => Color.Info,
                _ => Color.Primary,
            };
        }
        
        /// <summary>
        /// Errors get 5500 in the same units as the snackbar's configured visible-state duration;
        /// other severities use that configured value unchanged.
        /// </summary>
        private int GetDuration(Severity severity) => severity == Severity.Error ? 5500 : Snackbar.Configuration.VisibleStateDuration;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudStack>(0);
            __builder.AddComponentParameter(1, "Class", "aldania-notification-bar");
            __builder.AddComponentParameter(2, "Spacing", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(1));
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((RenderTreeBuilder __builder3) => 
            {
                // Splits on Environment.NewLine, so on Windows a lone "\n" does not start a new
                // line; an empty Message still yields one empty text element.
                foreach (var message in Message.Split(Environment.NewLine))
                {
                    __builder3.OpenComponent<global::MudBlazor.MudText>(4);
                    __builder3.AddComponentParameter(5, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetColor(Severity)));
                    __builder3.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((RenderTreeBuilder __builder4) => 
                    {
                        __builder4.AddContent(7, message);
                    }
                    ));
                    __builder3.CloseComponent();
                }
                __builder3.OpenComponent<global::MudBlazor.MudSpacer>(8);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(9, "\n    ");
                // The Countdown receives the same duration and colour as the message.
                __builder3.OpenComponent<Countdown>(10);
                __builder3.AddComponentParameter(11, "Duration", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetDuration(Severity)));
                __builder3.AddComponentParameter(12, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetColor(Severity)));
                __builder3.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }
}
