namespace Iris.Contracts.Brokers.Models;

/// <summary>A connection to a broker; Name is the broker kind.</summary>
public class Provider
{
    public Guid Id { get; set; }
    public string Address { get; set; } = "";
    public string Name { get; set; } = "";
    public int Endpoints { get; set; }
    public string? Transport { get; set; }
    public string? TransportDisplay { get; set; }
}

/// <summary>A broker kind that connections can be made to.</summary>
public class SupportedProvider
{
    public string Name { get; set; } = "";
    public string Icon { get; set; } = "";
    public string? Product { get; set; }
}

/// <summary>What the user entered to connect; for Amazon, Username is the access key and Password the secret key.</summary>
public class ConnectionData
{
    public string ConnectionString { get; set; } = "";
    public string Provider { get; set; } = "";
    public string Uri { get; set; } = "";
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string Region { get; set; } = "";
}

public class EndpointDetails
{
    public string Address { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Type { get; set; }
    public string Provider { get; set; } = "";
}

public class EndpointPropertiesDto
{
    public IReadOnlyList<KeyValuePair<string, string?>> Properties { get; set; } = [];
}

public record ReaderCapabilitiesDto(bool CanPeek, bool CanReceive, bool CanPeekDeadLetter, bool CanReceiveDeadLetter, int MaxPeekBatchSize, int MaxReceiveBatchSize);
