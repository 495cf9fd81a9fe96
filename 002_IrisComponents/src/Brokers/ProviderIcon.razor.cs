/*
 * Builds a provider's CSS icon class by prefixing its lowercased name with "icon-": "RabbitMQ"
 * gives "icon-rabbitmq".
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Brokers;

public partial class ProviderIcon
{
    [Parameter] public string Provider { get; set; } = "";
    [Parameter] public Size Size { get; set; }

    private string GetIconClass()
    {
        return "icon-" + Provider?.ToLower();
    }
}
