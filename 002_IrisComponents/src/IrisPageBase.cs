using Iris.Components.Shared.Snackbar;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components;

/// <summary>Base of the routed pages: navigation, the snackbar and the page's Identifier.</summary>
public abstract class IrisPageBase : IrisBaseComponent
{
    [Inject] protected NavigationManager NavigationManager { get; set; } = default!;
    [Inject] protected ISnackbar Snackbar { get; set; } = default!;

    public virtual string Identifier { get; set; } = "";

    /// <summary>Shows a success or error notification for a server result.</summary>
    protected void HandleResult<T>(Result<T> result, Func<T?, string> message, Func<T?, string>? errorMessage = null)
    {
        if (result.Error)
            Snackbar.AddIrisNotification(errorMessage?.Invoke(result.Value) ?? result.Message ?? "Error", Severity.Error);
        else
            Snackbar.AddIrisNotification(message(result.Value), Severity.Success);
    }

    protected void HandleResult<T>(Result<T> result, string message, string errorMessage) =>
        HandleResult(result, _ => message, _ => string.IsNullOrWhiteSpace(result.Message) ? errorMessage : result.Message);
}
