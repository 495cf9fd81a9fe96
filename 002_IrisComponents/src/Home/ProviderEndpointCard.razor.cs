/*
 * Renders a card that shows one provider's endpoints in a paged, filterable grid and lets the user
 * open the Messaging page for a chosen endpoint. BuildRenderTree wraps everything in a HomeCard
 * and fills it with RenderHeader, then RenderGrid. The header shows the provider icon and address,
 * plus one chip per active type filter and a clear button. The grid gets its rows from
 * FilterEndpoints on every render. Removing a filter, clearing filters, the per-row send action
 * and a row double-click all hand control back to the parent through callbacks or to
 * HandleSendClicked.
 */
using System.Linq.Expressions;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Home;

public class ProviderEndpointCard : ComponentBase
{
    [Inject]
    protected NavigationManager NavigationManager { get; set; }
    
    /// <summary>
    /// Provider may be null; the header then renders the icon class "icon-" and an empty address.
    /// </summary>
    [Parameter]
    public Provider? Provider { get; set; }
    [Parameter]
    public List<EndpointDetails> Endpoints { get; set; } = [];
    [Parameter]
    public bool Loading { get; set; }
    [Parameter]
    public IReadOnlyCollection<string>? EndpointFilters { get; set; }
    [Parameter]
    public EventCallback<string> FilterRemoved { get; set; }
    [Parameter]
    public EventCallback FiltersCleared { get; set; }
    /// <summary>
    /// Maps a filter string to the chip color passed to IrisChip; filters with no entry fall back
    /// to a plain MudChip.
    /// </summary>
    [Parameter]
    public Dictionary<string, string> FilterToColorLookup { get; set; }
    
    private MudDataGrid<EndpointDetails> _grid { get; set; }

