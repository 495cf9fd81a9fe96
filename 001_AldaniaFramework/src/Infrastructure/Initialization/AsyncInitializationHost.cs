using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace Aldania.Framework.Infrastructure.Initialization;

/// <summary>The start's one-time initialization; awaiting it again returns the same run.</summary>
public interface IAsyncInitializationHost
{
	Task InitializeAsync();
}

public sealed record InitializationStep( Func<IServiceProvider, Task> RunAsync );

/// <summary>
/// Runs the registered initialization steps once, in registration order. As a hosted service it
/// starts them when the app starts.
/// </summary>
public class AsyncInitializationHost( IServiceProvider services ) : IAsyncInitializationHost, IHostedService
{
	private Task? _run;

	public Task InitializeAsync()
	{
		lock ( this ) return _run ??= RunAsync();
	}

	private async Task RunAsync()
	{
		foreach ( var step in services.GetServices<InitializationStep>() ) await step.RunAsync( services );
	}

	public Task StartAsync( CancellationToken cancellationToken ) => InitializeAsync();

	public Task StopAsync( CancellationToken cancellationToken ) => Task.CompletedTask;
}

public static class InitializationRegistrationExtensions
{
	/// <summary>Adds a step to the start's initialization (and the host that runs it, once).</summary>
	public static IServiceCollection AddInitializationStep( this IServiceCollection services, Func<IServiceProvider, Task> step )
	{
		services.TryAddSingleton<AsyncInitializationHost>();
		services.TryAddSingleton<IAsyncInitializationHost>( sp => sp.GetRequiredService<AsyncInitializationHost>() );
		services.TryAddEnumerable( ServiceDescriptor.Singleton<IHostedService, AsyncInitializationHost>( sp => sp.GetRequiredService<AsyncInitializationHost>() ) );
		services.AddSingleton( new InitializationStep( step ) );
		return services;
	}
}
