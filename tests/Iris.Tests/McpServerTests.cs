/*
 * Tests the MCP server through the message bus: the enable and disable messages start and stop it,
 * and McpServerState reports whether it is running and its HTTP endpoint. A real MCP client
 * connects over HTTP to check the server name, a tool call and the tool's removal through the info
 * dialog. The menu tests render MudBlazor components to check the command item's snackbar and the
 * hover behaviour. Every test that enables the server publishes the disable message before it
 * ends.
 */
using System.ComponentModel;
using Aldania.Framework.Infrastructure.Mcp.Components;
using Aldania.Framework.Infrastructure.Mcp.Messages;
using Aldania.Framework.Infrastructure.Mcp.Server;
using Aldania.Framework.Infrastructure.MessageBus;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using ModelContextProtocol.Client;
using ModelContextProtocol.Protocol;
using MudBlazor;

namespace Iris.Tests;

/// <summary>
/// The record the tool echoes; the client passes it as the "query" argument.
/// </summary>
public record EchoQuery(string Text);

[Description("Echoes the text")]
public class EchoTool : IQueryHandler<EchoQuery, string>
{
    /// <summary>
    /// Returns the text unchanged, so the call's result proves that this handler ran.
    /// </summary>
    public Task<string> Handle(EchoQuery query) => Task.FromResult(query.Text);
}

public class McpServerTests : AppTestContext
{
    public McpServerTests()
    {
        // Port 0 lets the system choose a free port; the tests read the actual address from
        // State.HttpEndpoint.
        Services.Configure<McpServerOptions>(o => o.HttpPort = 0);
        // The call test reaches this tool by its class name.
        Services.AddMcpTool<EchoTool>();
    }

    private McpServerState State => Services.GetRequiredService<McpServerState>();

    private Task Publish<T>(T message) where T : class => Services.GetRequiredService<IMessageBus>().PublishAsync(message);

    /// <summary>
    /// Works only after the enable message, because HttpEndpoint is read when the client is
    /// created.
    /// </summary>
    private Task<McpClient> Connect() => McpClient.CreateAsync(new HttpClientTransport(new() { Endpoint = new Uri(State.HttpEndpoint!) }));

    [Fact]
    public async Task Enable_starts_a_server_that_answers_initialize_and_disable_stops_it()
    {
        await Publish(new EnableMcpServerMessage());
        await using (var client = await Connect())
            Assert.Equal("Iris", client.ServerInfo.Name);
        // Saved now because the endpoint is needed again after the server has stopped.
        var endpoint = State.HttpEndpoint!;

        await Publish(new DisableMcpServerMessage());

        Assert.False(State.IsRunning);
        // A plain GET to the old endpoint must fail to connect, which shows the listener is gone
        // and not just flagged as stopped.
        await Assert.ThrowsAnyAsync<HttpRequestException>(() => new HttpClient().GetAsync(endpoint));
    }

    [Fact]
    public async Task A_tool_runs_its_handler_and_its_switch_in_the_info_dialog_takes_it_off_the_server()
    {
        await Publish(new EnableMcpServerMessage());
        await using var client = await Connect();
        // The argument is named after the handler's parameter and carries an object shaped like
        // EchoQuery.
        var result = await client.CallToolAsync("EchoTool", new Dictionary<string, object?> { ["query"] = new { Text = "hi" } });
        Assert.Equal("hi", ((TextContentBlock)result.Content[0]).Text);
        var dialogs = Render<MudDialogProvider>();
        await dialogs.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<McpInfoDialog>());

        // Turning off the tool's switch must remove the tool from the running server, as seen by
        // the same client.
        dialogs.Find("input[type=checkbox]").Change(false);

        Assert.Empty(await client.ListToolsAsync());
        await Publish(new DisableMcpServerMessage());
    }

    [Fact]
    public async Task Add_to_Claude_Code_runs_the_claude_command_with_the_endpoint_and_reports_it()
    {
        // Points to the stubs/claude folder five levels above the test output; that folder holds
        // the claude command the menu item runs.
        var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/claude"));
        // Prepending the folder to PATH makes that command the first one found.
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        await Publish(new EnableMcpServerMessage());
        // The popover provider is rendered next to the menu because the menu's items render in a
        // popover.
        var cut = Render(b => { b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent(); b.OpenComponent<McpMenuItems>(1); b.CloseComponent(); });
        cut.Find(".mud-menu button").Click();

        // The second item runs the command, and awaiting the click lets it finish before the
        // snackbar is read.
        await cut.FindAll(".mud-menu-item")[1].ClickAsync(new());

        Assert.Equal($"Added 'iris' to Claude Code at {State.HttpEndpoint}", Services.GetRequiredService<ISnackbar>().ShownSnackbars.Single().Message);
        await Publish(new DisableMcpServerMessage());
    }

    [Fact]
    public async Task Hover_menu_stays_open_while_the_pointer_crosses_from_the_button_to_its_items()
    {
        var cut = Render(b => { b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent(); b.OpenComponent<McpMenu>(1); b.CloseComponent(); });
        // As in a browser, the event goes to each element entered or left that listens for it.
        void Pointer(string name, params string[] elements)
        {
            // Events that have a handler show up as blazor: attributes in bUnit markup; elements
            // without one are skipped, because triggering an event with no handler throws.
            foreach (var e in elements.Select(cut.Find).Where(e => e.HasAttribute("blazor:" + name)))
                e.TriggerEvent(name, new PointerEventArgs());
        }
        bool IsOpen() => cut.Find(".mud-popover").ClassList.Contains("mud-popover-open");

        // Enters the outer menu first and then its activator, in the order a pointer would.
        Pointer("onpointerenter", ".mud-menu", ".mud-menu-activator > div");
        // The menu opens only after its hover delay, hence the two-second wait.
        cut.WaitForAssertion(() => Assert.True(IsOpen()), TimeSpan.FromSeconds(2));
        Pointer("onpointerleave", ".mud-menu-activator > div", ".mud-menu");
        Assert.True(IsOpen());
        Pointer("onpointerenter", ".mud-menu-list-wrapper");
        // Waiting twice the hover delay gives any scheduled close time to fire.
        await Task.Delay(MudGlobal.MenuDefaults.HoverDelay * 2);
        Assert.True(IsOpen());

        Pointer("onpointerleave", ".mud-menu-list-wrapper");
        cut.WaitForAssertion(() => Assert.False(IsOpen()), TimeSpan.FromSeconds(2));
    }
}
