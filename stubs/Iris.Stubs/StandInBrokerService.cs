// Stands in for the Iris server's broker API behind IBrokerService: it connects by recording the connection in
// IrisServer and "discovers" the endpoints that brokers.json lists for the broker kind, at the connection's address.
using Iris.Components.Brokers;
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Endpoints.DeleteConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;

namespace Iris.Stubs;

public class StandInBrokerService(IrisServer server) : IBrokerService
{
    private T Locked<T>(Func<T> read) { lock (server) return read(); }

    public Task<List<SupportedProvider>> GetSupportedProvidersAsync() =>
        Later(server.Kinds.Select(k => new SupportedProvider { Name = k.Name, Icon = k.Icon, Product = k.Product }).ToList());

    public Task<List<Provider>> GetProvidersAsync() => Later(Locked(() => server.Connections.ToList()));

    public Task<Provider?> GetConnectionByIdAsync(Guid id) => Later(Locked(() => server.Connections.FirstOrDefault(c => c.Id == id)));

    public Task<List<EndpointDetails>> GetEndpointsAsync() => Later(Locked(() => server.Endpoints.ToList()));

    public async Task RefreshDataAsync() => await Task.Yield();

    public Task<Result<CreateConnectionResponse>> CreateConnectionAsync(ConnectionData data)
    {
        var kind = server.Kinds.FirstOrDefault(k => k.Name == data.Provider);
        if (kind == null) return Fail<CreateConnectionResponse>($"Unsupported broker '{data.Provider}'.");
        var address = (kind.Name switch
        {
            "Amazon" => $"https://sqs.{data.Region}.amazonaws.com",
            "RabbitMQ" => data.Uri,
            _ => data.ConnectionString.Split(';').FirstOrDefault(p => p.StartsWith("Endpoint=", StringComparison.OrdinalIgnoreCase))?[9..] ?? data.ConnectionString
        })?.Trim();
        if (string.IsNullOrEmpty(address)) return Fail<CreateConnectionResponse>("Could not connect: no address given.");
        if (kind.Name == "Amazon" && (string.IsNullOrEmpty(data.Username) || string.IsNullOrEmpty(data.Password)))
            return Fail<CreateConnectionResponse>("Could not connect: the access key and the secret key are required.");
        var endpoints = kind.Endpoints.Select(e => new EndpointDetails { Address = address, Name = e.Name, Type = e.Type, Provider = kind.Name }).ToList();
        lock (server)
        {
            if (server.Connections.Any(c => string.Equals(c.Address, address, StringComparison.OrdinalIgnoreCase)))
                return Fail<CreateConnectionResponse>($"A connection to {address} exists already.");
            server.Connections.Add(new Provider { Id = Guid.NewGuid(), Address = address, Name = kind.Name, Endpoints = endpoints.Count, Transport = kind.Transport, TransportDisplay = kind.TransportDisplay });
            server.Endpoints.AddRange(endpoints);
        }
        return Later<Result<CreateConnectionResponse>>(new Success<CreateConnectionResponse>(new CreateConnectionResponse { Address = address, Endpoints = endpoints }, $"Connected to {address}"));
    }

    public Task<Result<DeleteConnectionResponse>> DeleteConnectionAsync(string address)
    {
        lock (server)
        {
            if (server.Connections.RemoveAll(c => string.Equals(c.Address, address, StringComparison.OrdinalIgnoreCase)) == 0)
                return Fail<DeleteConnectionResponse>($"No connection to {address}.");
            server.Endpoints.RemoveAll(e => string.Equals(e.Address, address, StringComparison.OrdinalIgnoreCase));
        }
        return Later<Result<DeleteConnectionResponse>>(new Success<DeleteConnectionResponse>(new DeleteConnectionResponse(), $"Deleted {address}"));
    }

    public Task<ReaderCapabilitiesDto?> GetReaderCapabilitiesAsync(string address) => Later(Locked(() =>
        server.Kinds.FirstOrDefault(k => k.Name == server.Connections.FirstOrDefault(c => string.Equals(c.Address, address, StringComparison.OrdinalIgnoreCase))?.Name)?.Capabilities));

    public Task<EndpointPropertiesDto?> GetEndpointPropertiesAsync(string address, string endpointName, string? type) => Later(Locked(() =>
        server.Endpoints.FirstOrDefault(e => string.Equals(e.Address, address, StringComparison.OrdinalIgnoreCase) && e.Name == endpointName && (type == null || e.Type == type)) is { } e
            ? new EndpointPropertiesDto { Properties = [new("Name", e.Name), new("Type", e.Type), new("Broker", e.Provider), new("Address", e.Address)] }
            : null));

    private static Task<Result<T>> Fail<T>(string message) => Later<Result<T>>(new Failure<T>(message));

    // The server answers over the network: no call completes before its caller has gone on.
    private static async Task<T> Later<T>(T value) { await Task.Yield(); return value; }
}
