/*
 * Runs an MCP server inside the app on demand, driven by two bus messages. Enable builds a slim
 * ASP.NET Core host on the loopback address at the configured port, hands it the tools held in
 * McpServerState, starts it and stores its address back into that state. Disable stops and
 * disposes the host and clears the address. The single _server field is what both handlers check
 * before acting.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Mcp.Messages;
using Aldania.Framework.Infrastructure.Mcp.Server;

namespace Aldania.Framework.Infrastructure.Mcp.Consumers;

/// <summary>
/// Starts the MCP server (streamable HTTP on this machine's loopback) on EnableMcpServerMessage and
/// stops it on DisableMcpServerMessage.
/// </summary>
public class McpServerConsumer( McpServerState state, IOptions<McpServerOptions> options )
	: IConsumer<EnableMcpServerMessage>, IConsumer<DisableMcpServerMessage>
{
	private WebApplication? _server;

	public async Task Consume( EnableMcpServerMessage message )
	{
		// A second enable while the server runs, or an enable with HTTP turned off, does nothing.
		if (_server is not null || !options.Value.HttpEnabled) return;
		var builder = WebApplication.CreateSlimBuilder();
		builder.WebHost.UseKestrel( kestrel => kestrel.Listen( IPAddress.Loopback, options.Value.HttpPort ) );
		builder.Services.AddMcpServer( o =>
		{
			o.ServerInfo = new() { Name = options.Value.ServerName, Version = options.Value.ServerVersion ?? "1.0.0" };
			o.ToolCollection = state.Tools;
		} ).WithHttpTransport();
		var server = builder.Build();
		server.MapMcp();
		await server.StartAsync();
		// Set only after StartAsync returns, so a start that throws leaves _server null.
		_server = server;
		state.SetEndpoint( server.Urls.First() + "/" );
	}

	public async Task Consume( DisableMcpServerMessage message )
	{
		if (_server is null) return;
		await _server.StopAsync();
		await _server.DisposeAsync();
		_server = null;
		state.SetEndpoint( null );
	}
}
