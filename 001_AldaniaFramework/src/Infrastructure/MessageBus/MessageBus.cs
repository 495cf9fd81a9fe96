/*
 * Delivers a message to every consumer of its type within the process. Consumers come from two
 * sources: those registered in DI, resolved on each publish, and instances added with Subscribe,
 * held in a locked list. Subscribed components are wrapped so that filters can recognise them.
 * Unsubscribe matches either the raw consumer or a wrapper whose Inner is that consumer.
 * PublishAsync awaits consumers one after another, DI ones first, skipping any that a registered
 * IConsumerFilter rejects.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework.Infrastructure.MessageBus;

/// <summary>
/// In-process bus. DI consumers are resolved from a fresh scope per message; subscribed consumers
/// are held until they unsubscribe. Components are wrapped in an adapter that filters can see.
/// </summary>
public class MessageBus : IMessageBus
{
	private readonly IServiceProvider _services;
	/// <summary>
	/// Holds consumers of mixed message types, so it is typed object and narrowed with OfType on
	/// publish.
	/// </summary>
	private readonly List<object> _subscribers = new();

	public MessageBus( IServiceProvider services ) => _services = services;

	public void Subscribe<TMessage>( IConsumer<TMessage> consumer ) where TMessage : class
	{
		lock ( _subscribers ) _subscribers.Add( consumer is ComponentBase component ? new ComponentConsumerAdapter<TMessage>( consumer, component ) : consumer );
	}

	public void Unsubscribe<TMessage>( IConsumer<TMessage> consumer ) where TMessage : class
	{
		lock ( _subscribers ) _subscribers.RemoveAll( s => s == consumer || s is ComponentConsumerAdapter<TMessage> a && a.Inner == consumer );
	}

	public async Task PublishAsync<TMessage>( TMessage message ) where TMessage : class
	{
		IConsumer<TMessage>[] subscribed;
		// Copied under the lock, so subscribing or unsubscribing during delivery does not alter
		// the loop.
		lock ( _subscribers ) subscribed = _subscribers.OfType<IConsumer<TMessage>>().ToArray();
		using var scope = _services.CreateScope();
		var filters = scope.ServiceProvider.GetServices<IConsumerFilter>().ToArray();
		foreach ( var consumer in scope.ServiceProvider.GetServices<IConsumer<TMessage>>().Concat( subscribed ) )
		{
			// Every filter must agree, and with no filters registered All is true, so every
			// consumer runs. An exception from one consumer ends delivery to the rest.
			if ( filters.All( f => f.ShouldInvoke( consumer, message ) ) ) await consumer.Consume( message );
		}
	}

	private sealed record ComponentConsumerAdapter<TMessage>( IConsumer<TMessage> Inner, ComponentBase Component ) : IConsumer<TMessage>, IComponentConsumerAdapter
	{
		public Task Consume( TMessage message ) => Inner.Consume( message );
	}
}
