/*
 * Renders the /Connections page from hand-written render-tree code. It lists the broker providers
 * from the injected broker service as cards in a grid, or shows an empty-state panel when there
 * are none. On initialization it loads the connected providers and the supported provider types.
 * The toolbar's add button and each card's delete callback open MudBlazor dialogs. When a dialog
 * closes with a result of the expected type, the page reports it, asks the service to refresh,
 * reloads Providers and re-renders.
 */
using Iris.Components.Shared.Toolbar;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Endpoints.DeleteConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Brokers;

[Route("/Connections")]
public class Connections : IrisPageBase
{
    [Inject] protected IBrokerService BrokerService { get; set; }
    [Inject] protected IDialogService DialogService { get; set; }

    public override string Identifier => "Connections";

    /// <summary>
    /// The two lists load one after the other. A first render can run while these awaits are
    /// pending, so the empty initial Providers list shows the empty state until loading completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Providers = await BrokerService.GetProvidersAsync();
        SupportedProviders = await BrokerService.GetSupportedProvidersAsync();
        await base.OnInitializedAsync();
    }

    #region Layout

    /// <summary>
    /// Sequence numbers must be fixed literals at each call site so that Blazor's diff can match
    /// frames. They run 0–58 across the helper methods without repeats, so new frames need fresh
    /// numbers rather than reused ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            // The toolbar is built before the emptiness check, so the add button stays available
            // when no connection exists yet.
            BuildToolbar(content);

            if (Providers.Count < 1)
            {
                BuildEmptyState(content);
                return;
            }

            BuildProviderGrid(content);
        }));
        builder.CloseComponent();
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<IrisToolBar>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<MudStack>(4);
            toolbar.AddComponentParameter(5, "Row", true);
            toolbar.AddComponentParameter(6, "AlignItems", AlignItems.Center);
            toolbar.AddComponentParameter(7, "Class", "mud-width-full");
            toolbar.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudIcon>(9);
                row.AddComponentParameter(10, "Size", Size.Small);
                row.AddComponentParameter(11, "Icon", IrisIcons.Connections);
                row.CloseComponent();
                // These whitespace markup frames only reproduce the spacing Razor markup would
                // emit between elements.
                row.AddMarkupContent(12, "\r\n            ");

                row.OpenComponent<MudText>(13);
                row.AddComponentParameter(14, "Typo", Typo.h6);
                row.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Connections")));
                row.CloseComponent();
                row.AddMarkupContent(17, "\r\n            ");

                row.OpenComponent<MudSpacer>(18);
                row.CloseComponent();
                row.AddMarkupContent(19, "\r\n            ");

                row.OpenComponent<MudButton>(20);
                row.AddComponentParameter(21, "Variant", Variant.Outlined);
                row.AddComponentParameter(22, "Color", Color.Primary);
                row.AddComponentParameter(23, "Class", "btn-sm");
                // Passing this as the receiver makes Blazor re-render this component after
                // AddConnectionAsync finishes.
                row.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddConnectionAsync));
                row.AddAttribute(25, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(26);
                    button.AddComponentParameter(27, "Icon", IrisIcons.AddConnection);
                    button.AddComponentParameter(28, "Size", Size.Small);
                    button.CloseComponent();
                    button.AddMarkupContent(29, "\r\n                ");
                    button.AddMarkupContent(30, "<span class=\"px-2\">Add Connection</span>");
                }));
                row.CloseComponent();
            }));
            toolbar.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildEmptyState(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(31);
        builder.AddComponentParameter(32, "Class", "w-100");
        builder.AddComponentParameter(33, "Justify", Justify.Center);
        builder.AddComponentParameter(34, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(35, "Style", "height:300px;");
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(37);
            content.AddComponentParameter(38, "Size", Size.Large);
            content.AddComponentParameter(39, "Icon", IrisIcons.NoConnections);
            content.CloseComponent();
            content.AddMarkupContent(40, "\r\n            ");

            content.OpenComponent<MudText>(41);
            content.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, "No Connections")));
            content.CloseComponent();
            content.AddMarkupContent(44, "\r\n            ");

            content.OpenComponent<MudText>(45);
            content.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47,
                "Iris connects to your message broker and performs automatic endpoint discovery. After that you will be enabled to send messages to your broker.")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildProviderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(48);
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(grid =>
        {
            // Every card reuses sequence numbers 50–58, and no key is set. When the list changes,
            // Blazor matches cards by their position rather than by provider.
            foreach (var provider in Providers)
            {
                grid.OpenComponent<MudItem>(50);
                grid.AddComponentParameter(51, "xs", 6);
                grid.AddComponentParameter(52, "sm", 4);
                grid.AddComponentParameter(53, "lg", 4);
                grid.AddComponentParameter(54, "xl", 3);
                grid.AddAttribute(55, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<ConnectionCard>(56);
                    // The foreach variable is fresh in each iteration, so each card's lambda
                    // captures its own provider.
                    item.AddComponentParameter(57, "Provider", provider);
                    // The card raises OnDelete with its provider, which starts the delete
                    // confirmation flow for that entry.
                    item.AddComponentParameter(58, "OnDelete", EventCallback.Factory.Create<Provider>(this, DeleteConnectionAsync));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Add Connection

    /// <summary>
    /// The supported provider list is passed into the dialog under the parameter name it expects.
    /// The dialog's result is then awaited until it closes.
    /// </summary>
    protected async Task AddConnectionAsync()
    {
        var parameters = new DialogParameters
        {
            { "SupportedProviders", SupportedProviders }
        };
        var dialog = await DialogService.ShowAsync<AddConnectionDialog>("Add New Connection",
            parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium });

        // A canceled dialog, or one returning data that is not a Result<CreateConnectionResponse>,
        // ends the method without reporting or refreshing anything.
        var result = await dialog.Result;

        if (result != null && !result.Canceled)
        {
            var data = result.Data as Result<CreateConnectionResponse>;
            if (data != null)
            {
                await HandleConnectionResultAsync(data);
            }
        }
    }
    
    /// <summary>
    /// Mirrors the add flow, but passes the chosen provider to the confirmation modal and expects a
    /// Result&lt;DeleteConnectionResponse&gt; back.
    /// </summary>
    protected async Task DeleteConnectionAsync(Provider provider)
    {
        var parameters = new DialogParameters
        {
            { "Provider", provider }
        };
        var dialog = await DialogService.ShowAsync<DeleteConnectionModal>("Delete Connection",
            parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium });

        var result = await dialog.Result;

        if (result != null && !result.Canceled)
        {
            var data = result.Data as Result<DeleteConnectionResponse>;
            if (data != null)
            {
                await HandleConnectionDeletedResultAsync(data);
            }
        }
    }

    protected async Task HandleConnectionResultAsync(Result<CreateConnectionResponse> result)
    {
        // Both selector lambdas ignore their argument: success shows fixed text, and failure shows
        // the captured result's Message.
        HandleResult(result,
            x => "Successfully added connection",
            x => result.Message);
        // The refresh and reload run whether the result reported success or failure. The service
        // is refreshed before GetProvidersAsync so that the reloaded list includes the change.
        await BrokerService.RefreshDataAsync();
        Providers = await BrokerService.GetProvidersAsync();
        // Forces a render with the reloaded Providers as soon as it is assigned.
        StateHasChanged();
    }
    
    protected async Task HandleConnectionDeletedResultAsync(Result<DeleteConnectionResponse> result)
    {
        HandleResult(result,
            x => "Successfully deleted connection",
            x => result.Message);
        // Same ordering as the add handler: refresh the service first, then reload the list, then
        // re-render.
        await BrokerService.RefreshDataAsync();
        Providers = await BrokerService.GetProvidersAsync();
        StateHasChanged();
    }

    #endregion

    /// <summary>
    /// Starts as an empty list rather than null, so BuildRenderTree can read Count before
    /// OnInitializedAsync has loaded data.
    /// </summary>
    private List<Provider> Providers { get; set; } = new();
    /// <summary>
    /// Filled once at initialization and handed to the add-connection dialog each time it opens. It
    /// is not reloaded after adds or deletes.
    /// </summary>
    private List<SupportedProvider> SupportedProviders { get; set; } = new();
}
