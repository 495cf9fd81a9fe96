/*
 * Code-behind for a Blazor card that shows one Provider and passes that same Provider to the
 * parent's delete handler when deletion is requested.
 */
using Iris.Components.Shared;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Brokers;

public partial class ConnectionCard : ComponentBase {
    [Parameter]
    public required Provider Provider { get; set; }

    [Parameter]
    public EventCallback<Provider> OnDelete { get; set; }

    private async Task RaiseOnDelete() {
        // If the parent bound no handler, the delete request is ignored.
        if (OnDelete.HasDelegate) {
            await OnDelete.InvokeAsync(Provider);
        }
    }
}
