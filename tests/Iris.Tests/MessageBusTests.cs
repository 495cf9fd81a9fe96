/*
 * Checks that a published message reaches both consumers found by scanning the assembly and
 * consumers that are rendered components, subject to the registered filters. A disposed component
 * must stop receiving messages.
 */
using Aldania.Framework.Infrastructure.MessageBus;
using Bunit;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

public record Ping(string Text);

/// <summary>
/// Takes the shared list from the container, so the test can read every text this scanned consumer
/// received.
/// </summary>
public class PingConsumer(List<string> received) : IConsumer<Ping>
{
    public Task Consume(Ping message) { received.Add(message.Text); return Task.CompletedTask; }
}

public class PingView : ComponentConsumer<Ping>
{
    public string Last = "";
    protected override Task Consume(Ping message, CancellationToken cancellationToken) { Last = message.Text; return Task.CompletedTask; }
}

public class NoSecretsForComponents : IConsumerFilter
{
    public bool ShouldInvoke<TMessage>(IConsumer<TMessage> consumer, TMessage message) where TMessage : class
        => !(consumer is IComponentConsumerAdapter { Component: PingView } && message is Ping { Text: "secret" });
}

public class MessageBusTests : AppTestContext
{
    [Fact]
    public async Task Published_message_reaches_scanned_and_on_screen_consumers_that_the_filters_let_through()
    {
        var received = new List<string>();
        Services.AddSingleton(received);
        // The scan covers this test assembly, where PingConsumer is defined.
        Services.AddMessageBus(typeof(MessageBusTests).Assembly);
        Services.AddSingleton<IConsumerFilter, NoSecretsForComponents>();
        var view = Render<PingView>().Instance;
        var bus = Services.GetRequiredService<IMessageBus>();

        await bus.PublishAsync(new Ping("hello"));
        await bus.PublishAsync(new Ping("secret"));
        // "secret" was filtered out for the view, so its last text is still "hello".
        Assert.Equal("hello", view.Last);

        await DisposeComponentsAsync();
        await bus.PublishAsync(new Ping("bye"));
        Assert.Equal("hello", view.Last);
        // The list consumer received every message, including the filtered one and the one sent
        // after disposal.
        Assert.Equal(["hello", "secret", "bye"], received);
    }
}
