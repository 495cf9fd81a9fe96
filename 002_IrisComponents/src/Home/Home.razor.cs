/*
 * Home page at the root route that draws a four-card dashboard by hand in a render tree. The cards
 * are the current connection carousel, an endpoint bar chart, a connection doughnut and a details
 * card for the selected connection's endpoints. After the first render it initializes the host,
 * then loads supported providers, active providers and endpoints from the broker service, hiding a
 * splash screen via JavaScript before the endpoint fetch. Each card draws a loader while the field
 * it depends on is null, and the endpoint charts also do so during a reload. Selecting a
 * connection in the carousel or doughnut, or adding one through the dialog, all go through
 * SwitchActiveConnection, which updates _activeProvider and moves the carousel through its
 * captured reference.
 */
using Iris.Components.Brokers;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Infrastructure.Initialization;
using Microsoft.JSInterop;

namespace Iris.Components.Home
{
    /// <summary>
    /// Serves the root URL; Identifier gives the page the key "Home" for the IrisPageBase base
    /// class.
    /// </summary>
    [Microsoft.AspNetCore.Components.Route("/")]
    public class Home : IrisPageBase
    {
        /// <summary>
        /// Source of all data on the page: endpoints, active providers, supported providers, and
        /// the server-side refresh used by both refresh buttons.
        /// </summary>
        [Inject] public IBrokerService BrokerClient { get; set; }
        
        [Inject] public IDialogService DialogService { get; set; }
        
        /// <summary>
        /// Awaited on first render before any broker call is made.
        /// </summary>
        [Inject] public IAsyncInitializationHost InitializationHost { get; set; }
        
        /// <summary>
        /// Used here only to hide the splash screen after the providers have loaded.
        /// </summary>
        [Inject] public IJSRuntime JS { get; set; }
        
        /// <summary>
        /// Null until the first endpoint load finishes, which keeps the details card and both
        /// charts on their loaders; a successful add appends the new connection's endpoints here.
        /// </summary>
        private List<EndpointDetails>? _endpoints { get; set; }
        
        /// <summary>
        /// Handed to the add-connection dialog; it is still null if the dialog opens before this
        /// load completes.
        /// </summary>
        private List<SupportedProvider>? _supportedProviders { get; set; }
        
        /// <summary>
        /// Null draws the carousel loader, and an empty list draws the "No Active Connection"
        /// state. Newly added connections are appended so the carousel can move to them.
        /// </summary>
        private List<Provider>? _activeProviders { get; set; }

        /// <summary>
        /// Current selection; its Address positions the carousel, highlights the doughnut slice, is
        /// sent to the bar chart and filters the details card.
        /// </summary>
        private Provider? _activeProvider;
        
        public override string Identifier => "Home";
        
