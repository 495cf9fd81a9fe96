/*
 * Shows the endpoints of one provider by fetching every endpoint from the broker service and
 * keeping those whose address matches the provider's.
 */
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers.ConnectionDetails;

public partial class DefaultEndpointsView : ComponentBase, IConnectionEndpointsView
{
    [Parameter]
    public required Provider Provider { get; set; }

    [Inject] private IBrokerService BrokerService { get; set; } = default!;

    private IReadOnlyList<EndpointDetails>? _endpoints;

    protected override async Task OnParametersSetAsync()
    {
        var all = await BrokerService.GetEndpointsAsync();
        // Runs again on every parameter set; addresses "Queue1" and "queue1" match.
        _endpoints = [.. all.Where(e => string.Equals(e.Address, Provider.Address, StringComparison.OrdinalIgnoreCase))];
    }
}
