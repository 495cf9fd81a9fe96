/*
 * Builds a send panel for one provider. A toolbar holds an endpoint selector and a loading-aware
 * send button, and a message editor fills the remaining height. Endpoints are fetched on each
 * parameter set and kept only when their address matches the provider's, ignoring case. Picking an
 * endpoint by name asks the message service for a structure template and writes it into the
 * editor. Sending reads the editor text, passes it with the provider and the selected endpoint to
 * the send orchestrator, and shows each reported result as a snackbar. It also toggles the loading
 * state around the await.
 */
using Iris.Components.Messaging;
using Iris.Components.Shared;
using Iris.Components.Shared.Snackbar;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Brokers.ConnectionDetails;

public class DefaultSendView : ComponentBase, IConnectionSendView
{
    [Parameter] public required Provider Provider { get; set; }

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IMessageService MessageService { get; set; } = default!;
    [Inject] private IMessageSendOrchestrator SendOrchestrator { get; set; } = default!;
    [Inject] private IBrokerService BrokerService { get; set; } = default!;

    /// <summary>
    /// Assigned by the reference capture when the editor first renders. TrySetMessageStructure and
    /// SendClicked both depend on that render having happened.
    /// </summary>
    private MessageEditor _editor = default!;
    private bool _loading;
    private List<EndpointDetails> _endpoints = new();

    /// <summary>
    /// Passed into SendContext exactly as it is, so a send with nothing selected carries a null
    /// Endpoint.
    /// </summary>
    private EndpointDetails? _selectedEndpoint = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddComponentParameter(2, nameof(MudBlazor.MudStack.Class), "d-flex");
        builder.AddComponentParameter(3, nameof(MudBlazor.MudStack.Style), "flex-direction:column;height:65dvh;");
        builder.AddAttribute(4, nameof(MudBlazor.MudStack.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder2) =>
        {
            builder2.OpenComponent<MudBlazor.MudToolBar>(5);
            builder2.AddComponentParameter(6, nameof(MudBlazor.MudToolBar.Class), "darkmorphic gap-4 flex-grow-0");
            builder2.AddAttribute(7, nameof(MudBlazor.MudToolBar.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
            {
                builder3.OpenComponent<EndpointSelector>(8);
                builder3.AddComponentParameter(9, nameof(EndpointSelector.Endpoints), _endpoints);
                builder3.AddComponentParameter(10, nameof(EndpointSelector.SelectedProviderAddress), Provider.Address);
                // Delivers the chosen endpoint's name as a string and drives template loading.
                // Storing the selected EndpointDetails is handled separately by ValueChanged.
                builder3.AddComponentParameter(11, nameof(EndpointSelector.SelectedEndpointChanged), Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, TrySetMessageStructure));
                builder3.AddComponentParameter(12, nameof(EndpointSelector.Value), _selectedEndpoint);
                builder3.AddComponentParameter(13, nameof(EndpointSelector.ValueChanged), Microsoft.AspNetCore.Components.EventCallback.Factory.Create<EndpointDetails?>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<EndpointDetails?>(this, __value => _selectedEndpoint = __value, _selectedEndpoint)));
                builder3.CloseComponent();
                builder3.AddMarkupContent(14, "\r\n        ");
                builder3.OpenComponent<FlexSpacer>(15);
                builder3.CloseComponent();
                builder3.AddMarkupContent(16, "\r\n        ");
                builder3.OpenComponent<IrisLoadingButton>(17);
                builder3.AddComponentParameter(18, nameof(IrisLoadingButton.Loading), _loading);
                builder3.AddComponentParameter(19, nameof(IrisLoadingButton.OnClick), Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, SendClicked));
                builder3.AddComponentParameter(20, nameof(IrisLoadingButton.Icon), IrisIcons.Send);
                builder3.AddComponentParameter(21, nameof(IrisLoadingButton.Text), "Send");
                builder3.AddComponentParameter(22, nameof(IrisLoadingButton.LoadingText), "Sending");
                builder3.CloseComponent();
            }));
            builder2.CloseComponent();
            builder2.AddMarkupContent(23, "\r\n    ");
            builder2.OpenElement(24, "div");
            builder2.AddAttribute(25, "class", "d-flex flex-grow-1");
            builder2.AddAttribute(26, "style", "min-height:0;");
            builder2.OpenComponent<MessageEditor>(27);
            builder2.AddComponentReferenceCapture(28, __value => _editor = (MessageEditor)__value);
            builder2.CloseComponent();
            builder2.CloseElement();
        }));
        builder.CloseComponent();
    }
    
    protected override async Task OnParametersSetAsync()
    {
        var all = await BrokerService.GetEndpointsAsync();
        _endpoints = all
            .Where(e => string.Equals(e.Address, Provider.Address, StringComparison.OrdinalIgnoreCase))
            .ToList();
    }
    
    /// <summary>
    /// A null, empty or whitespace-only structure leaves the current editor text untouched.
    /// </summary>
    private async Task TrySetMessageStructure(string name)
    {
        var result = await MessageService.GetMessageStructureAsync(name);
        if ( !string.IsNullOrWhiteSpace(result))
        {
            await _editor.SetTextAsync(result);
        }
    }

    private async Task SendClicked()
    {
        // Calling StateHasChanged before the first await lets the button show "Sending" while the
        // send runs.
        _loading = true;
        StateHasChanged();

        // Null editor text is turned into an empty string before it is sent.
        var json  = await _editor.GetTextAsync() ?? "";
        // Progress<T> posts each report through the synchronization context captured here.
        // ReportResult therefore runs on the component's context, asynchronously to the Report
        // call.
        var progress = new Progress<Iris.Contracts.Results.Result<bool>>(ReportResult);
        await SendOrchestrator.SendAsync(new SendContext
        {
            Json     = json,
            Provider = Provider,
            Endpoint = _selectedEndpoint
        }, progress);

        _loading = false;
        StateHasChanged();
    }

    private void ReportResult(Iris.Contracts.Results.Result<bool> result)
    {
        // A report counts as a failure when it is null, has Error set, or has Value false. For
        // example, Value false with a blank Message shows "Send failed".
        if (result == null || result.Error || !result.Value)
        {
            var message = string.IsNullOrWhiteSpace(result?.Message) ? "Send failed" : result.Message;
            Snackbar.AddIrisNotification(message, MudBlazor.Severity.Error);
            return;
        }
        // This point is reached only when the result is non-null, has no error and has Value true.
        Snackbar.AddIrisNotification("Message sent", MudBlazor.Severity.Success);
    }
}
