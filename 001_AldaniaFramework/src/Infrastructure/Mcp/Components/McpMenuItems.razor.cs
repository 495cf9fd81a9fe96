/*
 * Builds a hover-opened MudMenu labelled "MCP Server" that offers three actions: enable or disable
 * the MCP server, register the server's HTTP endpoint with the Claude Code command-line tool, and
 * open McpInfoDialog. Enabling and disabling only publish messages on the message bus. The label,
 * the toggle item and the registration item's enabled state all follow McpState and are redrawn
 * when its StateChanged event fires. Registration runs an external claude process with the
 * endpoint from McpState and a name derived from McpServerOptions, then reports the outcome
 * through the snackbar.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Mcp.Server;
using Aldania.Framework.Infrastructure.Mcp.Messages;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Mcp.Components;

/// <summary>
/// Dropdown menu items for MCP server controls.
/// </summary>
public class McpMenuItems : ComponentBase, IDisposable
{
    /// <summary>
    /// Options supplies ServerName, which is used only to build the name passed to the CLI.
    /// </summary>
    [Inject] private IOptions<McpServerOptions> Options { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IMessageBus MessageBus { get; set; } = default!;
    [Inject] private McpServerState McpState { get; set; } = default!;

    /// <summary>
    /// A trailing bullet marks the running state, since this menu's label has no separate indicator
    /// icon.
    /// </summary>
    private string MenuLabel => McpState.IsRunning ? "MCP Server •" : "MCP Server";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "ActivationEvent", MouseEvent.MouseOver);
        // Anchor TopRight with transform TopLeft puts the list's top-left corner at the
        // activator's top-right corner, so the list opens beside the label rather than below it.
        builder.AddComponentParameter(2, "AnchorOrigin", Origin.TopRight);
        builder.AddComponentParameter(3, "TransformOrigin", Origin.TopLeft);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Label", MenuLabel);
        builder.AddComponentParameter(6, "StartIcon", AldaniaFrameworkIcons.Api);
        builder.AddComponentParameter(7, "ListClass", "pa-1");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<MudMenuItem>(9);
            menu.AddComponentParameter(10, "Class", "rounded");
            menu.AddComponentParameter(11, "Icon", McpState.IsRunning ? AldaniaFrameworkIcons.Stop : AldaniaFrameworkIcons.PlayArrow);
            menu.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleToggleServer));
            menu.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
                text.AddContent(14, McpState.IsRunning ? "Disable" : "Enable")));
            menu.CloseComponent();

            menu.OpenComponent<MudMenuItem>(16);
            menu.AddComponentParameter(17, "Class", "rounded");
            menu.AddComponentParameter(18, "Icon", AldaniaFrameworkIcons.Terminal);
            // Registration needs a live endpoint, so the item is disabled while the server is
            // stopped or while HttpEndpoint is null or empty.
            menu.AddComponentParameter(19, "Disabled", !McpState.IsRunning || string.IsNullOrEmpty(McpState.HttpEndpoint));
            menu.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddToClaudeCode));
            menu.AddAttribute(21, "ChildContent", (RenderFragment)(text =>
                text.AddContent(22, "Add to Claude Code")));
            menu.CloseComponent();

            menu.OpenComponent<MudMenuItem>(24);
            menu.AddComponentParameter(25, "Class", "rounded");
            menu.AddComponentParameter(26, "Icon", AldaniaFrameworkIcons.Info);
            menu.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleShowInfo));
            menu.AddAttribute(28, "ChildContent", (RenderFragment)(text =>
                text.AddContent(29, "Info...")));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        McpState.StateChanged += OnStateChanged;
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        InvokeAsync(StateHasChanged);
    }

    private async Task HandleToggleServer()
    {
        if (McpState.IsRunning)
        {
            await MessageBus.PublishAsync(new DisableMcpServerMessage());
        }
        else
        {
            await MessageBus.PublishAsync(new EnableMcpServerMessage());
        }
    }

    /// <summary>
    /// Process cannot be started in the browser runtime; this attribute lets the platform analyzer
    /// flag callers there.
    /// </summary>
    [System.Runtime.Versioning.UnsupportedOSPlatform("browser")]
    private async Task HandleAddToClaudeCode()
    {
        // Repeats the endpoint part of the disabled-item test, since the state may have changed
        // after the last render.
        if (string.IsNullOrEmpty(McpState.HttpEndpoint))
        {
            Snackbar.Add("MCP server is not running", Severity.Warning);
            return;
        }

        // Lowercases the name and turns spaces into hyphens, e.g. "My Server" becomes "my-server";
        // other characters pass through unchanged.
        var serverName = Options.Value.ServerName.ToLowerInvariant().Replace(" ", "-");
        var endpoint = McpState.HttpEndpoint;

        try
        {
            // ArgumentList passes each token as a separate argument with no shell in between, so
            // the name and endpoint are not split or reinterpreted; redirection requires
            // UseShellExecute to be false.
            var startInfo = new ProcessStartInfo
            {
                FileName = "claude",
                ArgumentList = { "mcp", "add", "--transport", "http", serverName, endpoint },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using var process = Process.Start(startInfo);
            // A null return means no new process was started, and this case is reported apart from
            // the exceptions caught below.
            if (process == null)
            {
                Snackbar.Add("Failed to start claude CLI", Severity.Error);
                return;
            }

            await process.WaitForExitAsync();

            // An exit code of zero counts as success; any other code shows the CLI's standard
            // error text in the snackbar.
            if (process.ExitCode == 0)
            {
                Snackbar.Add($"Added '{serverName}' to Claude Code at {endpoint}", Severity.Success);
            }
            else
            {
                var error = await process.StandardError.ReadToEndAsync();
                Snackbar.Add($"Failed to add to Claude Code: {error}", Severity.Error);
            }
        }
        catch (Exception ex)
        {
            // Every exception lands here, including the one Process.Start throws when the
            // executable cannot be found, hence the hint to install the CLI.
            Snackbar.Add($"Error: {ex.Message}. Is 'claude' CLI installed?", Severity.Error);
        }
    }

    private async Task HandleShowInfo()
    {
        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraLarge,
            FullWidth = true,
            CloseOnEscapeKey = true,
        };
        await DialogService.ShowAsync<McpInfoDialog>("MCP Server Info", options);
    }

    public void Dispose()
    {
        // Detaches from McpState so the disposed component is no longer kept reachable or asked to
        // re-render.
        McpState.StateChanged -= OnStateChanged;
    }
}
