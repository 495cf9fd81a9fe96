/*
 * Exercises the app shell: the context drawer's panel buttons, the message-bus commands that open
 * panels and export history, the JS dependency guard, the native menu and the privacy dialog. Each
 * test instance points the settings file at its own temporary folder, so a choice saved by one
 * test cannot reach another. The tests act by clicking markup or by publishing messages on
 * IMessageBus, then poll the rendered layout. The privacy test builds a second container from
 * AddIrisApp over the same file to show the choice survives a restart.
 */
using Aldania.Framework.Components.AppContextDrawer.Commands;
using Aldania.Framework.Infrastructure.Guards;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Privacy;
using Aldania.Framework.Infrastructure.Settings;
using Bunit;
using Iris.App;
using Iris.App.Components;
using Iris.Components.NativeMenu.Commands;
using Iris.Contracts.Audit.Models;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

/// <summary>A navigation consumer on another window (circuit) of the app.</summary>
public class OtherWindowNavigation : ComponentConsumer<NavigateTo>
{
    /// <summary>
    /// It records every NavigateTo path delivered to this consumer; it stays empty when a
    /// navigation is handled only by the window that raised it.
    /// </summary>
    public readonly List<string> Paths = [];
    protected override Task Consume(NavigateTo message, CancellationToken cancellationToken) { Paths.Add(message.Path); return Task.CompletedTask; }
}

