/*
 * Shows tabs as draggable items in a MudBlazor drop container wrapped in a gray paper, drawing
 * each tab as a link that may carry a badge. Clicking a tab or dropping it into a zone runs it
 * through ActivateInternal. That method clears any other active tab in the target zone and, after
 * a drop, picks a new active tab in the zone the tab left. Items in Items are mutated in place,
 * and the parent learns of drops through DropEventHandled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Shared.DynamicTabs;

public class TabDropContainer : IrisBaseComponent
{
    /// <summary>
    /// Captured at render time and null until the first render, which is why Refresh and
    /// ActivateInternal call it conditionally.
    /// </summary>
    private MudDropContainer<DynamicTabView>? _dropContainer;

    [Parameter] public List<DynamicTabView> Items { get; set; }
    [Parameter] public Func<DynamicTabView, string, bool> ItemsSelector { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public RenderFragment<DynamicTabView> ItemRenderer { get; set; }
    [Parameter] public EventCallback DropEventHandled { get; set; }
    /// <summary>
    /// The default is evaluated per instance, giving each container the prefix plus the first seven
    /// characters of a new GUID.
    /// </summary>
    [Parameter] public string Identifier { get; set; } = "tabdropzone-" + Guid.NewGuid().ToString().Substring(0, 7);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", Class);
        builder.AddComponentParameter(2, "Outlined", false);
        builder.AddComponentParameter(3, "Style", "background:var(--mud-palette-background-gray);height:100%");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudDropContainer<DynamicTabView>>(5);
            paper.AddComponentParameter(6, "Class", "mud-height-full");
            paper.AddComponentParameter(7, "Style", Style);
            paper.AddComponentParameter(8, "Items", Items);
            paper.AddComponentParameter(9, "ItemsSelector", ItemsSelector);
            // Every item gets the same class regardless of zone.
            paper.AddComponentParameter(10, "ItemsClassSelector", new Func<DynamicTabView, string, string>((view, zone) => "p-2"));
            paper.AddComponentParameter(11, "ItemDropped", EventCallback.Factory.Create<MudItemDropInfo<DynamicTabView>>(this, HandleDropEvent));
            paper.AddComponentParameter(12, "ApplyDropClassesOnDragStarted", true);
            paper.AddComponentParameter(13, "CanDropClass", "iris-rainbow-shadow");
            paper.AddComponentParameter(14, "ChildContent", (RenderFragment)(zones => zones.AddContent(15, ChildContent)));
            // Each tab is drawn by RenderTab, which attaches its click handler and optional badge.
            paper.AddComponentParameter(16, "ItemRenderer", (RenderFragment<DynamicTabView>)(context => tab => RenderTab(tab, context)));
            paper.AddComponentReferenceCapture(17, value => _dropContainer = (MudDropContainer<DynamicTabView>)value);
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTab(RenderTreeBuilder builder, DynamicTabView context)
    {
        builder.OpenComponent<MudLink>(0);
        builder.AddComponentParameter(1, "Color", context.IsActive ? MudBlazor.Color.Primary : MudBlazor.Color.Inherit);
        builder.AddComponentParameter(2, "Underline", Underline.None);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemActivated(context)));

        // Only HasValue is checked, so a BadgeCount of zero still shows a badge, while null draws
        // plain text.
        if (context.BadgeCount.HasValue)
        {
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(link =>
            {
                link.OpenComponent<MudBadge>(5);
                link.AddComponentParameter(6, "Origin", Origin.TopRight);
                link.AddComponentParameter(7, "Color", context.IsActive ? MudBlazor.Color.Primary : MudBlazor.Color.Tertiary);
                link.AddComponentParameter(8, "Content", context.BadgeCount);
                link.AddComponentParameter(9, "BadgeClass", context.IsActive ? "boxshadow-primary" : "");
                link.AddComponentParameter(10, "ChildContent", (RenderFragment)(badge => badge.AddContent(11, context.Name)));
                link.CloseComponent();
            }));
        }
        else
        {
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(link => link.AddContent(13, context.Name)));
        }

        builder.CloseComponent();
    }

    protected async Task HandleDropEvent(MudItemDropInfo<DynamicTabView> args)
    {
        // Read before the overwrite below so ActivateInternal can still find the zone the tab
        // left.
        var previousZone = args.Item.AreaIdentifier;
        args.Item.AreaIdentifier = args.DropzoneIdentifier;
        args.Item.AreaIndex = args.IndexInZone;

        // Forced so a tab that was already active stays active after moving instead of being
        // toggled off.
        ActivateInternal(args.Item, true, previousZone);

        if (DropEventHandled.HasDelegate)
        {
            await DropEventHandled.InvokeAsync();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Lets a parent re-sync the drop container after changing Items itself, and does nothing
    /// before the first render.
    /// </summary>
    public void Refresh()
    {
        _dropContainer?.Refresh();
    }

    protected void ActivateInternal(DynamicTabView item, bool forceActive = false, string previousZone = "")
    {
        // Unforced calls on an active tab only toggle it off; both callers here force, so clicks
        // and drops never deactivate the chosen tab.
        if (item.IsActive && !forceActive)
        {
            item.IsActive = false;
            return;
        }

        // Includes the item itself if it is already active in this zone; it is cleared with the
        // rest and set again below.
        var activeInZone = Items.Where(x => x.AreaIdentifier.Equals(item.AreaIdentifier) && x.IsActive);

        foreach (var i in activeInZone)
        {
            i.IsActive = false;
        }

        item.IsActive = true;

        // Example: moving the active tab out of zone A, whose remaining tabs have AreaIndex 0 and
        // 1, leaves A with none active, so the tab at index 1 becomes active. The moved tab is
        // excluded because its AreaIdentifier was already changed.
        if (!string.IsNullOrWhiteSpace(previousZone) && !Items.Any(x => x.AreaIdentifier.Equals(previousZone) && x.IsActive))
        {
            Items
            .Where(x => x.AreaIdentifier.Equals(previousZone))
            .OrderByDescending(x => x.AreaIndex)
            .FirstOrDefault()?.IsActive = true;
        }

        _dropContainer?.Refresh();
        StateHasChanged();
    }

    protected void HandleItemActivated(DynamicTabView item)
    {
        ActivateInternal(item, forceActive: true);
    }
}
