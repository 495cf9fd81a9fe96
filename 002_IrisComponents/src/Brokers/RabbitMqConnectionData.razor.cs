/*
 * Supplies the name "rabbitmq" and returns the same ConnectionData object it received as its Data
 * parameter as its payload.
 */
using Iris.Contracts.Brokers.Models;

using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers;

public partial class RabbitMqConnectionData : IConnectionDataProvider
{
    [Parameter] public ConnectionData Data { get; set; }

    public string ProviderName => "rabbitmq";
    public ConnectionData Payload => Data;
}
