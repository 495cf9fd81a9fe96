/*
 * A test plugin. Its menu item publishes a Ping on the message bus, and PingCounter consumes it by
 * raising a static count that the menu label reads back.
 */
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Plugins;

namespace SamplePlugin;

public class Manifest : IPluginManifest
{
    public string Id => "sample-plugin";
    public string Name => "Sample Plugin";
    public Version Version => new(1, 0, 0);
    public string Developer => "Iris tests";
    public string Description => "Pings itself over the message bus.";
}

public record Ping;

/// <summary>Counts the pings the bus hands it.</summary>
public class PingCounter : IConsumer<Ping>
{
    /// <summary>
    /// Static, so every PingCounter instance adds to one shared count.
    /// </summary>
    public static int Received;

    public Task Consume(Ping message)
    {
        Received++;
        return Task.CompletedTask;
    }
}

public class SampleMenu : PluginMenu
{
    /// <summary>
    /// The label is rebuilt each time Items is read, so it shows the count at that moment.
    /// </summary>
    public override IEnumerable<PluginMenuItem> Items =>
    [
        new() { Text = $"Send ping (received: {PingCounter.Received})", OnClick = context => context.MessageBus.PublishAsync(new Ping()) }
    ];
}
