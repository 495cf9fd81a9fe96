namespace Iris.Contracts.Audit;

/// <summary>The history action keys and their display names.</summary>
public static class Actions
{
    public const string MessagingSent = "Messaging.Sent";

    public static readonly Dictionary<string, string> DisplayLookup = new() { [MessagingSent] = "Message Sent" };
}
