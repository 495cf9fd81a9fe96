/*
 * Renders Aldania Framework controls with bunit on the AppTestContext base and checks their markup
 * and callbacks after clicks, key presses, navigation and direct calls to their scroll and copy
 * handlers. Virtualized controls get their viewport size from FixedSize, which MeasureAs registers
 * before the component renders. The scroll tests then work out from that size and the item sizes
 * which items must appear. Tests that need MudBlazor popovers render a MudPopoverProvider first,
 * and the copy test stubs the framework's JavaScript module through bunit's JSInterop.
 */
using Aldania.Framework.Components.Badge;
using Aldania.Framework.Components.Buttons;
using Aldania.Framework.Components.HoverStack;
using Aldania.Framework.Components.Input;
using Aldania.Framework.Components.Links;
using Aldania.Framework.Components.Navigation;
using Aldania.Framework.Components.SimpleTabs;
using Aldania.Framework.Components.Snackbar;
using Aldania.Framework.Components.VirtualizeContainer;
using Aldania.Framework.Components.VirtualizeGrid;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Interop;
using MudBlazor.Services;

namespace Iris.Tests;

public class AldaniaControlsTests : AppTestContext
{
    // bunit's element references carry no context, so MudBlazor's observer skips them; this one reports a fixed size.
    private void MeasureAs(double width, double height) => Services.AddSingleton<IResizeObserverFactory>(new FixedSize(new() { Width = width, Height = height }));

    /// <summary>
    /// Acts as both factory and observer. Create returns itself, every Observe and GetSizeInfo
    /// gives the one fixed rectangle, and OnResized drops its handlers, so no resize is ever raised
    /// after the first measurement.
    /// </summary>
    private sealed class FixedSize(BoundingClientRect rect) : IResizeObserverFactory, IResizeObserver
    {
        public event SizeChanged? OnResized { add { } remove { } }
        public IResizeObserver Create() => this;
        public IResizeObserver Create(ResizeObserverOptions options) => this;
        public Task<BoundingClientRect?> Observe(ElementReference element) => Task.FromResult<BoundingClientRect?>(rect);
        public Task<IEnumerable<BoundingClientRect>> Observe(IEnumerable<ElementReference> elements) => Task.FromResult<IEnumerable<BoundingClientRect>>([rect]);
        public Task Unobserve(ElementReference element) => Task.CompletedTask;
        public bool IsElementObserved(ElementReference reference) => true;
        public BoundingClientRect? GetSizeInfo(ElementReference reference) => rect;
        public double GetHeight(ElementReference reference) => rect.Height;
        public double GetWidth(ElementReference reference) => rect.Width;
        public ValueTask DisposeAsync() => default;
    }

    /// <summary>
    /// Each item renders as &lt;b&gt;#i&lt;/b&gt;. The tests look for "#i&lt;" so that "#10&lt;"
    /// does not also match "#100".
    /// </summary>
    private static RenderFragment<int> Cell => i => b => b.AddMarkupContent(0, $"<b>#{i}</b>");

    [Fact]
    public void SimpleTabs_shows_the_first_tab_then_the_one_SelectTab_names()
    {
        var cut = Render<SimpleTabs>(p => p.Add(t => t.ChildContent, (RenderFragment)(b =>
        {
            foreach (var name in new[] { "One", "Two" })
            {
                b.OpenComponent<Tab>(0);
                b.AddComponentParameter(1, "Name", name);
                b.AddComponentParameter(2, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(0, $"<p>panel {name}</p>")));
                b.CloseComponent();
            }
        })));

