namespace Aldania.Framework.Infrastructure.Mcp.Messages;

/// <summary>
/// Asks the framework's MCP server to start.
/// </summary>
public sealed record EnableMcpServerMessage;

/// <summary>
/// Asks the framework's MCP server to stop.
/// </summary>
public sealed record DisableMcpServerMessage;
