/*
 * Loads the broker providers once during initialization and offers navigation to the connections
 * list or to a single provider's details page. Adding a connection fetches the supported
 * providers, passes them into a dialog, and reloads the provider list only when that dialog closes
 * without being canceled.
 */
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;

using Microsoft.AspNetCore.Components;

using MudBlazor;

namespace Iris.Components.Brokers;

public partial class ConnectionsPanel : IDisposable
{
    private List<Provider> _providers;
    /// <summary>
    /// Starts true so the first render, which happens before the provider list has arrived, shows
    /// the loading state.
    /// </summary>
    private bool _loading = true;

    [Inject]
    private IBrokerService BrokerClient { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        _providers = await BrokerClient.GetProvidersAsync();
        _loading = false;
    }

    private void OpenConnectionsPage()
    {
        NavigationManager.NavigateTo("/Connections");
    }

    private void OpenConnectionDetails(Provider provider)
    {
        NavigationManager.NavigateTo($"/connections/{provider.Id}");
    }

    private async Task AddConnectionAsync()
    {
        var supportedProviders = await BrokerClient.GetSupportedProvidersAsync();
        var dialogParameters = new DialogParameters
        {
            { nameof(AddConnectionDialog.SupportedProviders), supportedProviders }
        };
        var dialogOptions = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraLarge
        };
        var dialog = await DialogService.ShowAsync<AddConnectionDialog>("Add New Connection", dialogParameters, dialogOptions);
        var result = await dialog.Result;

        // A null or canceled result leaves the list as it was; otherwise the list is fetched again
        // and StateHasChanged re-renders the panel with it.
        if (result != null && !result.Canceled)
        {
            _providers = await BrokerClient.GetProvidersAsync();
            StateHasChanged();
        }
    }

    public void Dispose()
    {
    }
}
