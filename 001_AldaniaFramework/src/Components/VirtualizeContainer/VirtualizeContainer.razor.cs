using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Aldania.Framework.Components.Enums;
using MudBlazor.Services;

namespace Aldania.Framework.Components.VirtualizeContainer;

/// <summary>
/// A virtualized container that renders its items once it has a measurable size.
/// </summary>
/// <typeparam name="TItem">The type of items to virtualize.</typeparam>
public partial class VirtualizeContainer<TItem>
{
    /// <summary>
    /// The items to virtualize.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public ICollection<TItem> Items { get; set; } = default!;

    /// <summary>
    /// Template used to render each item.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RenderFragment<TItem> ChildContent { get; set; } = default!;

    /// <summary>
    /// Direction in which the items are laid out.
    /// </summary>
    [Parameter]
    public Orientation Orientation { get; set; }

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

    /// <summary>
    /// Size of each item in pixels. Required for virtualization.
    /// </summary>
    [Parameter]
    public float ItemSize { get; set; } = 32;

    /// <summary>
    /// Number of extra items to render above/below the visible area.
    /// </summary>
    [Parameter]
    public int OverscanCount { get; set; } = 3;

    /// <summary>
    /// The observer measures the container so the inner Virtualize is rendered only once it has a
    /// size.
    /// </summary>
    [Inject]
    private IResizeObserverFactory ResizeObserverFactory { get; set; } = default!;

    /// <summary>
    /// Any orientation other than Horizontal is treated as vertical, and height is measured.
    /// </summary>
    private bool IsHorizontal => Orientation == Orientation.Horizontal;

    /// <summary>
    /// The orientation modifier class comes before the caller's classes. A null Class leaves only a
    /// trailing space.
    /// </summary>
    private string ContainerClass => IsHorizontal
        ? "mf-virtualize-container mf-virtualize-container--horizontal " + Class
        : "mf-virtualize-container mf-virtualize-container--vertical " + Class;
}
