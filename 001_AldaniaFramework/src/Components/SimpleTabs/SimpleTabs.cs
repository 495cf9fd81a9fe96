/*
 * Hosts a tab bar and a content area for Tab children, which find this instance through a cascaded
 * value and register themselves with AddTab and RemoveTab. Registration order is display order,
 * and each tab's IsActive flag, changed through SelectTab, RemoveTab and the first-render default,
 * decides which panel shows. After rendering, a resize observer measures the tab bar's width.
 * Below CompactBreakpoint the bar collapses to a link for the active tab plus a menu listing every
 * tab. Resize events arrive through HandleResize, and DisposeAsync detaches that handler and stops
 * observing.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Interop;
using MudBlazor.Services;

namespace Aldania.Framework.Components.SimpleTabs;

public class SimpleTabs : MudComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Filled in when the bar's wrapper div renders; its Id stays null until then, which the resize
    /// logic uses to wait for the element.
    /// </summary>
    private ElementReference _tabBarRef;

    [Inject] private IResizeObserver ResizeObserver { get; set; } = null!;

    [Parameter] public required RenderFragment ChildContent { get; set; }

    [Parameter] public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// Compared against the measured width of the tab bar wrapper.
    /// </summary>
    [Parameter] public int CompactBreakpoint { get; set; } = 400;

    [Parameter] public string WrapperClass { get; set; } = "mx-4";

    [Parameter] public string ContentClass { get; set; } = "";

    [Parameter] public bool Gutters { get; set; } = true;

    /// <summary>
    /// When <c>true</c>, every tab's panel is rendered up-front and simply
    /// toggled with CSS visibility (<c>d-none</c>) when selected. This keeps
    /// each panel's contents alive across tab switches instead of being torn
    /// down and rebuilt. When <c>false</c> (the default), only the active
    /// panel is rendered.
    /// </summary>
    [Parameter] public bool KeepPanelsAlive { get; set; } = false;

    /// <summary>
    /// Holds tab instances in registration order; this order drives both the bar and the panels.
    /// </summary>
    private List<Tab> _tabs = [];
    private bool _isCompactMode;
    /// <summary>
    /// Last measured width. A value of 0 means nothing has been measured yet, which keeps the full
    /// layout.
    /// </summary>
    private double _containerWidth;
    /// <summary>
    /// Ensures the resize handler is subscribed and the element observed only once across renders.
    /// </summary>
    private bool _isObserving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // ChildContent is rendered only inside the cascade so each Tab receives this instance as
        // Parent and registers. Tab draws nothing itself; panels are drawn below from the
        // collected list.
        builder.OpenComponent<CascadingValue<SimpleTabs>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "ChildContent", ChildContent);
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, "Class", "mud-width-full mud-height-full");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenElement(0, "div");
            layout.AddAttribute(1, "class", WrapperClass);
            layout.AddElementReferenceCapture(2, reference => _tabBarRef = reference);
            layout.OpenComponent<MudStack>(3);
            layout.AddComponentParameter(4, "Row", true);
            layout.AddComponentParameter(5, "Justify", Justify.Center);
            // The component's own Class and Style go to the inner bar stack, not to the outer
            // layout.
            layout.AddComponentParameter(6, "Class", $"pa-1 align-text-center rounded {GetBorderClass(Color)} {Class}");
            layout.AddComponentParameter(7, "Spacing", 0);
            layout.AddComponentParameter(8, "AlignItems", AlignItems.Center);
            layout.AddComponentParameter(9, "Style", Style);
            layout.AddComponentParameter(10, "ChildContent", (RenderFragment)RenderTabBar);
            layout.CloseComponent();
            layout.CloseElement();

            layout.OpenElement(11, "div");
            layout.AddAttribute(12, "class", ContentContainerClass);
            if (KeepPanelsAlive)
            {
                // Render every panel up-front and toggle visibility with
                // CSS only; inactive panels are never destroyed.
                foreach (var tab in _tabs)
                {
                    layout.OpenElement(13, "div");
                    // Keying each wrapper by its Tab instance keeps a panel's DOM and component
                    // state tied to that tab when tabs are added or removed, instead of being
                    // matched by position.
                    layout.SetKey(tab);
                    layout.AddAttribute(14, "class", tab.IsActive ? "mud-height-full" : "mud-height-full d-none");
                    layout.AddContent(15, tab.ChildContent);
                    layout.CloseElement();
                }
            }
            else
            {
                // Until a tab is active (before the first-render default runs), no panel is drawn.
                foreach (var tab in _tabs.Where(t => t.IsActive))
                {
                    layout.AddContent(16, tab.ChildContent);
                }
            }
            layout.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderTabBar(RenderTreeBuilder bar)
    {
        // Compact layout shows the active tab's link and a menu, then returns so the full list is
        // skipped.
        if (_isCompactMode)
        {
            var activeTab = _tabs.FirstOrDefault(t => t.IsActive);
            if (activeTab != null)
            {
                bar.OpenComponent<MudLink>(0);
                bar.AddComponentParameter(1, "Class", $"flex-grow-1 rounded {GetBackgroundClass(Color)}");
                bar.AddComponentParameter(2, "Color", Color);
                // Clicking the active tab selects it again, which only triggers a re-render.
                bar.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTab(activeTab)));
                bar.AddComponentParameter(4, "ChildContent", RenderTabLabel(activeTab, Color));
                bar.CloseComponent();
            }

            bar.OpenComponent<MudMenu>(5);
            bar.AddComponentParameter(6, "Icon", AldaniaFrameworkIcons.MoreVert);
            bar.AddComponentParameter(7, "Size", Size.Small);
            bar.AddComponentParameter(8, "Dense", true);
            bar.AddComponentParameter(9, "AnchorOrigin", Origin.BottomRight);
            bar.AddComponentParameter(10, "TransformOrigin", Origin.TopRight);
            bar.AddComponentParameter(11, "ChildContent", (RenderFragment)(menu =>
            {
                foreach (var tab in _tabs)
                {
                    menu.OpenComponent<MudMenuItem>(0);
                    menu.AddComponentParameter(1, "Icon", tab.Icon);
                    menu.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTab(tab)));
                    // The active tab is disabled in the menu, since selecting it would change
                    // nothing.
                    menu.AddComponentParameter(3, "Disabled", tab.IsActive);
                    menu.AddComponentParameter(4, "ChildContent", (RenderFragment)(item => item.AddContent(0, tab.Name)));
                    menu.CloseComponent();
                }
            }));
            bar.CloseComponent();
            return;
        }

        foreach (var tab in _tabs)
        {
            // Inactive tabs use the default color, so only the active link and its icon carry the
            // accent color.
            var tabColor = tab.IsActive ? Color : Color.Default;

            bar.OpenComponent<MudLink>(12);
            bar.AddComponentParameter(13, "Class", $"flex-grow-1 rounded{(tab.IsActive ? $" {GetBackgroundClass(Color)}" : "")}");
            bar.AddComponentParameter(14, "Color", tabColor);
            bar.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTab(tab)));
            bar.AddComponentParameter(16, "ChildContent", RenderTabLabel(tab, tabColor));
            bar.CloseComponent();
        }
    }

    /// <summary>
    /// Builds a row holding an optional icon and the tab name; the icon is drawn only when its
    /// value is not blank.
    /// </summary>
    private static RenderFragment RenderTabLabel(Tab tab, Color iconColor) => label =>
    {
        label.OpenComponent<MudStack>(0);
        label.AddComponentParameter(1, "Row", true);
        label.AddComponentParameter(2, "Spacing", 2);
        label.AddComponentParameter(3, "AlignItems", AlignItems.Center);
        label.AddComponentParameter(4, "Justify", Justify.Center);
        label.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
        {
            if (!string.IsNullOrWhiteSpace(tab.Icon))
            {
                content.OpenComponent<MudIcon>(0);
                content.AddComponentParameter(1, "Icon", tab.Icon);
                content.AddComponentParameter(2, "Color", iconColor);
                content.CloseComponent();
            }

            content.AddContent(3, tab.Name);
        }));
        label.CloseComponent();
    };

    /// <summary>
    /// Example: with Gutters true and ContentClass empty, this yields "mud-height-full
    /// mud-width-full px-4 " with a trailing space.
    /// </summary>
    private string ContentContainerClass => $"mud-height-full mud-width-full{(Gutters ? " px-4" : "")} {ContentClass}";

    protected override void OnInitialized()
    {
        _tabs.Clear();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // By the first OnAfterRenderAsync, the Tab children have initialized and registered. If
        // none is active, the first is activated and a second render shows its panel.
        if (firstRender && _tabs.Count > 0)
        {
            if (!_tabs.Any(t => t.IsActive))
            {
                _tabs[0].IsActive = true;
                StateHasChanged();
            }
        }

        // Observe resize once the tab bar element is available
        if (!_isObserving && _tabBarRef.Id != null)
        {
            // The flag is set before the awaits, so a render during them cannot subscribe the
            // handler twice.
            _isObserving = true;
            ResizeObserver.OnResized += HandleResize;
            // Observe returns the element's initial size. If it returns null, no width is recorded
            // and the full layout stays until a resize event arrives.
            var rect = await ResizeObserver.Observe(_tabBarRef);
            if (rect != null)
            {
                _containerWidth = rect.Width;
                EvaluateCompactMode();
                // InvokeAsync runs the re-render on the component's dispatcher after the awaited
                // interop call.
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    private void HandleResize(IDictionary<ElementReference, BoundingClientRect> changes)
    {
        // Changes of 10 px or less are ignored. With the default breakpoint of 400, going from 395
        // to 402 keeps the current layout, while going from 380 to 420 switches to the full
        // layout.
        if (_tabBarRef.Id != null &&
            changes.TryGetValue(_tabBarRef, out var rect) &&
            Math.Abs(rect.Width - _containerWidth) > 10)
        {
            _containerWidth = rect.Width;
            EvaluateCompactMode();
            // The resize event is raised from an observer callback, so the re-render is marshalled
            // through InvokeAsync and not awaited.
            _ = InvokeAsync(StateHasChanged);
        }
    }

    private void EvaluateCompactMode()
    {
        // Example: with a breakpoint of 400, a width of 350 is compact, 400 is not, and 0
        // (unmeasured) is not.
        var shouldBeCompact = _containerWidth > 0 && _containerWidth < CompactBreakpoint;

        if (_isCompactMode != shouldBeCompact)
        {
            _isCompactMode = shouldBeCompact;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The handler is detached first. Unobserve is called only when the element was actually
        // captured.
        ResizeObserver.OnResized -= HandleResize;

        if (_tabBarRef.Id != null)
        {
            await ResizeObserver.Unobserve(_tabBarRef);
        }
    }

    internal void AddTab(Tab tab)
    {
        // Duplicate registrations are ignored; Contains compares by reference because Tab does not
        // override Equals.
        if (!_tabs.Contains(tab))
        {
            _tabs.Add(tab);
            StateHasChanged();
        }
    }

    internal void RemoveTab(Tab tab)
    {
        if (_tabs.Contains(tab))
        {
            _tabs.Remove(tab);
            // Removing the active tab activates the first remaining one, so a panel stays visible
            // while any tab is left.
            if (tab.IsActive && _tabs.Count > 0)
            {
                _tabs[0].IsActive = true;
            }

            StateHasChanged();
        }
    }

    public void SelectTab(string tabName)
    {
        // The lookup uses a case-sensitive ordinal string comparison. With duplicate names, the
        // first match wins; an unknown name leaves the selection unchanged.
        var tab = _tabs.FirstOrDefault(x => x.Name.Equals(tabName));

        if (tab is null)
        {
            return;
        }
        
        SelectTab(tab);
    }
    
    private void SelectTab(Tab tab)
    {
        foreach (var item in _tabs)
        {
            // Exactly the given tab becomes active and every other tab is cleared in the same
            // pass.
            item.IsActive = item == tab;
        }

        StateHasChanged();
    }

    private string GetBorderClass(Color color)
    {
        // Any other Color, such as Default, falls back to the primary border.
        return color switch
        {
            Color.Primary => "border-primary-1",
            Color.Secondary => "border-secondary-1",
            Color.Tertiary => "border-tertiary-1",
            Color.Info => "border-info-1",
            Color.Success => "border-success-1",
            Color.Warning => "border-warning-1",
            Color.Error => "border-error-1",
            _ => "border-primary-1"
        };
    }

    private string GetBackgroundClass(Color color)
    {
        // Uses the same mapping as GetBorderClass; unmatched colors fall back to the primary
        // background.
        return color switch
        {
            Color.Primary => "bg-primary-50",
            Color.Secondary => "bg-secondary-50",
            Color.Tertiary => "bg-tertiary-50",
            Color.Info => "bg-info-50",
            Color.Success => "bg-success-50",
            Color.Warning => "bg-warning-50",
            Color.Error => "bg-error-50",
            _ => "bg-primary-50"
        };
    }
}