public class ContextDrawerTests : AppTestContext
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    /// <summary>
    /// The folder name is unique per test instance and is only created on disk by the export test.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    /// <summary>
    /// The settings file is redirected in the constructor, before any test resolves a service.
    /// </summary>
    public ContextDrawerTests() =>
        Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(_folder, "settings.json"));

    /// <summary>
    /// The body is empty, so only the shell's own drawer, menus and dialogs are rendered.
    /// </summary>
    private IRenderedComponent<MainLayout> Layout() => Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(_ => { })));

    /// <summary>
    /// The visible panel is the content element without the hidden class, and its h6 is the title.
    /// The method returns null when no panel is open.
    /// </summary>
    private static string? PanelTitle(IRenderedComponent<MainLayout> cut) =>
        cut.FindAll(".app-context-content:not(.app-context-content-hidden) h6").FirstOrDefault()?.TextContent;

    [Fact]
    public void Drawer_click_opens_switches_and_closes_a_panel_and_a_double_click_navigates()
    {
        var cut = Layout();
        // It clicks a drawer button by its aria-label, then waits until the visible panel title
        // equals shown; null means the drawer must be closed.
        void Click(string title, string? shown)
        {
            cut.Find($"button[aria-label={title}]").Click();
            cut.WaitForAssertion(() => Assert.Equal(shown, PanelTitle(cut)), Wait);
        }

        Click("Connections", "Connections");
        // Clicking another button switches the open panel, while clicking the open panel's button
        // again closes it.
        Click("History", "History");
        Click("History", null);

        // A double click navigates to the panel's page instead of toggling the drawer.
        cut.Find("button[aria-label=Packages]").DoubleClick();
        cut.WaitForAssertion(() => Assert.EndsWith("/Packages", Services.GetRequiredService<NavigationManager>().Uri), Wait);
    }

    [Fact]
    public async Task ActivatePanel_message_opens_that_panel()
    {
        var cut = Layout();
        // The message carries the lowercase key "templates", and the panel opened is the one
        // titled "Templates".
        await Services.GetRequiredService<IMessageBus>().PublishAsync(new ActivatePanel("templates"));
        cut.WaitForAssertion(() => Assert.Equal("Templates", PanelTitle(cut)), Wait);
    }

    [Fact]
    public void JsGuard_waits_for_its_dependency_and_retries_after_a_timeout()
    {
        // The planned call matches only when the first argument is "editor". It has no result
        // until SetResult, so the guard stays waiting.
        var wait = JSInterop.SetupModule("./_content/Aldania.Framework/aldania.js").Setup<bool>("waitForJsDependency", i => (string)i.Arguments[0]! == "editor");
        var cut = Render<JsGuard>(p => p.Add(g => g.Name, "editor").AddChildContent("<p id=\"editor\">editor</p>"));
        // While the dependency is pending, the guard renders nothing, not even its child content.
        Assert.Empty(cut.Markup.Trim());

        wait.SetResult(false);
        cut.WaitForAssertion(() => Assert.Contains("Error loading component", cut.Markup), Wait);
        // This true result answers the call that the retry button below makes, so the child
        // content renders afterwards.
        wait.SetResult(true);
        cut.Find(".js-guard-error-retry").Click();
        cut.WaitForAssertion(() => cut.Find("#editor"), Wait);
    }

    [Fact]
    public void Native_menu_items_run_their_commands_in_their_own_window_only()
    {
        // It is rendered as its own root, apart from the layout, to stand for a second window's
        // circuit sharing the message bus.
        var otherWindow = Render<OtherWindowNavigation>().Instance;
        var cut = Layout();
        // Both the menu and the item are waited for because the menu opens asynchronously. Single
        // fails if two entries share a name.
        void Click(string menu, string item)
        {
            cut.WaitForAssertion(() => cut.FindAll(".native-menu-bar button").Single(b => b.TextContent.Trim() == menu).Click(), Wait);
            cut.WaitForAssertion(() => cut.FindAll(".mud-menu-item").Single(i => i.TextContent.Trim() == item).Click(), Wait);
        }

        Click("Go", "History");
        cut.WaitForAssertion(() => Assert.EndsWith("/History", Services.GetRequiredService<NavigationManager>().Uri), Wait);
        // Only the window whose menu was used may navigate.
        Assert.Empty(otherWindow.Paths);
        Click("Help", "Keyboard Shortcuts");
        cut.WaitForAssertion(() => Assert.Contains("Keyboard Shortcuts", cut.Find(".mud-dialog").TextContent), Wait);
    }

    [Fact]
    public async Task History_export_writes_indented_json_or_says_there_is_none()
    {
        var cut = Layout();
        var bus = Services.GetRequiredService<IMessageBus>();
        // With no history records, the export shows a message instead of asking for a file.
        await cut.InvokeAsync(() => bus.PublishAsync(new ExportHistoryAsJson()));
        cut.WaitForAssertion(() => Assert.Contains("No history records to export", cut.Markup), Wait);

        Services.GetRequiredService<IrisServer>().History.Add(new AuditRecord { Action = "Sent", Target = "orders" });
        var file = Path.Combine(Directory.CreateDirectory(_folder).FullName, "export.json");
        // The publish is not awaited: it stays pending while the dialog asks for the file path,
        // which the next lines fill in and confirm.
        _ = cut.InvokeAsync(() => bus.PublishAsync(new ExportHistoryAsJson()));
        cut.WaitForElement(".mud-dialog input", Wait).Input(file);
        cut.FindAll(".mud-dialog button").Single(b => b.TextContent == "OK").Click();

        cut.WaitForAssertion(() => Assert.Contains("History exported successfully", cut.Markup), Wait);
        // A newline followed by four spaces before the property shows that the JSON was written
        // indented.
        Assert.Contains("\n    \"Target\": \"orders\"", File.ReadAllText(file));
    }

    [Fact]
    public async Task Privacy_choice_sets_both_reports_and_is_kept_after_a_restart()
    {
        var cut = Layout();
        // The privacy dialog appears on a first start; this one button has to enable both kinds of
        // reporting.
        cut.WaitForAssertion(() => cut.FindAll(".mf-privacy-dialog button").Single(b => b.TextContent == "Enable Reporting").Click(), Wait);
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mf-privacy-dialog")), Wait);

        // The second provider reads the same file from disk, so this checks the stored choice and
        // not in-memory state.
        var restarted = new ServiceCollection().AddIrisApp()
            .Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(_folder, "settings.json")).BuildServiceProvider();
        await restarted.GetRequiredService<SettingsProvider>().LoadSettingsAsync();
        var settings = restarted.GetRequiredService<SettingsProvider>().GetSettings<PrivacySettings>()!;
        Assert.True(settings is { HasSeenPrivacyDialog: true, CrashReportingEnabled: true, ErrorReportingEnabled: true });
    }
}
