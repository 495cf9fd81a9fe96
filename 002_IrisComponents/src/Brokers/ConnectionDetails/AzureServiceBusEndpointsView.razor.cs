/*
 * Fetches every endpoint from the injected broker service each time parameters are set, keeps
 * those whose address matches the provider's address ignoring case, and sorts them by type into
 * queues, topics and subscriptions for display.
 */
using Iris.Contracts.Brokers;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers.ConnectionDetails;

/// <summary>
/// View for displaying Azure Service Bus endpoints information.
/// </summary>
public partial class AzureServiceBusEndpointsView : IConnectionEndpointsView
{
    /// <summary>
    /// Null until the first load finishes; the three lists below start empty, so a render before
    /// loading shows none.
    /// </summary>
    private IReadOnlyList<EndpointDetails>? _endpoints;
    private IReadOnlyList<EndpointDetails> _queues = [];
    private IReadOnlyList<EndpointDetails> _topics = [];
    private IReadOnlyList<EndpointDetails> _subscriptions = [];

    /// <summary>
    /// The broker provider.
    /// </summary>
    [Parameter]
    public required Provider Provider { get; set; }

    /// <summary>
    /// Loads endpoints on parameter set.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Each parameter change fetches the full endpoint set again and filters it locally.
        var endpoints = await BrokerService.GetEndpointsAsync();
        _endpoints = endpoints
            .Where(e => string.Equals(e.Address, Provider.Address, StringComparison.OrdinalIgnoreCase))
            .ToList();

        // Types match ignoring case; endpoints of any other type fall into none of the three
        // lists.
        _queues = _endpoints.Where(e => string.Equals(e.Type, "Queue", StringComparison.OrdinalIgnoreCase)).ToList();
        _topics = _endpoints.Where(e => string.Equals(e.Type, "Topic", StringComparison.OrdinalIgnoreCase)).ToList();
        _subscriptions = _endpoints.Where(e => string.Equals(e.Type, "Subscription", StringComparison.OrdinalIgnoreCase)).ToList();
    }

    /// <summary>
    /// Inject the broker service.
    /// </summary>
    [Inject]
    IBrokerService BrokerService { get; set; } = null!;
}
