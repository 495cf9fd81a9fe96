using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Aldania.Framework.Infrastructure.MessageBus;

public static class MessageBusRegistrationExtensions
{
	/// <summary>
	/// Registers the bus once, and the consumers and query handlers that BusAssemblyScan finds in
	/// the given assemblies.
	/// </summary>
	public static IServiceCollection AddMessageBus( this IServiceCollection services, params Assembly[] assemblies )
	{
		services.TryAddSingleton<IMessageBus, MessageBus>();
		foreach ( var scan in assemblies.Select( BusAssemblyScan.Get ) )
		{
			foreach ( var c in scan.Consumers )
				services.TryAddEnumerable( ServiceDescriptor.Transient( typeof( IConsumer<> ).MakeGenericType( c.MessageType ), c.ConsumerType ) );
			foreach ( var q in scan.QueryHandlers )
				services.TryAddTransient( typeof( IQueryHandler<,> ).MakeGenericType( q.MessageType, q.ResponseType ), q.HandlerType );
		}
		return services;
	}
}
