using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Infrastructure.MessageBus;

/// <summary>
/// Publishes messages to every consumer of their type: the ones registered in DI and the ones
/// subscribed at run time (components on screen).
/// </summary>
public interface IMessageBus
{
	void Subscribe<TMessage>( IConsumer<TMessage> consumer ) where TMessage : class;
	void Unsubscribe<TMessage>( IConsumer<TMessage> consumer ) where TMessage : class;
	Task PublishAsync<TMessage>( TMessage message ) where TMessage : class;
}

public interface IConsumer<in TMessage>
{
	Task Consume( TMessage message );
}

/// <summary>
/// Request/response handler; the bus scan registers each one in DI under this interface.
/// </summary>
public interface IQueryHandler<in TQuery, TResponse>
{
	Task<TResponse> Handle( TQuery query );
}

/// <summary>
/// Asked before each delivery; a consumer gets the message only if every filter lets it through.
/// </summary>
public interface IConsumerFilter
{
	bool ShouldInvoke<TMessage>( IConsumer<TMessage> consumer, TMessage message ) where TMessage : class;
}

/// <summary>
/// The wrapper the bus puts around a subscribed component, so filters can see the component.
/// </summary>
public interface IComponentConsumerAdapter
{
	ComponentBase Component { get; }
}
