/*
 * Confirms the deletion of a connection inside a dialog. Cancel dismisses the dialog, while delete
 * sends the provider's address to the broker service and closes the dialog with the service result
 * wrapped as an OK value.
 */
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Endpoints.DeleteConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;

using Microsoft.AspNetCore.Components;

using MudBlazor;

namespace Iris.Components.Brokers;

public partial class DeleteConnectionModal : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }
    [Inject] public IBrokerService BrokerService { get; set; }

    [Parameter] public Provider Provider { get; set; }

    private bool _deleting;

    private void CloseClicked() => MudDialog.Cancel();

    protected async Task DeleteAsync()
    {
        // Set only while the service call is awaited, so the component can show that the deletion
        // is in progress.
        _deleting = true;
        var result = await BrokerService.DeleteConnectionAsync(Provider.Address);
        _deleting = false;
        StateHasChanged();
        
        // The dialog closes as OK whatever the deletion reported, so the caller has to inspect the
        // wrapped result.
        MudDialog.Close(DialogResult.Ok(result));
    }
}
