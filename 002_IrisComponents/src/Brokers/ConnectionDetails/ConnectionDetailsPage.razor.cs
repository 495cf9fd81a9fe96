/*
 * Loads one broker connection by the route's id, asks the broker service for its reader
 * capabilities, and picks the component types that render its endpoints, read and send views. Each
 * view type comes from its own registry, looked up by the provider's normalized transport, then
 * its name, else a default view. The chosen views get the provider, and the read view also the
 * capabilities, through parameter dictionaries rebuilt on each parameter set.
 */
#pragma warning disable BL0005
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers.ConnectionDetails;

[Route("/connections/{Id:guid}")]
public partial class ConnectionDetailsPage : IrisPageBase
{
    public override string Identifier { get; set; } = "ConnectionDetails"; 

    [Parameter]
    public Guid Id { get; set; }

    [Inject] private IBrokerService BrokerService { get; set; } = default!;
    [Inject] private EndpointsViewRegistry EndpointsRegistry { get; set; } = default!;
    [Inject] private ReadViewRegistry ReadRegistry { get; set; } = default!;
    [Inject] private SendViewRegistry SendRegistry { get; set; } = default!;

    private Provider? _provider;
    private ReaderCapabilitiesDto? _capabilities;
    private bool _showReadTab;
    /// <summary>
    /// Starts true so the page counts as loading before the first fetch finishes.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// These defaults stay in effect when no provider is found for the id.
    /// </summary>
    private Type _endpointsViewType = typeof(DefaultEndpointsView);
    private Type _readViewType = typeof(DefaultReadView);
    private Type _sendViewType = typeof(DefaultSendView);
    private IDictionary<string, object> _endpointsParameters = new Dictionary<string, object>();
    private IDictionary<string, object> _sendParameters = new Dictionary<string, object>();
    private IDictionary<string, object> _readParameters = new Dictionary<string, object>();

    protected override async Task OnParametersSetAsync()
    {
        _loading = true;

        _provider = await BrokerService.GetConnectionByIdAsync(Id);
        if (_provider == null)
        {
            _loading = false;
            return;
        }

        // A null result becomes an all-false, zero record, so the read tab check and read
        // parameters never see null.
        _capabilities = await BrokerService.GetReaderCapabilitiesAsync(_provider.Address) ?? new ReaderCapabilitiesDto(false, false, false, false, 0, 0);
        // The read tab shows only if the reader can peek or receive.
        _showReadTab = _capabilities.CanPeek || _capabilities.CanReceive;

        _endpointsViewType = ResolveView(EndpointsRegistry, _provider, typeof(DefaultEndpointsView));
        _readViewType = ResolveView(ReadRegistry, _provider, typeof(DefaultReadView));
        _sendViewType = ResolveView(SendRegistry, _provider, typeof(DefaultSendView));

        _endpointsParameters = new Dictionary<string, object> { ["Provider"] = _provider };
        _sendParameters = new Dictionary<string, object> { ["Provider"] = _provider };
        _readParameters = new Dictionary<string, object> { ["Provider"] = _provider, ["Capabilities"] = _capabilities };

        _loading = false;
    }

    /// <summary>
    /// Transport wins over name: a transport of "Service-Bus" becomes the key "servicebus". Empty
    /// keys are skipped, so a null or blank value never matches a registry entry.
    /// </summary>
    private static Type ResolveView(IDictionary<string, Type> registry, Provider provider, Type fallback)
    {
        var transportKey = Normalize(provider.Transport);
        if (transportKey.Length > 0 && registry.TryGetValue(transportKey, out var byTransport))
            return byTransport;

        var nameKey = Normalize(provider.Name);
        if (nameKey.Length > 0 && registry.TryGetValue(nameKey, out var byName))
            return byName;

        return fallback;
    }

    private static string Normalize(string? s)
        => new string((s ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
}
