/*
 * Renders a details panel for one broker endpoint by building its render tree by hand: name,
 * provider icon, address, type, a properties list and Read and Send buttons. Whenever parameters
 * are set, OnParametersSetAsync compares the endpoint's address-and-name pair with the last one
 * seen. It then either reuses a cached properties result or calls LoadPropertiesAsync. That method
 * raises a loading flag, clears the shown properties and re-renders so skeleton rows appear, then
 * fetches from the broker service and caches the result. The result is applied only if the same
 * endpoint is still selected, and the refresh button calls the same method with forceRefresh set
 * to bypass the cache.
 */
using Iris.Components.Brokers;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Endpoints;

public class EndpointOffcanvas : ComponentBase
{
    private const string RefreshIcon =
        Icons.Material.Filled.Refresh;

    private const string ReadIcon =
        Icons.Material.Filled.Inbox;

    /// <summary>
    /// One properties result per address-and-name pair, kept for the component's lifetime; entries
    /// are added or overwritten but never removed, so revisiting an endpoint shows the stored
    /// result without a new fetch.
    /// </summary>
    private readonly Dictionary<(string Address, string EndpointName), EndpointPropertiesDto>
        _propertiesCache = new();

    /// <summary>
    /// The properties the list renders; whenever this is null and no load is running, the panel
    /// shows the "not available" message instead of the list.
    /// </summary>
    private EndpointPropertiesDto? _currentProperties;
    /// <summary>
    /// True while a fetch for the selected endpoint is pending; it disables the refresh button and
    /// swaps the properties area for skeleton rows.
    /// </summary>
    private bool _propertiesLoading;
    /// <summary>
    /// The pair the panel last switched to. OnParametersSetAsync uses it to skip work on unchanged
    /// parameters, and LoadPropertiesAsync uses it to drop results that arrive for an endpoint no
    /// longer selected.
    /// </summary>
    private (string Address, string Name)? _loadedKey;

    [Parameter]
    public EndpointDetails? Endpoint { get; set; }

    [Parameter]
    public bool CanRead { get; set; }

    [Parameter]
    public string? ReadDisabledReason { get; set; }

