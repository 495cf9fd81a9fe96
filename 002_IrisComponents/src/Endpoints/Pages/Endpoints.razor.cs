/*
 * Lists broker endpoints in a grid and lets the user read from, send to or inspect each one. On
 * initialization it fetches the endpoints, then the reader capabilities for each distinct address,
 * and caches them. The cached capabilities decide whether reading is offered and are passed to the
 * reader dialog. Clicking a row opens a drawer, and sending navigates to the messaging page.
 */
using Iris.Components.Messaging;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Iris.Components;
using Iris.Contracts.Brokers.Models;
using MudBlazor.Extensions;

namespace Iris.Components.Endpoints.Pages;

[Route("/Endpoints")]
public partial class Endpoints : IrisPageBase
{
    private List<EndpointDetails> _endpoints = new();
    /// <summary>
    /// Reader capabilities keyed by endpoint address; a null value means the broker returned none
    /// for that address.
    /// </summary>
    private readonly Dictionary<string, ReaderCapabilitiesDto?> _caps = new();

    bool Loading = true;

    [Inject]
    public Brokers.IBrokerService Client { get; set; }
    
    [Inject]
    public IDialogService DialogService { get; set; }

    private MudDataGrid<EndpointDetails> _grid { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        // Loads only while the list is empty.
        if (_endpoints == null || _endpoints.Count == 0)
        {
            Loading = true;
            this.StateHasChanged();

            _endpoints = await Client.GetEndpointsAsync();
            // Distinct queries each address once even when several endpoints share it; the calls
            // run one after another.
            foreach (var addr in _endpoints.Select(e => e.Address).Distinct())
            {
                _caps[addr] = await Client.GetReaderCapabilitiesAsync(addr);
            }

            Loading = false;
        }
        
        this.StateHasChanged();
        
        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// True only for Queue-type endpoints (case-insensitive) whose address has a cached, non-null
    /// capability with CanReceive set; any other case gives false.
    /// </summary>
    private bool CanRead(EndpointDetails? e)
    {
        if (e is not null && 
            string.Equals(e.Type, "Queue", StringComparison.OrdinalIgnoreCase) &&
            _caps.TryGetValue(e.Address, out var cap))
        {
            return cap?.CanReceive ?? false;
        }
        return false;
    }

    /// <summary>
    /// Any Queue endpoint falls through to the capability message, whatever its cached capability
    /// says.
    /// </summary>
    private string GetReadDisabledReason(EndpointDetails? e)
    {
        if (e is null) return "Unknown endpoint";
        if (!string.Equals(e.Type, "Queue", StringComparison.OrdinalIgnoreCase))
            return "Reading is only supported for queue endpoints";
        // Capability false
        return "Broker does not support reading messages";
    }

    private async Task HandleReadClicked(EndpointDetails endpoint)
    {
        // Opens no dialog when the address has no cached capability or it is null.
        if (!_caps.TryGetValue(endpoint.Address, out var cap) || cap is null) return;

        var parameters = new DialogParameters
        {
            ["Endpoint"] = endpoint,
            ["Capabilities"] = cap
        };

        await DialogService.ShowAsync<MessageReaderDialog>(
            $"Read {endpoint.Name}",
            parameters,
            new DialogOptions
            {
                MaxWidth = MaxWidth.Medium,
                FullWidth = true
            });
    }

    protected void EndpointRowClicked(DataGridRowClickEventArgs<EndpointDetails> args)
    {
        ShowEndpointOffcanvas(args.Item);
    }

    private EndpointDetails? _selectedEndpoint;
    private bool _isOpen = false;
    
    private void ShowEndpointOffcanvas(EndpointDetails endpoint)
    {
        _selectedEndpoint = endpoint;
        _isOpen           = true; // drives the MudDrawer
        StateHasChanged();
    }

    private void HandleSendClicked(EndpointDetails endpoint)
    {
        // Escaping keeps reserved characters in the query; for example, "a b" becomes "a%20b".
        NavigationManager.NavigateTo($"/Messaging?Provider={Uri.EscapeDataString(endpoint.Address)}&Endpoint={Uri.EscapeDataString(endpoint.Name)}", false, false);
    }

    /// <summary>
    /// Shows every row for an empty or whitespace search; otherwise matches a case-insensitive
    /// substring of name, address, provider or a possibly null type.
    /// </summary>
    private Func<EndpointDetails, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if (x.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;

        if (x.Address.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;
        
        if (x.Provider.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;
        
        if (x?.Type?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true)
            return true;

        return false;
    };

    private string _searchString;
}