    /// <summary>
    /// The sequence numbers here and in the helpers are fixed literals so Blazor's diff can match
    /// frames between renders; keep them constant and unique within each builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HomeCard>(0);
        builder.AddComponentParameter(1, "Class", "overflow-visible");
        builder.AddComponentParameter(2, "Height", "auto");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            RenderHeader(content);
            RenderGrid(content);
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(4);
        builder.AddComponentParameter(5, "Row", true);
        builder.AddComponentParameter(6, "Class", "pb-4");
        builder.AddComponentParameter(7, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudIcon>(9);
            header.AddComponentParameter(10, "Icon", "icon-" + Provider?.Name);
            header.CloseComponent();

            header.OpenComponent<MudText>(12);
            header.AddComponentParameter(13, "Typo", Typo.h6);
            header.AddComponentParameter(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, Provider?.Address)));
            header.CloseComponent();

            header.OpenComponent<MudSpacer>(17);
            header.CloseComponent();

            // The null-conditional makes a null filter set behave like an empty one, so no chips
            // and no clear button are shown.
            if (EndpointFilters?.Count > 0)
            {
                foreach (var filter in EndpointFilters)
                {
                    RenderFilterChip(header, filter);
                }

                header.OpenComponent<DeleteButton<bool>>(28);
                header.AddComponentParameter(29, "Title", "Clear Filters");
                // Adapts the parameterless FiltersCleared to the button's bool-typed ItemDeleted;
                // the bool value is not used.
                header.AddComponentParameter(30, "ItemDeleted", EventCallback.Factory.Create<bool>(this, FiltersCleared));
                header.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderFilterChip(RenderTreeBuilder builder, string filter)
    {
        // Filters found in the lookup get a colored IrisChip; any other filter gets a
        // default-colored, text-variant MudChip. Both remove the same filter on close.
        if (FilterToColorLookup.ContainsKey(filter))
        {
            builder.OpenComponent<IrisChip>(18);
            builder.AddComponentParameter(19, "Color", FilterToColorLookup[filter]);
            // The lambda captures this iteration's filter, so closing a chip reports its own
            // filter string to the parent.
            builder.AddComponentParameter(20, "OnClose", EventCallback.Factory.Create(this, () => FilterRemoved.InvokeAsync(filter)));
            builder.AddComponentParameter(21, "Text", filter);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudChip<string>>(22);
            builder.AddComponentParameter(23, "Variant", Variant.Text);
            builder.AddComponentParameter(24, "Color", Color.Default);
            builder.AddComponentParameter(25, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => FilterRemoved.InvokeAsync(filter)));
            builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(chip => chip.AddContent(27, filter)));
            builder.CloseComponent();
        }
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<EndpointDetails>>(32);
        // A row click navigates only on a double click; single clicks are ignored in
        // HandleRowClick.
        builder.AddComponentParameter(33, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<EndpointDetails>>(this, HandleRowClick));
        builder.AddComponentParameter(34, "RowsPerPage", 5);
        // The grid receives a freshly filtered list on each render, so a filter change from the
        // parent takes effect as soon as this component re-renders.
        builder.AddComponentParameter(35, "Items", FilterEndpoints(Endpoints));
        builder.AddComponentParameter(36, "Hover", true);
        builder.AddComponentParameter(37, "Dense", true);
        builder.AddComponentParameter(38, "Class", "iris-table");
        builder.AddComponentParameter(39, "Loading", Loading);
        builder.AddComponentParameter(40, "ColumnResizeMode", ResizeMode.Column);
        builder.AddComponentParameter(41, "Columns", (RenderFragment)RenderColumns);
        builder.AddComponentParameter(55, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudDataGridPager<EndpointDetails>>(56);
            pager.CloseComponent();
        }));
        builder.AddComponentParameter(57, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<EndpointDetails, string>>(42);
        builder.AddComponentParameter(43, "Property", (Expression<Func<EndpointDetails, string>>)(x => x.Name));
        builder.AddComponentParameter(44, "Title", "Name");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<EndpointDetails, string>>(46);
        builder.AddComponentParameter(47, "Property", (Expression<Func<EndpointDetails, string>>)(x => x.Type));
        builder.AddComponentParameter(48, "Title", "Type");
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<EndpointDetails>>(50);
        builder.AddComponentParameter(51, "CellClass", "grid-icon-col text-align-right");
        // Each row's actions menu captures that row's item, so Send opens Messaging for the
        // endpoint on that row.
        builder.AddComponentParameter(52, "CellTemplate", (RenderFragment<CellContext<EndpointDetails>>)(context => cell =>
        {
            cell.OpenComponent<GridActionsMenu>(53);
            cell.AddComponentParameter(54, "OnSendClicked", EventCallback.Factory.Create(this, () => HandleSendClicked(context.Item)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fixed-height placeholder shown when the filtered list has no rows, which includes the case
    /// where the filters exclude every endpoint.
    /// </summary>
    private void RenderNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(58);
        builder.AddComponentParameter(59, "Class", "w-100");
        builder.AddComponentParameter(60, "Justify", Justify.Center);
        builder.AddComponentParameter(61, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(62, "Style", "height:245px;");
        builder.AddComponentParameter(63, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(64);
            content.AddComponentParameter(65, "Size", Size.Large);
            content.AddComponentParameter(66, "Icon", IrisIcons.NoEndpoints);
            content.CloseComponent();

            content.OpenComponent<MudText>(68);
            content.AddComponentParameter(69, "ChildContent", (RenderFragment)(text => text.AddContent(70, "No Endpoints")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    private void HandleSendClicked(EndpointDetails endpoint)
    {
        // Name and Address are escaped into the query string, so the Messaging page reads them
        // back exactly as they are. Note that the endpoint's Address, not the provider's name,
        // fills the Provider key.
        NavigationManager.NavigateTo($"/Messaging?Provider={Uri.EscapeDataString(endpoint.Address)}&Endpoint={Uri.EscapeDataString(endpoint.Name)}");
    }

    /// <summary>
    /// Returns the same list instance when no filters are set. Otherwise it keeps endpoints whose
    /// Type matches any filter, ignoring case. For example, with filters ["http", "Queue"], Types
    /// "HTTP" and "queue" are kept, while "Topic" or a null Type is dropped.
    /// </summary>
    private List<EndpointDetails> FilterEndpoints(List<EndpointDetails> e)
    {
        if (EndpointFilters == null) return e;
        if (EndpointFilters?.Count < 1) return e;
        return e.Where(x => EndpointFilters.Any(y => y.Equals(x.Type, StringComparison.OrdinalIgnoreCase))).ToList();
    }

    private void HandleRowClick(DataGridRowClickEventArgs<EndpointDetails> args)
    {
        // Detail is the browser's click count, so only the second click of a double click
        // navigates. A third click reports 3 and does not navigate again.
        if (args.MouseEventArgs.Detail == 2)
        {
            HandleSendClicked(args.Item);
        }
    }
}
