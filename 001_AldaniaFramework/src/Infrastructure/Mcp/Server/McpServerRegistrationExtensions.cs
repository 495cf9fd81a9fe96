using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Aldania.Framework.Infrastructure.Mcp.Consumers;
using Aldania.Framework.Infrastructure.Mcp.Messages;
using Aldania.Framework.Infrastructure.MessageBus;

namespace Aldania.Framework.Infrastructure.Mcp.Server;

/// <summary>
/// Service registration helpers for the framework's MCP server and its tools.
/// </summary>
public static class McpServerRegistrationExtensions
{
	/// <summary>
	/// Registers the server state, its options and the consumers that start and stop it on
	/// EnableMcpServerMessage / DisableMcpServerMessage (the bus scan skips the .Mcp namespaces).
	/// </summary>
	public static IServiceCollection AddMcpServerFramework( this IServiceCollection services )
	{
		services.AddOptions<McpServerOptions>();
		services.TryAddSingleton<McpServerState>();
		services.TryAddSingleton<McpServerConsumer>();
		services.TryAddEnumerable( ServiceDescriptor.Singleton<IConsumer<EnableMcpServerMessage>, McpServerConsumer>( sp => sp.GetRequiredService<McpServerConsumer>() ) );
		services.TryAddEnumerable( ServiceDescriptor.Singleton<IConsumer<DisableMcpServerMessage>, McpServerConsumer>( sp => sp.GetRequiredService<McpServerConsumer>() ) );
		return services;
	}

	/// <summary>
	/// Registers as tools the query handlers in the .Mcp namespaces of the given (or the calling) assembly.
	/// </summary>
	[MethodImpl( MethodImplOptions.NoInlining )]
	public static IServiceCollection AddMcpTools( this IServiceCollection services, Assembly? assembly = null )
	{
		foreach (var type in AssemblyTypes.Get( assembly ?? Assembly.GetCallingAssembly() )
			.Where( t => !t.IsAbstract && t.Namespace?.Contains( ".Mcp" ) == true && t.GetInterfaces().Any( IsQueryHandler ) ))
		{
			services.AddMcpTool( type );
		}
		return services;
	}

	/// <summary>
	/// Registers the query handler T as a tool named after its type, described by its [Description].
	/// </summary>
	public static IServiceCollection AddMcpTool<T>( this IServiceCollection services ) where T : class
		=> services.AddMcpTool( typeof(T) );

	private static IServiceCollection AddMcpTool( this IServiceCollection services, Type type )
	{
		services.AddMcpServerFramework();
		services.AddSingleton( new McpToolDescriptor( type.Name, type.GetCustomAttribute<DescriptionAttribute>()?.Description,
			QueryHandlerInterface( type ).GetGenericArguments()[0], type ) );
		return services;
	}

	internal static Type QueryHandlerInterface( Type type ) => type.GetInterfaces().First( IsQueryHandler );

	private static bool IsQueryHandler( Type i ) => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQueryHandler<,>);
}