        /// <summary>
        /// Passed to the bar chart as FilterSelectedProvider; when true, SwitchActiveConnection
        /// also refreshes the bar chart after each switch.
        /// </summary>
        protected bool FilterEndpointsByActiveProvider { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position, so Blazor's diff can
        /// match frames across renders; every branch of each if/else uses its own numbers, so a
        /// loader and its chart are never confused.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Home")));
            builder.CloseComponent();

            // The outer column scrolls on its own, capped at the viewport height minus 38px.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-column gap-4 pa-4");
            builder.AddAttribute(6, "style", "overflow-y:auto;max-height:calc(100dvh - 38px);");
            builder.OpenComponent<MudGrid>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
            {
                // The first three items span all 12 columns on small screens and 4 on large ones,
                // so they sit three to a row there.
                grid.OpenComponent<MudItem>(9);
                grid.AddComponentParameter(10, "xs", 12);
                grid.AddComponentParameter(11, "lg", 4);
                grid.AddAttribute(12, "ChildContent", (RenderFragment)(connectionItem =>
                {
                    connectionItem.OpenComponent<HomeCard>(13);
                    connectionItem.AddAttribute(14, "ChildContent", (RenderFragment)(connectionCard =>
                    {
                        connectionCard.OpenComponent<MudStack>(15);
                        connectionCard.AddComponentParameter(16, "Row", true);
                        connectionCard.AddComponentParameter(17, "Class", "pb-2");
                        connectionCard.AddAttribute(18, "ChildContent", (RenderFragment)(connectionHeader =>
                        {
                            connectionHeader.OpenComponent<MudIcon>(19);
                            connectionHeader.AddComponentParameter(20, "Icon", IrisIcons.Connection);
                            connectionHeader.CloseComponent();
                            connectionHeader.OpenComponent<MudText>(22);
                            connectionHeader.AddComponentParameter(23, "Typo", Typo.h6);
                            connectionHeader.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Connection")));
                            connectionHeader.CloseComponent();
                            connectionHeader.OpenComponent<MudSpacer>(27);
                            connectionHeader.CloseComponent();
                            connectionHeader.OpenComponent<RefreshButton>(29);
                            connectionHeader.AddComponentParameter(30, "Title", "Refresh Connections");
                            connectionHeader.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create(this, RefreshConnections));
                            connectionHeader.CloseComponent();
                        }));
                        connectionCard.CloseComponent();

                        // The card has three states: null means still loading (loader), empty
                        // means loaded with none (placeholder), and otherwise the carousel is
                        // drawn.
                        if (_activeProviders is not null)
                        {
                            if (_activeProviders.Count > 0)
                            {
                                connectionCard.OpenComponent<ProviderCarousel>(32);
                                connectionCard.AddComponentParameter(33, "ProviderChanged", EventCallback.Factory.Create<Provider>(this, HandleProviderChange));
                                connectionCard.AddComponentParameter(34, "Providers", _activeProviders);
                                // The captured carousel lets SwitchActiveConnection call MoveTo
                                // when the selection changes from outside the carousel.
                                connectionCard.AddComponentReferenceCapture(35, value => _providerCarousel = (ProviderCarousel)value);
                                connectionCard.CloseComponent();
                            }
                            else
                            {
                                connectionCard.OpenComponent<MudStack>(36);
                                connectionCard.AddComponentParameter(37, "Class", "w-100");
                                connectionCard.AddComponentParameter(38, "Justify", Justify.Center);
                                connectionCard.AddComponentParameter(39, "AlignItems", AlignItems.Center);
                                connectionCard.AddComponentParameter(40, "Style", "height:300px;");
                                connectionCard.AddAttribute(41, "ChildContent", (RenderFragment)(emptyState =>
                                {
                                    emptyState.OpenComponent<MudIcon>(42);
                                    emptyState.AddComponentParameter(43, "Size", Size.Large);
                                    emptyState.AddComponentParameter(44, "Icon", IrisIcons.NoConnections);
                                    emptyState.CloseComponent();
                                    emptyState.OpenComponent<MudText>(46);
                                    emptyState.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, "No Active Connection")));
                                    emptyState.CloseComponent();
                                }));
                                connectionCard.CloseComponent();
                            }
                        }
                        else
                        {
                            connectionCard.OpenComponent<ProviderCarouselLoader>(49);
                            connectionCard.CloseComponent();
                        }
                    }));
                    connectionItem.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(51);
                grid.AddComponentParameter(52, "xs", 12);
                grid.AddComponentParameter(53, "lg", 4);
                grid.AddAttribute(54, "ChildContent", (RenderFragment)(endpointItem =>
                {
                    endpointItem.OpenComponent<HomeCard>(55);
                    endpointItem.AddAttribute(56, "ChildContent", (RenderFragment)(endpointCard =>
                    {
                        endpointCard.OpenComponent<MudStack>(57);
                        endpointCard.AddComponentParameter(58, "Row", true);
                        endpointCard.AddAttribute(59, "ChildContent", (RenderFragment)(endpointHeader =>
                        {
                            endpointHeader.OpenComponent<MudIcon>(60);
                            endpointHeader.AddComponentParameter(61, "Icon", IrisIcons.Endpoints);
                            endpointHeader.CloseComponent();
                            endpointHeader.OpenComponent<MudText>(63);
                            endpointHeader.AddComponentParameter(64, "Typo", Typo.h6);
                            endpointHeader.AddAttribute(65, "ChildContent", (RenderFragment)(text => text.AddContent(66, "Endpoints")));
                            endpointHeader.CloseComponent();
                            endpointHeader.OpenComponent<MudSpacer>(68);
                            endpointHeader.CloseComponent();
                            endpointHeader.OpenComponent<RefreshButton>(70);
                            endpointHeader.AddComponentParameter(71, "Title", "Refresh Endpoints");
                            endpointHeader.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create(this, RefreshEndpoints));
                            endpointHeader.CloseComponent();
                        }));
                        endpointCard.CloseComponent();

                        // During a reload _loadingEndpoints swaps the chart for its loader, and a
                        // new chart instance is captured into endpointChart once it is drawn
                        // again.
                        if (_endpoints is not null && !_loadingEndpoints)
                        {
                            endpointCard.OpenComponent<ProviderEndpointBarChart>(73);
                            endpointCard.AddComponentParameter(74, "Name", "Endpoints");
                            endpointCard.AddComponentParameter(75, "Endpoints", _endpoints);
                            endpointCard.AddComponentParameter(76, "FilterSelectedProvider", FilterEndpointsByActiveProvider);
                            // Null when nothing is selected.
                            endpointCard.AddComponentParameter(77, "SelectedProvider", _activeProvider?.Address);
                            // The chart reports its filter set here; EndpointFiltersUpdated stores
                            // it in _endpointFilters, which feeds the details card.
                            endpointCard.AddComponentParameter(78, "EndpointFiltersUpdated",
                                EventCallback.Factory.Create<IReadOnlyCollection<string>>(this, EndpointFiltersUpdated));
                            // Kept for refreshes, filter removal and clearing, and as the colour
                            // source for the details card.
                            endpointCard.AddComponentReferenceCapture(79, value => endpointChart = (ProviderEndpointBarChart)value);
                            endpointCard.CloseComponent();
                        }
                        else
                        {
                            endpointCard.OpenComponent<ProviderEndpointBarChartLoader>(80);
                            endpointCard.CloseComponent();
                        }
                    }));
                    endpointItem.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(82);
                grid.AddComponentParameter(83, "xs", 12);
                grid.AddComponentParameter(84, "lg", 4);
                grid.AddAttribute(85, "ChildContent", (RenderFragment)(connectionsItem =>
                {
                    connectionsItem.OpenComponent<HomeCard>(86);
                    connectionsItem.AddAttribute(87, "ChildContent", (RenderFragment)(connectionsCard =>
                    {
                        connectionsCard.OpenComponent<MudStack>(88);
                        connectionsCard.AddComponentParameter(89, "Row", true);
                        connectionsCard.AddAttribute(90, "ChildContent", (RenderFragment)(connectionsHeader =>
                        {
                            connectionsHeader.OpenComponent<MudIcon>(91);
                            connectionsHeader.AddComponentParameter(92, "Icon", IrisIcons.Connections);
                            connectionsHeader.CloseComponent();
                            connectionsHeader.OpenComponent<MudText>(94);
                            connectionsHeader.AddComponentParameter(95, "Typo", Typo.h6);
                            connectionsHeader.AddAttribute(96, "ChildContent", (RenderFragment)(text => text.AddContent(97, "Connections")));
                            connectionsHeader.CloseComponent();
                            connectionsHeader.OpenComponent<MudSpacer>(99);
                            connectionsHeader.CloseComponent();
                            connectionsHeader.OpenComponent<IconButton>(101);
                            connectionsHeader.AddComponentParameter(102, "Name", IrisIcons.AddConnection);
                            connectionsHeader.AddComponentParameter(103, "Title", "Add Connection");
                            connectionsHeader.AddComponentParameter(104, "ButtonClicked", EventCallback.Factory.Create(this, AddConnectionAsync));
                            connectionsHeader.CloseComponent();
                        }));
                        connectionsCard.CloseComponent();

                        if (_endpoints is not null && !_loadingEndpoints)
                        {
                            connectionsCard.OpenComponent<ConnectionDoughnut>(105);
                            connectionsCard.AddComponentParameter(106, "Connections", _endpoints);
                            connectionsCard.AddComponentParameter(107, "SelectedConnectionAddress", _activeProvider?.Address);
                            connectionsCard.AddComponentParameter(108, "ConnectionClicked",
                                EventCallback.Factory.Create<string>(this, address => SwitchActiveConnection(address, false)));
                            connectionsCard.AddComponentParameter(109, "AddConnectionClicked", EventCallback.Factory.Create(this, AddConnectionAsync));
                            connectionsCard.AddComponentReferenceCapture(110, value => connectionChart = (ConnectionDoughnut)value);
                            connectionsCard.CloseComponent();
                        }
                        else
                        {
                            connectionsCard.OpenComponent<ConnectionDoughnutLoader>(111);
                            connectionsCard.CloseComponent();
                        }
                    }));
                    connectionsItem.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(113);
                grid.AddComponentParameter(114, "xs", 12);
                grid.AddAttribute(115, "ChildContent", (RenderFragment)(detailsItem =>
                {
                    // Unlike the charts, this card stays drawn during a reload and shows it
                    // through its Loading parameter instead.
                    if (_endpoints is not null)
                    {
                        detailsItem.OpenComponent<ProviderEndpointCard>(116);
                        detailsItem.AddComponentParameter(117, "Loading", _loadingEndpoints);
                        detailsItem.AddComponentParameter(118, "Provider", _activeProvider);
                        detailsItem.AddComponentParameter(119, "Endpoints",
                            _endpoints.FindAll(x => x.Address.Contains(_activeProvider?.Address ?? "", StringComparison.OrdinalIgnoreCase)));
                        detailsItem.AddComponentParameter(120, "EndpointFilters", _endpointFilters);
                        detailsItem.AddComponentParameter(121, "FilterRemoved", EventCallback.Factory.Create<string>(this, FilterRemoved));
                        detailsItem.AddComponentParameter(122, "FiltersCleared", EventCallback.Factory.Create(this, FiltersCleared));
                        // Uses the chart's own type-to-colour map once the chart has been
                        // captured, and falls back to the empty FilterToColorLookup before that.
                        detailsItem.AddComponentParameter(123, "FilterToColorLookup", endpointChart?.EndpointTypeToColor ?? FilterToColorLookup);
                        detailsItem.CloseComponent();
                    }
                    else
                    {
                        detailsItem.OpenComponent<ProviderEndpointCardLoader>(124);
                        detailsItem.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once, after the first render, so loaders show first. Init comes first because the
        /// broker calls follow it. Any exception from the splash call is swallowed, so a missing
        /// script cannot stop the endpoint load that follows.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await InitializationHost.InitializeAsync();
                await LoadSupportedProviders();
                await LoadActiveProviders();
                try
                {
                    await JS.InvokeVoidAsync("irisSplash.hide");
                }
                catch
                {
                }

                await LoadEndpoints();
            }
        }
        
        /// <summary>
        /// Renders twice: first with the flag set so the charts show loaders, then with the fetched
        /// list once it arrives.
        /// </summary>
        private async Task LoadEndpoints()
        {
            _loadingEndpoints = true;
            StateHasChanged();
            _endpoints = await BrokerClient.GetEndpointsAsync();
            _loadingEndpoints = false;
            StateHasChanged();
        }
        
        private async Task LoadSupportedProviders()
        {
            _supportedProviders = await BrokerClient.GetSupportedProvidersAsync();
            StateHasChanged();
        }

        /// <summary>
        /// Always replaces the list. If the first provider has a non-blank address, it becomes the
        /// active provider as a new Provider copied from it, with Transport taken from
        /// TransportDisplay. Otherwise the previous _activeProvider is kept and no extra render is
        /// requested.
        /// </summary>
        private async Task LoadActiveProviders()
        {
            _activeProviders = await BrokerClient.GetProvidersAsync();
            var firstProvider = _activeProviders.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(firstProvider?.Address))
            {
                _activeProvider = new Provider()
                {
                    Address = firstProvider.Address,
                    Name = firstProvider.Name,
                    Endpoints = firstProvider.Endpoints,
                    Transport = firstProvider.TransportDisplay
                };
                StateHasChanged();
            }
        }
        
        /// <summary>
        /// The address must appear in _endpoints (exact, case-sensitive), or nothing changes. An
        /// existing connection is picked from _activeProviders. A missing one is built only when
        /// newConnection is true, and it is then appended so the carousel can show it. Finally the
        /// bar chart is refreshed if it filters by provider, and the carousel moves to the
        /// connection.
        /// </summary>
        protected async Task SwitchActiveConnection(string address, bool newConnection = false)
        {
            // Counts the endpoints at this address for a newly built Provider; for example, three
            // endpoints at the address give Endpoints = 3.
            var endpointCount = _endpoints?.Where(x => x.Address.Equals(address)).Count() ?? 0;
            var endpoint = _endpoints?.FirstOrDefault(x => x.Address.Equals(address));

            if (endpoint is null)
                return;

            var activeProvider = _activeProviders?.FirstOrDefault(x => x.Address.Equals(address));

            // Without newConnection an unknown connection is ignored, so clicks and refreshes
            // never add entries to the carousel list.
            if (activeProvider is null && !newConnection)
                return;

            _activeProvider = activeProvider;

            if (_activeProvider is null)
            {
                // Name and Transport both come from the first matching endpoint's Provider value.
                _activeProvider = new Provider()
                {
                    Address = address,
                    Endpoints = endpointCount,
                    Name = endpoint.Provider,
                    Transport = endpoint.Provider
                };
            }

            if(newConnection)
            {
                _activeProviders?.Add(_activeProvider);
                // Re-renders so the carousel receives the list that now holds the new connection
                // before MoveTo runs below.
                StateHasChanged();
            }

            if (FilterEndpointsByActiveProvider)
            {
                await endpointChart.RefreshAsync();
            }

            var index = -1;

            // The carousel index is the address's position among the carousel's own connections.
            var providers = _activeProviders ?? [];

            for (int x = 0; x < providers.Count; x++)
            {
                // The search here is case-insensitive, while the endpoint lookup above is exact.
                if (providers.ElementAt(x).Address.Equals(address, StringComparison.OrdinalIgnoreCase))
                {
                    index = x;
                    break;
                }
            }

            // Stays -1 when no connection matches, and then the carousel is left where it is; a first
            // connection has no carousel yet (it starts at that connection).
            if (index > -1)
            {
                _providerCarousel?.Carousel.MoveTo(index);
            }
        }
        
        /// <summary>
        /// True only while LoadEndpoints awaits the fetch; it hides both charts but not the details
        /// card.
        /// </summary>
        private bool _loadingEndpoints;
        /// <summary>
        /// Opens the dialog at medium width with the supported providers and waits for it to close.
        /// A cancel or a result without data is ignored; otherwise the data is cast to
        /// Result&lt;CreateConnectionResponse&gt; and handled.
        /// </summary>
        protected async Task AddConnectionAsync()
        {
            var parameters = new DialogParameters { { "SupportedProviders", _supportedProviders } };

            var dialog = await DialogService.ShowAsync<AddConnectionDialog>("Add New Connection", parameters,
                new DialogOptions
                {
                    MaxWidth = MaxWidth.Medium
                });

            var result = await dialog.Result;

            if (result is not null && !result.Canceled && result.Data is not null)
            {
                await HandleConnectionResultAsync((Result<CreateConnectionResponse>)result.Data);
            }
        }
        
        /// <summary>
        /// The success and error message builders go to the base class's HandleResult. On success,
        /// the returned endpoints are appended first so that SwitchActiveConnection finds the new
        /// address in _endpoints; without them it would return early and the connection would not
        /// be selected. The page re-renders in every case.
        /// </summary>
        protected async Task HandleConnectionResultAsync(Result<CreateConnectionResponse> result)
        {
            HandleResult<CreateConnectionResponse>(result,
                message: x => "Successfully added connection",
                errorMessage: x => result.Message);

            if (!result.Error)
            {
                if (result.Value?.Endpoints is not null)
                {
                    _endpoints?.AddRange(result.Value.Endpoints);
                }

                // A missing address becomes "", which matches no endpoint, so the switch then does
                // nothing.
                await SwitchActiveConnection(result?.Value?.Address ?? "", true);

                // Yields so a render can pass the updated data to the charts before they are
                // refreshed. Before the endpoints have first loaded the charts are not rendered yet.
                await Task.Yield();

                // Null-coalescing to a completed task lets this run before the charts have ever
                // been captured.
                await (connectionChart?.Refresh() ?? Task.CompletedTask);
                await (endpointChart?.RefreshAsync() ?? Task.CompletedTask);
            }
            

            StateHasChanged();
        }
        
        /// <summary>
        /// Stores the carousel's own Provider first, then lets SwitchActiveConnection replace it
        /// with the matching entry from _activeProviders. If the switch returns early, the
        /// carousel's object stays active.
        /// </summary>
        protected async Task HandleProviderChange(Provider active)
        {
            _activeProvider = active;
            await Task.Yield();
            await SwitchActiveConnection(active.Address, false);
        }
        
        /// <summary>
        /// Empty fallback colour map, used until the bar chart has been captured.
        /// </summary>
        protected Dictionary<string, string> FilterToColorLookup { get; set; } = new();
        private ProviderEndpointBarChart endpointChart;
        private ProviderCarousel _providerCarousel;

        /// <summary>
        /// Null becomes an empty list, so after the first update the details card gets an empty
        /// collection rather than null.
        /// </summary>
        public async Task EndpointFiltersUpdated(IEnumerable<string>? endpointFilters)
        {
            _endpointFilters = endpointFilters?.ToList() ?? new List<string>();
            StateHasChanged();
            await Task.Yield();
        }
        
        /// <summary>
        /// Only asks the chart to drop the filter; the page then re-renders with its current
        /// _endpointFilters.
        /// </summary>
        public async Task FilterRemoved(string filter)
        {
            await endpointChart.RemoveFilterAsync(filter);
            StateHasChanged();
            await Task.Yield();
        }
        
        /// <summary>
        /// Re-renders both before and after yielding, once right after the chart clears and again
        /// on a later turn.
        /// </summary>
        public async Task FiltersCleared()
        {
            await endpointChart.ClearFiltersAsync();
            StateHasChanged();
            await Task.Yield();
            StateHasChanged();
        }
        
        /// <summary>
        /// Builds one Provider per distinct address, named after the first endpoint in the group
        /// and counting the group. For example, endpoints at a, a, b give two providers, a with 2
        /// and b with 1. An empty list returns an empty list.
        /// </summary>
        Func<List<EndpointDetails>, List<Provider>> EndpointsToProviders = (endpoints) =>
        {
            var providers = new List<Provider>();
            if (endpoints.Count < 1)
            {
                return new List<Provider>();
            }

            var items = endpoints.GroupBy(x => x.Address);
            foreach (var item in items)
            {
                providers.Add(new Provider()
                {
                    Address = item.Key,
                    Name = item.First().Provider,
                    Endpoints = item.Count()
                });
            };
            return providers;
        };

        /// <summary>
        /// Null or empty input gives an empty list, and a blank provider address returns every
        /// endpoint. Otherwise only addresses equal to the provider's are kept, ignoring case; this
        /// is a whole-address match, unlike the substring filter used for the details card.
        /// </summary>
        Func<List<EndpointDetails>, Provider, List<EndpointDetails>> ActiveEndpoints = (endpoints, provider) =>
        {
            if (endpoints == null || endpoints?.Count < 1)
            {
                return new List<EndpointDetails>();
            }
            
            if (string.IsNullOrWhiteSpace(provider?.Address))
                return endpoints ?? new List<EndpointDetails>();

            return endpoints?.Where(x => x.Address.Equals(provider.Address, StringComparison.OrdinalIgnoreCase)).ToList() ?? new List<EndpointDetails>();
        };
        
        /// <summary>
        /// Null until the bar chart first reports filters; passed as-is to the details card.
        /// </summary>
        private IReadOnlyCollection<string>? _endpointFilters;
        /// <summary>
        /// Captured doughnut, refreshed after a connection is added.
        /// </summary>
        private ConnectionDoughnut connectionChart;
        
        /// <summary>
        /// Refreshes on the server and reloads providers, which resets the selection to the first
        /// provider when it has an address. It then re-selects that provider against the existing
        /// endpoints. Endpoints themselves are not reloaded here.
        /// </summary>
        protected async Task RefreshConnections()
        {
            await BrokerClient.RefreshDataAsync();
            await LoadActiveProviders();
            if (!string.IsNullOrWhiteSpace(_activeProvider?.Address))
            {
                await SwitchActiveConnection(_activeProvider.Address, false);
            }
        }

        /// <summary>
        /// Refreshes on the server and reloads only the endpoints; the provider list and current
        /// selection are left as they are.
        /// </summary>
        protected async Task RefreshEndpoints()
        {
            await BrokerClient.RefreshDataAsync();
            await LoadEndpoints();
        }
    }
}