    [Parameter]
    public EventCallback<EndpointDetails> OnReadClicked { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    public IBrokerService BrokerService { get; set; } = default!;

    /// <summary>
    /// Sequence numbers are fixed literals per source position so the renderer can match frames
    /// across renders; the two loops reuse one set of numbers for every iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "flex-grow-1 pa-8");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(3);
            content.AddComponentParameter(4, "Typo", Typo.h6);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(6, "Endpoint Details");
            }));
            content.CloseComponent();

            // This return leaves only the ChildContent lambda, so the outer stack is still closed
            // by builder.CloseComponent after it.
            if (Endpoint is null)
            {
                content.OpenComponent<MudText>(104);
                content.AddAttribute(105, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(106, "No endpoint selected");
                }));
                content.CloseComponent();
                return;
            }

            // Header: provider icon, endpoint name and refresh button
            content.OpenComponent<MudStack>(7);
            content.AddComponentParameter(8, "Row", true);
            content.AddComponentParameter(9, "AlignItems", AlignItems.Center);
            content.AddComponentParameter(10, "Justify", Justify.SpaceBetween);
            content.AddAttribute(11, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudStack>(12);
                header.AddComponentParameter(13, "Row", true);
                header.AddComponentParameter(14, "AlignItems", AlignItems.Center);
                header.AddComponentParameter(15, "Spacing", 2);
                header.AddAttribute(16, "ChildContent", (RenderFragment)(title =>
                {
                    title.OpenComponent<ProviderIcon>(17);
                    // The null-forgiving reads depend on the null check above, which runs in the
                    // same render pass before these nested fragments execute.
                    title.AddComponentParameter(18, "Provider", Endpoint!.Provider);
                    title.CloseComponent();

                    title.OpenComponent<MudText>(20);
                    title.AddComponentParameter(21, "Typo", Typo.h5);
                    title.AddComponentParameter(22, "Class", "endpoint-name");
                    title.AddAttribute(23, "ChildContent", (RenderFragment)(name =>
                    {
                        name.AddContent(24, Endpoint!.Name);
                    }));
                    title.CloseComponent();
                }));
                header.CloseComponent();

                header.OpenComponent<MudTooltip>(26);
                header.AddComponentParameter(27, "Text", "Refresh properties");
                header.AddAttribute(28, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudIconButton>(29);
                    tooltip.AddComponentParameter(30, "Icon", RefreshIcon);
                    tooltip.AddComponentParameter(31, "Size", Size.Small);
                    // Disabling the button during a load keeps a second forced fetch from starting
                    // while one is pending.
                    tooltip.AddComponentParameter(32, "Disabled", _propertiesLoading);
                    // A forced load skips the cache lookup and replaces this endpoint's cache
                    // entry with the fresh result.
                    tooltip.AddComponentParameter(33, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadPropertiesAsync(true)));
                    tooltip.CloseComponent();
                }));
                header.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<MudStack>(34);
            content.AddComponentParameter(35, "Row", true);
            content.AddAttribute(36, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<FlexKeyValuePair>(37);
                row.AddComponentParameter(38, "Key", "Address");
                row.AddComponentParameter(39, "Value", Endpoint!.Address);
                row.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<MudStack>(41);
            content.AddComponentParameter(42, "Row", true);
            content.AddAttribute(43, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<FlexKeyValuePair>(44);
                row.AddComponentParameter(45, "Key", "Type");
                // A null type is shown as an empty value rather than passed through.
                row.AddComponentParameter(46, "Value", Endpoint!.Type ?? "");
                row.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<Shared.Dividers.PrimaryDivider>(47);
            content.CloseComponent();

            // Properties: skeleton while loading, message when unavailable, list otherwise
            if (_propertiesLoading)
            {
                content.OpenComponent<MudStack>(48);
                content.AddComponentParameter(49, "Spacing", 1);
                content.AddComponentParameter(50, "Class", "endpoint-properties w-100");
                content.AddAttribute(51, "ChildContent", (RenderFragment)(list =>
                {
                    // Six fixed placeholder rows stand in for the list, whatever number of
                    // properties later arrives.
                    for (var i = 0; i < 6; i++)
                    {
                        list.OpenComponent<MudSkeleton>(52);
                        list.AddComponentParameter(53, "SkeletonType", SkeletonType.Rectangle);
                        list.AddComponentParameter(54, "Height", "20px");
                        list.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }
            else if (_currentProperties is null)
            {
                content.OpenComponent<MudText>(55);
                content.AddComponentParameter(56, "Typo", Typo.body2);
                content.AddComponentParameter(57, "Class", "mud-text-secondary");
                content.AddAttribute(58, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddMarkupContent(59, "Properties are not available for this broker.");
                }));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<MudStack>(60);
                content.AddComponentParameter(61, "Spacing", 1);
                content.AddComponentParameter(62, "Class", "endpoint-properties w-100");
                content.AddAttribute(63, "ChildContent", (RenderFragment)(list =>
                {
                    // One KeyValueRow per property, in the collection's enumeration order.
                    foreach (var property in _currentProperties!.Properties)
                    {
                        list.OpenComponent<KeyValueRow>(64);
                        list.AddComponentParameter(65, "Key", property.Key);
                        list.AddComponentParameter(66, "Value", property.Value);
                        list.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }

            content.OpenComponent<FlexSpacer>(67);
            content.CloseComponent();

            content.OpenComponent<Shared.Dividers.PrimaryDivider>(69);
            content.CloseComponent();

            // Actions: read and send
            content.OpenComponent<MudStack>(71);
            content.AddComponentParameter(72, "Row", true);
            content.AddComponentParameter(73, "AlignItems", AlignItems.Center);
            content.AddComponentParameter(74, "Justify", Justify.FlexEnd);
            content.AddComponentParameter(75, "Spacing", 2);
            content.AddAttribute(76, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudTooltip>(77);
                // The tooltip text is null while reading is allowed, so the disabled reason
                // appears only when the button is disabled.
                actions.AddComponentParameter(78, "Text", CanRead ? null : ReadDisabledReason);
                actions.AddAttribute(79, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudButton>(80);
                    tooltip.AddComponentParameter(81, "Variant", Variant.Outlined);
                    tooltip.AddComponentParameter(82, "Color", Color.Primary);
                    tooltip.AddComponentParameter(83, "Class", "btn-sm");
                    tooltip.AddComponentParameter(84, "Disabled", !CanRead);
                    tooltip.AddComponentParameter(85, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReadClicked.InvokeAsync(Endpoint)));
                    tooltip.AddAttribute(86, "ChildContent", (RenderFragment)(button =>
                    {
                        button.OpenComponent<MudIcon>(87);
                        button.AddComponentParameter(88, "Size", Size.Small);
                        button.AddComponentParameter(89, "Class", "mr-2");
                        button.AddComponentParameter(90, "Icon", ReadIcon);
                        button.CloseComponent();
                        button.AddMarkupContent(91, " Read");
                    }));
                    tooltip.CloseComponent();
                }));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(93);
                actions.AddComponentParameter(94, "Variant", Variant.Outlined);
                actions.AddComponentParameter(95, "Color", Color.Primary);
                actions.AddComponentParameter(96, "Class", "btn-sm");
                // For an address "a/b" and name "x y", the target becomes
                // "Messaging?Provider=a%2Fb&Endpoint=x%20y".
                actions.AddComponentParameter(97, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // The endpoint's address goes in the Provider query value and its name in
                        // Endpoint, both escaped. The path is relative to the app base path. Both
                        // flags are false, so navigation stays client-side and does not replace
                        // the history entry.
                        NavigationManager.NavigateTo(
                            "Messaging?Provider=" + Uri.EscapeDataString(Endpoint!.Address) + "&Endpoint=" + Uri.EscapeDataString(Endpoint.Name), false, false);
                    }));
                actions.AddAttribute(98, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(99);
                    button.AddComponentParameter(100, "Size", Size.Small);
                    button.AddComponentParameter(101, "Class", "mr-2");
                    button.AddComponentParameter(102, "Icon", IrisIcons.Send);
                    button.CloseComponent();
                    button.AddMarkupContent(103, " Send");
                }));
                actions.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This runs on every parameter set, including parent re-renders that pass the same endpoint,
    /// so the key comparison below keeps those from reloading.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (Endpoint is null)
        {
            // Resetting the key as well means that selecting an endpoint again later goes back
            // through the cache lookup instead of being skipped as unchanged.
            _currentProperties = null;
            _loadedKey = null;
            return;
        }

        var key = (Endpoint.Address, Endpoint.Name);
        // Returning here keeps a parent re-render from interrupting a refresh in progress or
        // discarding its result.
        if (_loadedKey == key) return;

        // The key is recorded before any await, so a fetch started for an earlier endpoint sees
        // the mismatch when it completes.
        _loadedKey = key;

        if (_propertiesCache.TryGetValue(key, out var cached))
        {
            _currentProperties = cached;
            // A fetch still pending for an earlier endpoint no longer clears the flag, so clear it here.
            _propertiesLoading = false;
            return;
        }

        // The StateHasChanged call inside LoadPropertiesAsync renders the skeleton before the
        // fetch finishes, even though this lifecycle method stays pending until then.
        await LoadPropertiesAsync(forceRefresh: false);
    }

    private async Task LoadPropertiesAsync(bool forceRefresh)
    {
        // Refresh clicks reach this method directly, so it repeats the null check.
        if (Endpoint is null) return;

        var key = (Endpoint.Address, Endpoint.Name);
        if (!forceRefresh && _propertiesCache.TryGetValue(key, out var cached))
        {
            _currentProperties = cached;
            return;
        }

        // Clearing the properties and rendering before the await makes the skeleton appear at once
        // rather than after the fetch.
        _propertiesLoading = true;
        _currentProperties = null;
        StateHasChanged();

        // The type is sent to the service but is not part of the cache key, so two endpoints that
        // differ only in type share one cache entry.
        var result = await BrokerService.GetEndpointPropertiesAsync(
            Endpoint.Address, Endpoint.Name, Endpoint.Type);

        // The result is cached even when the selection has moved on. For example, A is selected
        // and its fetch starts, then B is picked and shown from cache; when A's fetch ends, its
        // result is stored under A, the key check sees B and returns, and returning to A later
        // needs no fetch.
        _propertiesCache[key] = result;
        // Another endpoint was selected while this fetch was pending; the panel now shows that one's.
        if (_loadedKey != key) return;
        _currentProperties = result;
        _propertiesLoading = false;
        // This second render replaces the skeleton with the fetched list.
        StateHasChanged();
    }
}
