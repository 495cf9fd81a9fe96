using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor.Services;

namespace Aldania.Framework.Components.VirtualizeGrid;

/// <summary>
/// A 2D virtualized grid that only renders visible cells.
/// Supports both horizontal and vertical virtualization for large data sets.
/// </summary>
/// <typeparam name="TItem">The type of items in the grid.</typeparam>
public partial class MFVirtualizeGrid<TItem> : IAsyncDisposable
{
    private const string JsModulePath = "./_content/Aldania.Framework/aldania.js";

    /// <summary>
    /// Number of columns in the grid.
    /// </summary>
    [Parameter]
    public int ColumnCount { get; set; } = 10;

    /// <summary>
    /// Height of each row in pixels.
    /// </summary>
    [Parameter]
    public float RowHeight { get; set; } = 32;

    /// <summary>
    /// Width of each column in pixels.
    /// </summary>
    [Parameter]
    public float ColumnWidth { get; set; } = 120;

    /// <summary>
    /// Number of extra rows/columns to render above/below/left/right of the visible area.
    /// </summary>
    [Parameter]
    public int OverscanCount { get; set; } = 2;

    /// <summary>
    /// The items to lay out in the grid, filled row by row.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public ICollection<TItem> Items { get; set; } = default!;

    /// <summary>
    /// Template used to render each cell.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RenderFragment<TItem> ChildContent { get; set; } = default!;