        cut.WaitForAssertion(() => Assert.Contains("panel One", cut.Markup));
        cut.InvokeAsync(() => cut.Instance.SelectTab("Two"));
        Assert.Contains("panel Two", cut.Markup);
        Assert.DoesNotContain("panel One", cut.Markup);
        // This passes whether names match without regard to case or an unknown name leaves the
        // selection alone; it checks only that panel Two stays.
        cut.InvokeAsync(() => cut.Instance.SelectTab("two"));
        Assert.Contains("panel Two", cut.Markup);
    }

    [Fact]
    public void VirtualizeGrid_renders_the_cells_in_view_after_a_scroll_callback()
    {
        // A 240 by 64 viewport over 120 by 32 cells with no overscan shows two columns of two
        // rows, starting at item 0.
        MeasureAs(240, 64);
        var cut = Render<MFVirtualizeGrid<int>>(p => p
            .Add(g => g.Items, Enumerable.Range(0, 10_000).ToList())
            .Add(g => g.ColumnCount, 100).Add(g => g.ColumnWidth, 120).Add(g => g.RowHeight, 32).Add(g => g.OverscanCount, 0)
            .Add(g => g.ChildContent, Cell));

        cut.WaitForAssertion(() => Assert.Contains("#0<", cut.Markup));
        Assert.DoesNotContain("#1010<", cut.Markup);

        // Scrolling to x 1200 and y 320 puts column 1200 / 120 = 10 and row 320 / 32 = 10 first.
        // With 100 columns the first visible item is 10 * 100 + 10 = 1010, and the block is offset
        // by those pixels.
        cut.InvokeAsync(() => cut.Instance.OnScrollPositionChanged2D(1200, 320));

        Assert.Contains("#1010<", cut.Markup);
        Assert.Contains("left: 1200px; top: 320px", cut.Markup);
        Assert.DoesNotContain("#0<", cut.Markup);
    }

    [Fact]
    public void HorizontalVirtualizer_renders_the_items_in_view_after_a_scroll_callback()
    {
        MeasureAs(240, 40);
        var cut = Render<HorizontalVirtualizer<int>>(p => p
            .Add(h => h.Items, Enumerable.Range(0, 500).ToList()).Add(h => h.ItemSize, 120).Add(h => h.OverscanCount, 0)
            .Add(h => h.ChildContent, Cell));

        cut.WaitForAssertion(() => Assert.Contains("#0<", cut.Markup));

        // At 120 pixels per item, the first visible item is 1200 / 120 = 10, and the 240-pixel
        // width shows items 10 and 11.
        cut.InvokeAsync(() => cut.Instance.OnScrollPositionChanged(1200));

        Assert.Contains("#10<", cut.Markup);
        Assert.DoesNotContain("#0<", cut.Markup);
    }

    [Fact]
    public void NotificationBar_shows_each_line_and_an_error_countdown_of_5500ms()
    {
        var cut = Render<AldaniaNotificationBar>(p => p
            .Add(n => n.Message, $"first{Environment.NewLine}second").Add(n => n.Severity, Severity.Error));

        // Each line of the message, split at Environment.NewLine, becomes its own element with the
        // error text class.
        Assert.Equal(2, cut.FindAll(".mud-error-text").Count);
        // The countdown length reaches CSS as a custom property in the element's style; it is
        // 5500ms for Error.
        Assert.Contains("--countdown-duration: 5500ms", cut.Find(".aldania-progress-countdown").GetAttribute("style"));
    }

    [Fact]
    public void ExternalLink_opens_its_link_through_the_link_service()
    {
        var cut = Render<ExternalLink>(p => p.Add(l => l.Link, "https://example.org/docs").AddChildContent("docs"));

        cut.Find("a").Click();

        // The click is checked only through ISnackbar: some shown snackbar message must contain
        // the link.
        Assert.Contains(Services.GetRequiredService<ISnackbar>().ShownSnackbars, s => s.Message.Contains("https://example.org/docs"));
    }

    [Fact]
    public void HoverStack_raises_OnClick_and_renders_its_actions()
    {
        var clicks = 0;
        var cut = Render<HoverStack>(p => p.Add(h => h.OnClick, () => clicks++)
            .Add(h => h.ChildContent, "row").Add(h => h.Actions, "act"));

        cut.Find(".mt-hover-actions").Click();

        Assert.Equal(1, clicks);
    }

    [Fact]
    public void MtNavLink_is_active_on_its_route_and_below_it_but_not_on_a_longer_name()
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        var cut = Render<MtNavLink>(p => p.Add(l => l.Href, "/tools").Add(l => l.Icon, "i").Add(l => l.Text, "Tools"));

        // A path below the Href keeps the link active, while /toolsx, which only shares the text
        // prefix, does not.
        nav.NavigateTo("/tools/a");
        Assert.Contains("active", cut.Find("a").ClassName);
        nav.NavigateTo("/toolsx");
        Assert.DoesNotContain("active", cut.Find("a").ClassName);
    }

    [Fact]
    public void MtBadge_runs_OnClick_on_click_Enter_and_Space_but_not_while_disabled()
    {
        var clicks = 0;
        var cut = Render<MtBadge>(p => p.Add(b => b.Text, "New").Add(b => b.OnClick, () => clicks++));
        var badge = cut.Find(".aldania-badge");

        badge.Click();
        badge.KeyDown("Enter");
        badge.KeyDown(" ");
        // Click, Enter and Space each run OnClick once and other keys are ignored, which gives 3
        // calls.
        badge.KeyDown("a");
        Assert.Equal(3, clicks);

        // A render that passes only Disabled keeps Text and OnClick from the first render, because
        // Blazor keeps the values of parameters that are not passed.
        cut.Render(p => p.Add(b => b.Disabled, true));
        // While the badge is disabled no click handler is bound, so bunit throws. A key handler is
        // still bound but ignores Enter, and the badge leaves the tab order.
        Assert.Throws<MissingEventHandlerException>(() => cut.Find(".aldania-badge").Click());
        cut.Find(".aldania-badge").KeyDown("Enter");
        Assert.Equal(3, clicks);
        Assert.Null(cut.Find(".aldania-badge").GetAttribute("tabindex"));
    }

    [Fact]
    public async Task MtCopyButton_registers_its_text_and_shows_the_copied_state_until_the_reset()
    {
        var module = JSInterop.SetupModule("./_content/Aldania.Framework/aldania.js");
        module.SetupVoid("registerClipboard", _ => true);
        Render<MudPopoverProvider>();
        var cut = Render<MtCopyButton>(p => p.Add(b => b.Text, "secret").Add(b => b.ResetDelay, TimeSpan.FromMilliseconds(50)));

        // The text to copy is the second argument of registerClipboard.
        Assert.Equal("secret", module.VerifyInvoke("registerClipboard").Arguments[1]);
        // The task is not awaited yet: the copied state is checked while OnCopyResult waits out
        // the 50 ms ResetDelay, and awaiting the task lets the reset happen.
        var copy = cut.InvokeAsync(() => cut.Instance.OnCopyResult(true));
        Assert.Contains("mt-copy-button--copied", cut.Find("span").ClassName);
        Assert.Contains("mud-success-text", cut.Markup);
        await copy;
        Assert.DoesNotContain("--copied", cut.Find("span").ClassName);

        cut.Render(p => p.Add(b => b.Text, ""));
        Assert.True(cut.Find("button").HasAttribute("disabled"));
    }

    [Fact]
    public void ProtectedTextField_toggles_between_masked_and_plain()
    {
        var cut = Render<ProtectedTextField>(p => p.Add(f => f.Value, "pw").Add(f => f.Dense, true));

        Assert.Equal("password", cut.Find("input").GetAttribute("type"));
        // Each click of the adornment button flips the input between type password and type text.
        cut.Find(".mud-input-adornment button").Click();
        Assert.Equal("text", cut.Find("input").GetAttribute("type"));
        cut.Find(".mud-input-adornment button").Click();
        Assert.Equal("password", cut.Find("input").GetAttribute("type"));
    }

    [Fact]
    public void VirtualizeContainer_renders_its_items_once_it_has_a_size()
    {
        MeasureAs(300, 200);
        var cut = Render<VirtualizeContainer<int>>(p => p.Add(c => c.Items, Enumerable.Range(0, 1000).ToList()).Add(c => c.ChildContent, Cell));

        // At a 300 by 200 size the container renders from item 0 but not the whole list of 1000.
        cut.WaitForAssertion(() => Assert.Contains("#0<", cut.Markup));
        Assert.DoesNotContain("#999<", cut.Markup);
    }

    [Fact]
    public async Task MtSelectItems_register_with_their_select_and_leave_it_when_removed()
    {
        Render<MudPopoverProvider>();
        RenderFragment Items(params string[] values) => b =>
        {
            foreach (var v in values)
            {
                b.OpenComponent<MtSelectItem<string>>(0);
                // SetKey ties each MtSelectItem to its value, so dropping red removes that item
                // rather than reusing its component for blue.
                b.SetKey(v);
                b.AddComponentParameter(1, "Value", v);
                b.CloseComponent();
            }
        };
        var cut = Render<MtSelect<string>>(p => p.Add(s => s.ChildContent, Items("red", "blue")));

        // Each MtSelectItem shows up as a MudSelectItem, and after the re-render only the one
        // still present remains.
        Assert.Equal(2, cut.FindComponents<MudSelectItem<string>>().Count);
        cut.Render(p => p.Add(s => s.ChildContent, Items("blue")));
        Assert.Equal("blue", Assert.Single(cut.FindComponents<MudSelectItem<string>>()).Instance.Value);
    }

    [Fact]
    public void MtIconButton_with_a_tooltip_shows_its_symbol_and_runs_OnClick()
    {
        var clicks = 0;
        Render<MudPopoverProvider>();
        var cut = Render<MtIconButton>(p => p.Add(b => b.Icon, Aldania.Framework.AldaniaFrameworkIcons.Add).Add(b => b.Tooltip, "Add").Add(b => b.OnClick, () => clicks++));

        cut.Find("button").Click();

        Assert.Equal(1, clicks);
        // The icon is a Material Symbols ligature, so the button's symbol element holds the text
        // add.
        Assert.Equal("add", cut.Find("button .material-symbols-rounded").TextContent);
    }
}
