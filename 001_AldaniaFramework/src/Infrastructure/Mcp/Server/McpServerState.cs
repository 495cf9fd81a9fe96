using Microsoft.Extensions.DependencyInjection;
using ModelContextProtocol.Server;

namespace Aldania.Framework.Infrastructure.Mcp.Server;

/// <summary>
/// Whether the framework's MCP server runs, where it listens, and which of the registered tools it offers.
/// </summary>
public class McpServerState
{
	private readonly Dictionary<string, McpServerTool> _tools = [];

	public McpServerState( IEnumerable<McpToolDescriptor> tools, IServiceProvider services )
	{
		RegisteredTools = tools.ToList();
		foreach (var tool in RegisteredTools)
		{
			// The handler is made per call from the app's services; the query handler's method gives the tool's arguments.
			var handle = McpServerRegistrationExtensions.QueryHandlerInterface( tool.HandlerType ).GetMethods()[0];
			_tools[tool.Name] = McpServerTool.Create( handle, _ => ActivatorUtilities.CreateInstance( services, tool.HandlerType ),
				new() { Name = tool.Name, Description = tool.Description } );
			Tools.Add( _tools[tool.Name] );
		}
	}

	public event EventHandler? StateChanged;

	public IReadOnlyList<McpToolDescriptor> RegisteredTools { get; }

	public string? HttpEndpoint { get; private set; }

	public bool IsRunning => HttpEndpoint is not null;

	/// <summary>
	/// The tools the running server offers; a disabled tool is taken out, which tells connected clients the list changed.
	/// </summary>
	internal McpServerPrimitiveCollection<McpServerTool> Tools { get; } = new();

	public bool IsToolEnabled( string name ) => _tools.TryGetValue( name, out var tool ) && Tools.Contains( tool );

	public Task SetToolEnabledAsync( string name, bool enabled )
	{
		if (enabled) Tools.TryAdd( _tools[name] );
		else Tools.Remove( _tools[name] );
		StateChanged?.Invoke( this, EventArgs.Empty );
		return Task.CompletedTask;
	}

	internal void SetEndpoint( string? endpoint )
	{
		HttpEndpoint = endpoint;
		StateChanged?.Invoke( this, EventArgs.Empty );
	}
}
