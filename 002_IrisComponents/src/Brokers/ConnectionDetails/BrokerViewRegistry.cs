/*
 * Three separate dictionaries map provider names to view component types, each matching keys
 * case-insensitively, so "RabbitMQ" and "rabbitmq" find the same entry.
 */
namespace Iris.Components.Brokers.ConnectionDetails;

public sealed class EndpointsViewRegistry : Dictionary<string, Type>
{
    public EndpointsViewRegistry() : base(StringComparer.OrdinalIgnoreCase)
    {
    }
}

public sealed class ReadViewRegistry : Dictionary<string, Type>
{
    public ReadViewRegistry() : base(StringComparer.OrdinalIgnoreCase)
    {
    }
}

public sealed class SendViewRegistry : Dictionary<string, Type>
{
    public SendViewRegistry() : base(StringComparer.OrdinalIgnoreCase)
    {
    }
}
