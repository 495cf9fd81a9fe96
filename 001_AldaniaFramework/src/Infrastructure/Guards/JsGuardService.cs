using System.Collections.Concurrent;
using Microsoft.JSInterop;

namespace Aldania.Framework.Infrastructure.Guards;

/// <summary>How a JS call ended.</summary>
public enum JsInvokeStatus { Success, Failed, Disconnected }

/// <summary>
/// Knows which named JS dependencies have loaded. A page script announces one by adding its name to
/// <c>window.aldaniaReady</c> (a Set), e.g. <c>(window.aldaniaReady ??= new Set()).add('monaco-editor')</c>.
/// </summary>
public interface IJsGuardService
{
	bool IsReady( string name );

	/// <summary>Waits until the dependency is announced; false after the timeout or a JS error.</summary>
	Task<bool> WaitForReadyAsync( IJSRuntime js, string name, TimeSpan? timeout = null );

	/// <summary>Forgets the dependency, so the next wait asks the page again.</summary>
	Task ResetAsync( IJSRuntime js, string name );
}

public class JsGuardService : IJsGuardService
{
	public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds( 10 );
	private readonly ConcurrentDictionary<string, bool> _ready = new();

	public bool IsReady( string name ) => _ready.ContainsKey( name );

	public async Task<bool> WaitForReadyAsync( IJSRuntime js, string name, TimeSpan? timeout = null )
	{
		try
		{
			await using var module = await js.InvokeAsync<IJSObjectReference>( "import", "./_content/Aldania.Framework/aldania.js" );
			if ( await module.InvokeAsync<bool>( "waitForJsDependency", name, ( timeout ?? DefaultTimeout ).TotalMilliseconds ) ) _ready[name] = true;
		}
		catch ( JSException )
		{
		}
		return IsReady( name );
	}

	public Task ResetAsync( IJSRuntime js, string name )
	{
		_ready.TryRemove( name, out _ );
		return Task.CompletedTask;
	}
}
