// Stands in for the Iris server's state: the broker kinds it supports (with the topology that endpoint discovery
// finds for each, read from brokers.json), the connections that were added and their discovered endpoints.
// One instance per process, like the server; lock it while reading or changing its lists.
using System.Text.Json;
using Iris.Contracts.Brokers.Models;

namespace Iris.Stubs;

public class IrisServer
{
    public record BrokerKind(string Name, string? Product, string Icon, string Transport, string TransportDisplay,
        ReaderCapabilitiesDto Capabilities, List<EndpointDetails> Endpoints);

    public IReadOnlyList<BrokerKind> Kinds { get; } = JsonSerializer.Deserialize<List<BrokerKind>>(
        typeof(IrisServer).Assembly.GetManifestResourceStream("Iris.Stubs.brokers.json")!, JsonSerializerOptions.Web)!;

    public List<Provider> Connections { get; } = [];

    public List<EndpointDetails> Endpoints { get; } = [];
}
