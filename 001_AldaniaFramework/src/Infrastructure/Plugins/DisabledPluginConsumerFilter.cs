/*
 * Filters message-bus delivery: when the shared plugin state blocks the consumer's assembly, the
 * consumer is skipped; the filter itself only reads that state.
 */
using Aldania.Framework.Infrastructure.MessageBus;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// Skips delivering messages to consumers registered by disabled plugins.
/// </summary>
public class DisabledPluginConsumerFilter : IConsumerFilter
{
    private readonly PluginState _pluginState;

    public DisabledPluginConsumerFilter(PluginState pluginState)
    {
        _pluginState = pluginState;
    }

    public bool ShouldInvoke<TMessage>(IConsumer<TMessage> consumer, TMessage message) where TMessage : class
    {
        // An adapter wraps a component, so the wrapped component's assembly, not the adapter's,
        // decides whether delivery is blocked.
        var consumerType = consumer is IComponentConsumerAdapter adapter
            ? adapter.Component.GetType()
            : consumer.GetType();

        return !_pluginState.BlocksConsumersFrom(consumerType.Assembly);
    }
}
