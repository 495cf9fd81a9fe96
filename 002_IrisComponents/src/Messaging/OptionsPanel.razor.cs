/*
 * Shows tabs split between a top and a bottom drop zone inside a splitter, with the arrangement
 * loaded from and saved to a shared LayoutState. The container and both zones receive the same
 * _tabs list. The container's ItemsSelector matches a tab to a zone by comparing the tab's
 * AreaIdentifier with the zone's Identifier. When the container reports a handled drop, the list
 * is sorted by AreaIndex and saved. When LayoutState raises a change, the list is replaced from it
 * and the container is refreshed.
 */
using Iris.Components.Shared;
using Iris.Components.Shared.DynamicTabs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Iris.Components.Messaging
{
    public class OptionsPanel : ComponentBase, IDisposable
    {
        [Inject]
        protected LayoutState LayoutState { get; set; }

        /// <summary>
        /// Captured during rendering and null before that, which is why the refresh calls use ?. on
        /// it.
        /// </summary>
        private TabDropContainer _tabDropContainer;

        /// <summary>
        /// Starts empty so the first render has a list before the layout loads. It is always
        /// replaced with a new list, never mutated in place.
        /// </summary>
        private List<DynamicTabView> _tabs = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabDropContainer>(0);
            builder.AddComponentParameter(1, "Class", "mx-4");
            builder.AddComponentParameter(2, "Style", "max-height:82dvh;");
            builder.AddComponentParameter(3, "Items", _tabs);
            // string.Equals here is an ordinal, case-sensitive match. For example, a tab with
            // AreaIdentifier "top-dropzone" belongs to the zone in Panel1.
            builder.AddComponentParameter(4, "ItemsSelector", new Func<DynamicTabView, string, bool>((view, s) => view.AreaIdentifier.Equals(s)));
            builder.AddComponentParameter(5, "DropEventHandled", EventCallback.Factory.Create(this, UpdateLayoutState));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<IrisSplitter>(7);
                container.AddComponentParameter(8, "Class", "mud-height-full");
                // BuildDropZonePanel uses sequences from its base up to base+10. Bases 10 and 22
                // therefore give the ranges 10–20 and 22–32, which overlap neither sequence 21 nor
                // 33.
                container.AddAttribute(9, "Panel1", (RenderFragment)(panel => BuildDropZonePanel(panel, 10, "top-dropzone")));
                container.AddAttribute(21, "Panel2", (RenderFragment)(panel => BuildDropZonePanel(panel, 22, "bottom-dropzone")));
                container.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(33, value => _tabDropContainer = (TabDropContainer)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one panel: a padded div holding a card that contains a TabDropZone with the given
        /// identifier.
        /// </summary>
        private void BuildDropZonePanel(RenderTreeBuilder panel, int sequence, string identifier)
        {
            panel.OpenElement(sequence, "div");
            panel.AddAttribute(sequence + 1, "class", "pr-4 py-4 mud-height-full");
            panel.OpenComponent<IrisCard>(sequence + 2);
            panel.AddComponentParameter(sequence + 3, "Height", "100%");
            panel.AddComponentParameter(sequence + 4, "Class", "flex-grow-1");
            panel.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<TabDropZone>(sequence + 6);
                card.AddComponentParameter(sequence + 7, "Class", "flex-grow-1 mt-4 pa-2");
                card.AddComponentParameter(sequence + 8, "Style", "height:86%");
                card.AddComponentParameter(sequence + 9, "Identifier", identifier);
                card.AddComponentParameter(sequence + 10, "Items", _tabs);
                card.CloseComponent();
            }));
            panel.CloseComponent();
            panel.CloseElement();
        }

        /// <summary>
        /// Reassigns _tabs to a new sorted list, so the indices 2, 0, 1 are saved in the order 0,
        /// 1, 2.
        /// </summary>
        protected async Task UpdateLayoutState()
        {
            if (_tabs is not null)
            {
                _tabs = _tabs.OrderBy(x => x.AreaIndex).ToList();
                await LayoutState.SaveLayoutAsync(_tabs);
            }
        }

        protected override void OnInitialized()
        {
            // Subscribing here, before the async load starts, means a change raised while the
            // layout is loading still reaches RefreshTabs.
            LayoutState.LayoutStateChanged += RefreshTabs;
        }

        protected override async Task OnInitializedAsync()
        {
            // Re-renders explicitly with the loaded list, and refreshes the container only if it
            // has already been captured.
            _tabs = await LayoutState.GetLayoutAsync();
            _tabDropContainer?.Refresh();
            StateHasChanged();
        }
        protected void RefreshTabs()
        {
            // Takes LayoutState.Layout as it is, replacing the local list rather than merging into
            // it.
            _tabs = LayoutState.Layout;
            _tabDropContainer?.Refresh();
            StateHasChanged();
        }

        /// <summary>
        /// Unsubscribing stops the shared LayoutState from holding this component and calling
        /// RefreshTabs after it is disposed.
        /// </summary>
        public void Dispose()
        {
            LayoutState.LayoutStateChanged -= RefreshTabs;
        }
    }
}
