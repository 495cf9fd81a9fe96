/*
 * Renders the body of a snackbar: the message split into one text line per newline, then a
 * countdown bar. The bar runs for the snackbar service's configured visible duration and takes its
 * color from the severity.
 */
using Iris.Components.Shared.Loaders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Shared.Snackbar;

public class IrisSnackbar : ComponentBase
{
    [Inject] protected MudBlazor.ISnackbar Snackbar { get; set; } = default!;
    [Parameter] public string Message { get; set; } = "";
    [Parameter] public Severity Severity { get; set; } = Severity.Info;    

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "flex-grow-1");
        builder.AddComponentParameter(2, "Spacing", 1);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            // Splits only on the platform's newline string, and an empty Message still yields one
            // empty text line.
            foreach (var line in Message.Split(Environment.NewLine, StringSplitOptions.None))
            {
                content.OpenComponent<MudText>(4);
                content.AddComponentParameter(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, line)));
                content.CloseComponent();
            }

            content.OpenComponent<MudSpacer>(7);
            content.CloseComponent();

            content.OpenComponent<ProgressCountdown>(8);
            // Read from the service configuration at render time, so the bar matches how long the
            // snackbar stays visible.
            content.AddComponentParameter(9, "Duration", Snackbar.Configuration.VisibleStateDuration);
            content.AddComponentParameter(10, "Color", GetColor(Severity));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Normal and any unlisted value map to Primary.
    /// </summary>
    private Color GetColor(Severity severity) =>
        severity switch
        {
            Severity.Normal => Color.Primary,
            Severity.Info => Color.Info,
            Severity.Success => Color.Success,
            Severity.Warning => Color.Warning,
            Severity.Error => Color.Error,
            _ => Color.Primary,
        };
}
