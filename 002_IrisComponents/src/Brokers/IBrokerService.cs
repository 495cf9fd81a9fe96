/*
 * Broker operations the components call: listing the supported provider kinds, the configured
 * connections and their endpoints, creating a connection from its data, deleting one by address,
 * and reading reader capabilities or endpoint properties.
 */
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Endpoints.DeleteConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;

namespace Iris.Components.Brokers;

/// <summary>The Iris server's broker side: supported kinds, connections and their discovered endpoints.</summary>
public interface IBrokerService
{
    Task<List<SupportedProvider>> GetSupportedProvidersAsync();
    Task<List<Provider>> GetProvidersAsync();
    Task<Provider?> GetConnectionByIdAsync(Guid id);
    Task<List<EndpointDetails>> GetEndpointsAsync();
    Task RefreshDataAsync();
    Task<Result<CreateConnectionResponse>> CreateConnectionAsync(ConnectionData data);
    Task<Result<DeleteConnectionResponse>> DeleteConnectionAsync(string address);
    Task<ReaderCapabilitiesDto?> GetReaderCapabilitiesAsync(string address);
    Task<EndpointPropertiesDto?> GetEndpointPropertiesAsync(string address, string endpointName, string? type);
}
