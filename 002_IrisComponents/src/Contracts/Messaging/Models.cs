namespace Iris.Contracts.Messaging.Models;

/// <summary>A message to send: Data is the body, MessageType the endpoint name at Address.</summary>
public class Message
{
    public string Address { get; set; } = "";
    public string MessageType { get; set; } = "";
    public string Data { get; set; } = "";
    public Dictionary<string, string> Headers { get; set; } = [];
    public Dictionary<string, string> Properties { get; set; } = [];
    public bool GenerateIrisHeaders { get; set; }
}

/// <summary>A message read (peeked or received) from an endpoint.</summary>
public class ReceivedMessageDto
{
    public string? MessageId { get; set; }
    public long? SizeInBytes { get; set; }
    public string Body { get; set; } = "";
    public IReadOnlyDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
}
