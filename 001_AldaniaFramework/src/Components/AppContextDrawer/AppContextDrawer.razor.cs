/*
 * Hosts a Blazor side drawer that keeps a list of registered panel items, tracks which one is
 * active, and reports open state and active panel id to the parent through two-way bound
 * parameters. Panel items join through RegisterPanelItem and leave through their Disposed event.
 * Single clicks open, switch or close panels, and double clicks close the drawer and navigate to
 * the item's route. ActivatePanel messages from the message bus reuse the click path. When
 * EnableResizer is set, a JavaScript resizer is attached after the first render, and DisposeAsync
 * removes it along with every subscription.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Aldania.Framework.Components.AppContextDrawer.Commands;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Plugins;
using Aldania.Framework.Utilities;

namespace Aldania.Framework.Components.AppContextDrawer;

public partial class AppContextDrawer : ComponentBase, IAsyncDisposable, IConsumer<ActivatePanel>
{
    [Parameter] public RenderFragment IconBarHeader { get; set; }
    [Parameter] public RenderFragment PanelNavContent { get; set; }
    [Parameter] public RenderFragment PanelFooterContent { get; set; }
    [Parameter] public bool IsOpen { get; set; }
    [Parameter] public EventCallback<bool> IsOpenChanged { get; set; }
    /// <summary>
    /// May name a panel that has not registered yet; RegisterPanelItem makes a matching item active
    /// when it arrives.
    /// </summary>
    [Parameter] public string ActivePanelId { get; set; }
    [Parameter] public EventCallback<string> ActivePanelIdChanged { get; set; }
    [Parameter] public string CloseIcon { get; set; } = AldaniaFrameworkIcons.Close;
    [Parameter] public string HeaderClass { get; set; }
    [Parameter] public int? HeaderSpacing { get; set; }
    [Parameter] public string ContentClass { get; set; } = "pa-4";
    [Parameter] public int ContentSpacing { get; set; } = 3;
    [Parameter] public RenderFragment EmptyContent { get; set; }
    [Parameter] public Color ItemColor { get; set; } = Color.Surface;
    [Parameter] public Color TooltipColor { get; set; } = Color.Primary;
    [Parameter] public bool FullWidthItems { get; set; }
    [Parameter] public bool EnableResizer { get; set; } = true;
    /// <summary>
    /// MinWidth and MaxWidth reach the resizer only on the first render, so later changes to them
    /// are not applied.
    /// </summary>
    [Parameter] public int MinWidth { get; set; } = 200;
    [Parameter] public int MaxWidth { get; set; } = 600;
    [Parameter] public bool ShowPluginPanels { get; set; } = true;
    [Parameter] public string Class { get; set; }
    [Parameter] public string Style { get; set; }

    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private NavigationManager Nav { get; set; }
    [Inject] private PluginState PluginState { get; set; }
    [Inject] private IMessageBus MessageBus { get; set; }

    private string ContentStackClass => Css.Merge(ContentClass, "w-100 h-100");
    private string HeaderRowClass => Css.Merge("w-100", HeaderClass);
    /// <summary>
    /// An explicit HeaderSpacing drops the icon's right margin class.
    /// </summary>
    private string HeaderIconClass => HeaderSpacing.HasValue ? null : "mr-2";

    /// <summary>
    /// Items may share an Id; FindPanel returns the one registered last.
    /// </summary>
    private readonly List<ContextPanelItem> _panels = new();
    private ContextPanelItem _activeItem;
    /// <summary>
    /// Set when registration picks the active item, so OnAfterRenderAsync requests one more render
    /// to show it.
    /// </summary>
    private bool _activeItemNeedsRender;
    /// <summary>
    /// Id of an active panel that was disposed with no same-id replacement, held until after the
    /// next render clears ActivePanelId.
    /// </summary>
    private string _removedPanelId;
    private bool _disposed;
    private IJSObjectReference _jsModule;
    /// <summary>
    /// Built once in OnInitialized so each render passes the same callback instances.
    /// </summary>
    private EventCallback<ContextPanelItem> _onPanelItemClicked;
    private EventCallback<ContextPanelItem> _onPanelItemDoubleClicked;
    private ContextPanelItemAppearance _itemAppearance = ContextPanelItemAppearance.Default;

    protected override void OnInitialized()
    {
        _onPanelItemClicked = EventCallback.Factory.Create<ContextPanelItem>(this, HandlePanelItemClicked);
        _onPanelItemDoubleClicked = EventCallback.Factory.Create<ContextPanelItem>(this, HandlePanelItemDoubleClicked);
        if (PluginState != null)
        {
            PluginState.StateChanged += OnPluginStateChanged;
        }
        MessageBus?.Subscribe<ActivatePanel>(this);
    }

    protected override void OnParametersSet()
    {
        var appearance = new ContextPanelItemAppearance(FullWidthItems, ItemColor, TooltipColor);
        // The field is replaced only when != reports a difference from the previous appearance.
        if (appearance != _itemAppearance)
        {
            _itemAppearance = appearance;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && EnableResizer)
        {
            await InitializeResizer();
        }

        // RegisterPanelItem may set the active item after this component rendered, so one extra
        // render is needed to show it.
        if (_activeItemNeedsRender)
        {
            _activeItemNeedsRender = false;
            StateHasChanged();
        }

        if (_removedPanelId is { } removedId)
        {
            _removedPanelId = null;
            // ActivePanelId is cleared only if the parent still holds the removed id and no
            // replacement panel took over in the meantime.
            if (ActivePanelId == removedId && _activeItem == null)
            {
                await SetActivePanelId(null);
            }
        }
    }

    private async Task InitializeResizer()
    {
        try
        {
            // Any import or setup failure is swallowed, leaving the drawer without a resizer; a
            // module imported before a failed setup call is still torn down in DisposeAsync.
            _jsModule = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Aldania.Framework/aldania.js");
            await _jsModule.InvokeVoidAsync("initializeDrawerResizer", ".app-context-resizer", ".mud-drawer", MinWidth, MaxWidth);
        }
        catch
        {
        }
    }

    private ContextPanelItem FindPanel(string id) =>
        _panels.FindLast(p => p.Id == id);

    private void RegisterPanelItem(ContextPanelItem item)
    {
        _panels.Add(item);
        item.Disposed += HandlePanelItemDisposed;

        // Only a matching item that registers while no item is active is selected.
        if (_activeItem == null && item.Id == ActivePanelId)
        {
            _activeItem = item;
            _activeItemNeedsRender = true;
        }
    }

    private void HandlePanelItemDisposed(ContextPanelItem item)
    {
        item.Disposed -= HandlePanelItemDisposed;
        _panels.Remove(item);

        // During teardown, or for an item that is not active, removal from the list is all that
        // happens.
        if (_disposed || _activeItem != item)
        {
            return;
        }

        // Falls back to another registered item with the same Id, so a replacement registered
        // before the old item disposes keeps the panel open.
        _activeItem = FindPanel(item.Id);
        if (_activeItem == null)
        {
            _removedPanelId = item.Id;
        }
        // Dispatches the render through the component's InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Three cases: drawer closed opens it on the item; open on the same Id closes it; open on
    /// another Id switches, so with "a" active, clicking "b" leaves the drawer open on "b".
    /// </summary>
    private async Task HandlePanelItemClicked(ContextPanelItem item)
    {
        if (!IsOpen)
        {
            // _activeItem is set before the callbacks run, so a parent render during them already
            // sees the new item.
            _activeItem = item;
            await SetIsOpen(true);
            await SetActivePanelId(item.Id);
        }
        else if (_activeItem?.Id == item.Id)
        {
            _activeItem = null;
            await SetIsOpen(false);
            await SetActivePanelId(null);
        }
        else
        {
            _activeItem = item;
            await SetActivePanelId(item.Id);
        }

        StateHasChanged();
    }

    private async Task HandlePanelItemDoubleClicked(ContextPanelItem item)
    {
        // Items without a route, or already on their exact route, ignore the double click.
        if (string.IsNullOrWhiteSpace(item.RoutePrefix) || item.IsOnExactRoute)
        {
            return;
        }

        _activeItem = null;
        await SetIsOpen(false);
        await SetActivePanelId(null);
        StateHasChanged();
        // Leading slashes are trimmed and one is added back, so "orders" and "/orders" both
        // navigate to "/orders".
        Nav.NavigateTo("/" + item.RoutePrefix.TrimStart('/'), forceLoad: false, replace: false);
    }

    private async Task ClosePanel()
    {
        _activeItem = null;
        await SetIsOpen(false);
        await SetActivePanelId(null);
        StateHasChanged();
    }

    private async Task SetIsOpen(bool value)
    {
        // The parent is notified only on a real change, which avoids redundant callback round
        // trips.
        if (IsOpen != value)
        {
            IsOpen = value;
            await IsOpenChanged.InvokeAsync(value);
        }
    }

    private async Task SetActivePanelId(string value)
    {
        if (ActivePanelId != value)
        {
            ActivePanelId = value;
            await ActivePanelIdChanged.InvokeAsync(value);
        }
    }

    private void OnPluginStateChanged(object sender, EventArgs e)
    {
        InvokeAsync(StateHasChanged);
    }

    public Task Consume(ActivatePanel message)
    {
        // Skips a panel already open and active, because the click path would close it.
        return InvokeAsync(async () =>
        {
            var panel = FindPanel(message.PanelId);
            if (panel != null && !IsOnScreen(panel))
            {
                await HandlePanelItemClicked(panel);
            }
        });
    }

    private bool IsOnScreen(ContextPanelItem panel)
    {
        return IsOpen && _activeItem?.Id == panel.Id;
    }

    private string GetRootClass()
    {
        var classes = new List<string>
        {
            "app-context-drawer",
            "mud-width-full",
            "mud-height-full"
        };

        if (!string.IsNullOrWhiteSpace(Class))
        {
            classes.Add(Class);
        }

        return string.Join(" ", classes);
    }

    private string GetContentClass()
    {
        if (!IsOpen)
        {
            // The hidden class and zero width keep content collapsed rather than removing it from
            // the render tree.
            return "app-context-content app-context-content-hidden";
        }

        return "app-context-content";
    }

    private string GetContentStyle()
    {
        if (!IsOpen)
        {
            return "width:0px;";
        }

        return "";
    }

    private string GetResizerClass()
    {
        if (!IsOpen)
        {
            return "app-context-resizer app-context-resizer-hidden";
        }

        return "app-context-resizer";
    }

    public async ValueTask DisposeAsync()
    {
        // Set first so HandlePanelItemDisposed returns early for any item disposal that still
        // reaches it.
        _disposed = true;

        foreach (var panel in _panels)
        {
            panel.Disposed -= HandlePanelItemDisposed;
        }
        _panels.Clear();

        if (PluginState != null)
        {
            PluginState.StateChanged -= OnPluginStateChanged;
        }
        MessageBus?.Unsubscribe<ActivatePanel>(this);
        if (_jsModule != null)
        {
            try
            {
                // JavaScript failures during teardown are ignored; the finally block still drops
                // the module reference.
                await _jsModule.InvokeVoidAsync("teardownDrawerResizer");
                await _jsModule.DisposeAsync();
            }
            catch
            {
            }
            finally
            {
                _jsModule = null;
            }
        }
    }
}
