// Stands in for the Iris server's state: the broker kinds it supports (with the topology that endpoint discovery
// finds for each, read from brokers.json), the connections that were added, their discovered endpoints and the
// messages sent to each endpoint (kept until received).
// It also keeps the history of what was sent (RecordSent), newest first.
// One instance per process, like the server; lock it while reading or changing its lists.
using System.Text.Json;
using Iris.Contracts.Audit.Models;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;

namespace Iris.Stubs;

public class IrisServer
{
    public record BrokerKind(string Name, string? Product, string Icon, string Transport, string TransportDisplay,
        ReaderCapabilitiesDto Capabilities, List<EndpointDetails> Endpoints);

    public IReadOnlyList<BrokerKind> Kinds { get; } = JsonSerializer.Deserialize<List<BrokerKind>>(
        typeof(IrisServer).Assembly.GetManifestResourceStream("Iris.Stubs.brokers.json")!, JsonSerializerOptions.Web)!;

    public List<Provider> Connections { get; } = [];

    public List<EndpointDetails> Endpoints { get; } = [];

    /// <summary>Messages waiting at an endpoint, oldest first; keyed by "address|endpoint" ("|$DeadLetterQueue" appended for its dead letters).</summary>
    public Dictionary<string, List<ReceivedMessageDto>> Messages { get; } = new(StringComparer.OrdinalIgnoreCase);

    public List<AuditRecord> History { get; } = [];

    /// <summary>Records a send as "Messaging.Sent"; Details hold the send's values as strings (headers and properties as JSON).</summary>
    public void RecordSent(string provider, string address, string endpoint, string message,
        Dictionary<string, string> headers, Dictionary<string, string> properties)
    {
        var details = JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["Provider"] = provider, ["Address"] = address, ["Endpoint"] = endpoint, ["Message"] = message,
            ["Headers"] = JsonSerializer.Serialize(headers), ["Properties"] = JsonSerializer.Serialize(properties)
        });
        lock (this) History.Insert(0, new AuditRecord { Action = Iris.Contracts.Audit.Actions.MessagingSent, Target = endpoint, Source = address, When = DateTimeOffset.Now, Details = details });
    }
}
