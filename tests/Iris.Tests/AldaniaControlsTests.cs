using Aldania.Framework.Components.HoverStack;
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
        cut.InvokeAsync(() => cut.Instance.SelectTab("two"));
        Assert.Contains("panel Two", cut.Markup);
    }

    [Fact]
    public void VirtualizeGrid_renders_the_cells_in_view_after_a_scroll_callback()
    {
        MeasureAs(240, 64);
        var cut = Render<MFVirtualizeGrid<int>>(p => p
            .Add(g => g.Items, Enumerable.Range(0, 10_000).ToList())
            .Add(g => g.ColumnCount, 100).Add(g => g.ColumnWidth, 120).Add(g => g.RowHeight, 32).Add(g => g.OverscanCount, 0)
            .Add(g => g.ChildContent, Cell));

        cut.WaitForAssertion(() => Assert.Contains("#0<", cut.Markup));
        Assert.DoesNotContain("#1010<", cut.Markup);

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

        cut.InvokeAsync(() => cut.Instance.OnScrollPositionChanged(1200));

        Assert.Contains("#10<", cut.Markup);
        Assert.DoesNotContain("#0<", cut.Markup);
    }

    [Fact]
    public void NotificationBar_shows_each_line_and_an_error_countdown_of_5500ms()
    {
        var cut = Render<AldaniaNotificationBar>(p => p
            .Add(n => n.Message, $"first{Environment.NewLine}second").Add(n => n.Severity, Severity.Error));

        Assert.Equal(2, cut.FindAll(".mud-error-text").Count);
        Assert.Contains("--countdown-duration: 5500ms", cut.Find(".aldania-progress-countdown").GetAttribute("style"));
    }

    [Fact]
    public void ExternalLink_opens_its_link_through_the_link_service()
    {
        var cut = Render<ExternalLink>(p => p.Add(l => l.Link, "https://example.org/docs").AddChildContent("docs"));

        cut.Find("a").Click();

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

        nav.NavigateTo("/tools/a");
        Assert.Contains("active", cut.Find("a").ClassName);
        nav.NavigateTo("/toolsx");
        Assert.DoesNotContain("active", cut.Find("a").ClassName);
    }
}
