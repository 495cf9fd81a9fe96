/*
 * Tests for the app shell, rendered through MainLayout with a fixed page body. They cover the nav
 * menu, breadcrumbs, the theme button, notifications, the bug report dialog and the JSON tree
 * view. Each test renders, acts through the DOM or through component callbacks, and waits for the
 * re-render before asserting.
 */
using Bunit;
using Iris.App.Components;
using Iris.Components.Account;
using Iris.Components.Shared;
using Iris.Components.Shared.JsonTreeView;
using Iris.Components.Shared.Snackbar;
using Iris.Components.Theme;
using Iris.Contracts.Admin;
using Iris.Contracts.Results;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

public class ShellTests : AppTestContext
{
    /// <summary>
    /// The body is one plain paragraph, so the assertions see only the layout's own markup.
    /// </summary>
    private IRenderedComponent<MainLayout> RenderLayout() =>
        Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddMarkupContent(0, "<p>page</p>"))));

    [Fact]
    public void Nav_menu_highlights_the_current_page_and_collapses_to_icons()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/Messaging");
        var cut = RenderLayout();

        Assert.Equal("Messaging", cut.Find(".nav-item a.active").TextContent.Trim());
        // Seven labelled links are shown while the drawer is expanded.
        Assert.Equal(7, cut.FindAll(".nav-item .nav-text").Count);

        // The drawer's last button toggles it. Once collapsed, the labels vanish and the layout's
        // width style drops to 86px.
        cut.Find(".mud-drawer").QuerySelectorAll("button").Last().Click();

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".nav-item .nav-text")));
        Assert.Contains("width:86px", cut.Find(".mud-layout > div > div").GetAttribute("style"));
    }

    [Fact]
    public void Breadcrumbs_follow_navigation()
    {
        var cut = RenderLayout();

        Services.GetRequiredService<NavigationManager>().NavigateTo("/Templates/new");

        // The path "/Templates/new" gives one crumb per path segment after Home.
        cut.WaitForAssertion(() => Assert.Equal(["Home", "Templates", "new"], cut.FindAll(".mud-breadcrumb-item").Select(x => x.TextContent.Trim())));
    }

    [Fact]
    public void Theme_button_cycles_system_light_dark()
    {
        var cut = RenderLayout();
        var state = Services.GetRequiredService<IrisAppState>();

        // From the starting mode, one click gives Light with IsDarkMode false, and a second click
        // gives Dark with IsDarkMode true.
        cut.Find("button[aria-label=theme]").Click();
        cut.WaitForAssertion(() => Assert.Equal((ThemeMode.Light, false), (state.ThemeMode, state.IsDarkMode)));
        cut.Find("button[aria-label=theme]").Click();
        cut.WaitForAssertion(() => Assert.Equal((ThemeMode.Dark, true), (state.ThemeMode, state.IsDarkMode)));
    }

    [Fact]
    public void Iris_notification_shows_its_lines_and_countdown()
    {
        var cut = RenderLayout();

        // This runs on the renderer's dispatcher. The newline splits the message into two
        // paragraphs, and Success colours the countdown bar.
        cut.InvokeAsync(() => Services.GetRequiredService<ISnackbar>().AddIrisNotification($"Saved{Environment.NewLine}2 items", Severity.Success));

        cut.WaitForAssertion(() => Assert.Equal(["Saved", "2 items"], cut.FindAll(".mud-snackbar p").Select(x => x.TextContent)));
        Assert.NotNull(cut.Find(".mud-snackbar .mud-progress-linear-color-success"));
    }

    [Fact]
    public async Task Bug_report_reaches_the_server_and_closes_with_success()
    {
        var cut = RenderLayout();
        var dialog = await cut.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<BugReportDialog>("Report a bug"));
        // Values are set through the components' change callbacks rather than by typing; Submit
        // then sends the report.
        await cut.InvokeAsync(() => cut.FindComponent<MudSelect<BugType>>().Instance.ValueChanged.InvokeAsync(BugSeverity.High));
        await cut.InvokeAsync(() => cut.FindComponent<MudTextField<string>>().Instance.TextChanged.InvokeAsync("Send stays disabled"));

        cut.FindAll(".mud-dialog button").Single(b => b.TextContent.Contains("Submit")).Click();

        // The dialog closes with a Success<bool>, and the Reports list of AdminServiceStandIn
        // holds a report with the chosen values.
        Assert.IsType<Success<bool>>((await dialog.Result)!.Data);
        Assert.Contains(Services.GetRequiredService<AdminServiceStandIn>().Reports, r => r.BugType == BugSeverity.High && r.Message == "Send stays disabled");
    }

    [Fact]
    public void Json_tree_keeps_large_integers_and_fractions_exact()
    {
        // The last two values are beyond what long and double hold exactly, so the markup must
        // keep their digits. The fractions are compared with the current culture's ToString.
        var cut = Render<JsonTreeView>(p => p.Add(t => t.Json, """{"id":12345678901,"price":123456.789,"rate":0.12345678901234567891,"big":123456789012345678901234}"""));

        Assert.Contains("12345678901", cut.Markup);
        Assert.Contains((123456.789).ToString(), cut.Markup);
        Assert.Contains(0.12345678901234567891m.ToString(), cut.Markup);
        Assert.Contains("123456789012345678901234", cut.Markup);
    }

    [Fact]
    public void Json_tree_gives_an_array_one_row_with_a_child_row_per_element_and_shows_a_root_array()
    {
        var cut = Render<JsonTreeView>(p => p.Add(t => t.Json, """{"a":[1,"x",{"b":true}],"e":[]}"""));
        var root = Render<JsonTreeView>(p => p.Add(t => t.Json, "[1,2]"));

        // An array gets one row with its key, "Array" and its count, then one row per element
        // keyed by index. An object row shows its property count, an empty array has no child
        // rows, and a root array lists its elements directly.
        Assert.Equal(["aArray3", "01", "1x", "2Object1", "btrue", "eArray0"], Rows(cut));
        Assert.Equal(["01", "12"], Rows(root));
    }

    /// <summary>
    /// Removes all whitespace, so a row's key, type and value compare as one string.
    /// </summary>
    private static IEnumerable<string> Rows(IRenderedComponent<JsonTreeView> tree) =>
        tree.FindAll(".mud-treeview-item-content").Select(r => string.Concat(r.TextContent.Where(c => !char.IsWhiteSpace(c))));
}
