using Iris.Contracts.Brokers.Models;

namespace Iris.Components.Brokers;

/// <summary>A broker kind's connection form; Payload is the data it edits.</summary>
public interface IConnectionDataProvider
{
    string ProviderName { get; }
    ConnectionData Payload { get; }
}
