/*
 * Response bodies for creating a broker connection, which returns its address and endpoints, and
 * for deleting one, which returns an empty body.
 */
using Iris.Contracts.Brokers.Models;

namespace Iris.Contracts.Brokers.Endpoints.CreateConnection
{
    public class CreateConnectionResponse
    {
        public string Address { get; set; } = "";
        public List<EndpointDetails>? Endpoints { get; set; }
    }
}

namespace Iris.Contracts.Brokers.Endpoints.DeleteConnection
{
    public class DeleteConnectionResponse
    {
    }
}
