namespace Aldania.Framework.Infrastructure.Mcp.Server;

/// <summary>
/// A tool registered with AddMcpTools() or AddMcpTool&lt;T&gt;(): a query handler whose query is the tool's input.
/// </summary>
public sealed record McpToolDescriptor( string Name, string? Description, Type? InputType, Type HandlerType );
