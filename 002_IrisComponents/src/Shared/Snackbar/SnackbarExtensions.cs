/*
 * Shows an IrisSnackbar through the snackbar service, passing message and severity as parameters
 * keyed by the component's property names. The same severity is applied to the snackbar itself.
 */
using MudBlazor;

namespace Iris.Components.Shared.Snackbar;

public static class SnackbarExtensions
{
    public static void AddIrisNotification(this ISnackbar snackbar, string message, Severity severity = Severity.Info)
    {
        var parameters = new Dictionary<string, object>
        {
            { nameof(IrisSnackbar.Message), message },
            { nameof(IrisSnackbar.Severity), severity }
        };
        snackbar.Add<IrisSnackbar>(parameters, severity);
    }
}