    /// <summary>
    /// Additional CSS classes for the container.
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Inline styles for the container.
    /// </summary>
    [Parameter]
    public string? Style { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private IResizeObserverFactory ResizeObserverFactory { get; set; } = default!;

    private ElementReference _containerRef;
    private IJSObjectReference? _jsModule;
    private IResizeObserver? _resizeObserver;
    private DotNetObjectReference<MFVirtualizeGrid<TItem>>? _dotNetRef;
    private bool _isInitialized;
    private double _containerWidth;
    private double _containerHeight;
    private double _scrollLeft;
    private double _scrollTop;
    private int _firstVisibleRow;
    private int _lastVisibleRow;
    private int _firstVisibleCol;
    private int _lastVisibleCol;
    private int _scrollSubscriptionId = -1;

    /// <summary>
    /// Rows round up so a partial last row still counts: 25 items in 10 columns give 3 rows.
    /// </summary>
    private int TotalRows => Items == null || ColumnCount <= 0
        ? 0 : (int)Math.Ceiling((double)Items.Count / ColumnCount);

    private IEnumerable<CellInfo> VisibleCells
    {
        get
        {
            if (Items == null || Items.Count == 0 || ColumnCount <= 0)
                yield break;

            // Items must be a collection that can be indexed
            var itemList = Items.ToList();

            // Both ends of the row and column ranges are inclusive.
            for (var row = _firstVisibleRow; row <= _lastVisibleRow; row++)
            {
                for (var col = _firstVisibleCol; col <= _lastVisibleCol; col++)
                {
                    // Items fill row by row, so cell (row 2, col 3) with 10 columns is item 23.
                    // Cells past the end of a short last row have no item and are skipped.
                    var index = row * ColumnCount + col;
                    if (index >= 0 && index < itemList.Count)
                    {
                        yield return new CellInfo(itemList[index], row, col);
                    }
                }
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _dotNetRef = DotNetObjectReference.Create(this);

            _jsModule = await JS.InvokeAsync<IJSObjectReference>("import", JsModulePath);

            // Initialize resize observer
            _resizeObserver = ResizeObserverFactory.Create();
            // The handler is attached before Observe so a resize reported during the first
            // measurement is not lost.
            _resizeObserver.OnResized += OnResized;

            var rect = await _resizeObserver.Observe(_containerRef);
            _containerWidth = rect?.Width ?? 0;
            _containerHeight = rect?.Height ?? 0;

            // Subscribe to 2D scroll events
            _scrollSubscriptionId = await _jsModule.InvokeAsync<int>(
                "subscribeToScroll2D", _containerRef, _dotNetRef);

            // The range needs the measured size, so it is computed before the first real render is
            // asked for.
            UpdateVisibleRange();
            // Cells stay unrendered until the JS module, resize observer and scroll subscription
            // are all set up.
            _isInitialized = true;
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private void OnResized(IDictionary<ElementReference, MudBlazor.Interop.BoundingClientRect?> changes)
    {
        if (changes.TryGetValue(_containerRef, out var bounds))
        {
            // Changes of one pixel or less are ignored so sub-pixel layout jitter does not
            // re-render.
            var widthChanged = Math.Abs(_containerWidth - bounds.Width) > 1;
            var heightChanged = Math.Abs(_containerHeight - bounds.Height) > 1;

            if (widthChanged || heightChanged)
            {
                _containerWidth = bounds.Width;
                _containerHeight = bounds.Height;
                UpdateVisibleRange();
                StateHasChanged();
            }
        }
    }

    /// <summary>
    /// Called from JS when scroll position changes.
    /// </summary>
    [JSInvokable]
    public void OnScrollPositionChanged2D(double scrollLeft, double scrollTop)
    {
        _scrollLeft = scrollLeft;
        _scrollTop = scrollTop;

        var oldFirstRow = _firstVisibleRow;
        var oldFirstCol = _firstVisibleCol;

        UpdateVisibleRange();

        // Only re-render if visible range changed
        if (_firstVisibleRow != oldFirstRow || _firstVisibleCol != oldFirstCol)
        {
            StateHasChanged();
        }
    }

    private void UpdateVisibleRange()
    {
        // Until the container has a size, or with an empty or zero-sized layout, the range
        // collapses to the single cell (0,0).
        if (Items == null || Items.Count == 0 || ColumnCount <= 0 || RowHeight <= 0 || ColumnWidth <= 0
            || _containerWidth <= 0 || _containerHeight <= 0)
        {
            _firstVisibleRow = 0;
            _lastVisibleRow = 0;
            _firstVisibleCol = 0;
            _lastVisibleCol = 0;
            return;
        }

        var totalRows = TotalRows;

        // Calculate vertical visible range
        _firstVisibleRow = Math.Max(0, (int)Math.Floor(_scrollTop / RowHeight) - OverscanCount);
        // The extra row covers a partly scrolled top row and a partly shown bottom row: 100px at
        // 32px rows gives 4 + 1 = 5.
        var visibleRowCount = (int)Math.Ceiling(_containerHeight / RowHeight) + 1;
        // The end is measured from a start that already moved back by the overscan, so overscan is
        // added twice to reach past the view on the far side. It is clamped to the last real row,
        // so an empty grid gives -1 and no rows.
        _lastVisibleRow = Math.Min(totalRows - 1, _firstVisibleRow + visibleRowCount + OverscanCount * 2);

        // Calculate horizontal visible range
        _firstVisibleCol = Math.Max(0, (int)Math.Floor(_scrollLeft / ColumnWidth) - OverscanCount);
        var visibleColCount = (int)Math.Ceiling(_containerWidth / ColumnWidth) + 1;
        _lastVisibleCol = Math.Min(ColumnCount - 1, _firstVisibleCol + visibleColCount + OverscanCount * 2);
    }

    public async ValueTask DisposeAsync()
    {
        if (_resizeObserver is not null)
        {
            _resizeObserver.OnResized -= OnResized;
            await _resizeObserver.DisposeAsync();
        }

        // A subscription id of -1 means subscribing never finished, so there is nothing to remove.
        if (_jsModule is not null && _scrollSubscriptionId >= 0)
        {
            try
            {
                // Errors are swallowed because the JS side may already be gone when the component
                // is disposed.
                await _jsModule.InvokeVoidAsync("unsubscribeFromScroll", _scrollSubscriptionId);
            }
            catch { }
        }

        // The .NET reference is released only after unsubscribing, so JS holds no live callback to
        // a disposed object.
        _dotNetRef?.Dispose();

        if (_jsModule is not null)
            await _jsModule.DisposeAsync();
    }

    private record CellInfo(TItem Item, int Row, int Column);
}
