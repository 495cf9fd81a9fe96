namespace Aldania.Framework.Infrastructure.Mcp.Server;

/// <summary>
/// Options of the framework's MCP server. Over HTTP it listens on this machine's loopback only.
/// </summary>
public class McpServerOptions
{
	public string ServerName { get; set; } = "Aldania";
	public string? ServerVersion { get; set; }
	public bool HttpEnabled { get; set; } = true;
	public int HttpPort { get; set; } = 5190;
}
