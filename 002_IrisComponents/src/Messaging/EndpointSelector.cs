/*
 * Offers the endpoints of one connection in a clearable MudSelect. Endpoints is filtered to those
 * whose Address equals SelectedProviderAddress, ignoring case. Each option shows the endpoint's
 * name with its type beside it in secondary text. The selection comes in through Value and goes
 * out through Changed, which reports the whole endpoint first and then its name.
 */
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Messaging;

/// <summary>
/// A select of the endpoints at the chosen connection's address; a choice raises ValueChanged and then
/// SelectedEndpointChanged with the endpoint's name.
/// </summary>
public class EndpointSelector : ComponentBase
{
    [Parameter] public List<EndpointDetails> Endpoints { get; set; }
    [Parameter] public string? SelectedProviderAddress { get; set; }
    [Parameter] public EventCallback<string> SelectedEndpointChanged { get; set; }
    [Parameter] public EndpointDetails? Value { get; set; }
    [Parameter] public EventCallback<EndpointDetails?> ValueChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<EndpointDetails>>(0);
        builder.AddComponentParameter(1, "Value", Value);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<EndpointDetails>(this, Changed));
        builder.AddComponentParameter(3, "Placeholder", "Select Endpoint");
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Variant", Variant.Text);
        builder.AddComponentParameter(6, "Clearable", true);
        // Supplies the text shown in the closed select. The null check covers the empty value left
        // after clearing.
        builder.AddComponentParameter(7, "ToStringFunc", new Func<EndpointDetails, string>(e => e?.Name ?? ""));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(items =>
        {
            // A null Endpoints list yields no options. string.Equals treats two nulls as equal, so
            // endpoints with a null Address match a null selection.
            foreach (var endpoint in (Endpoints ?? []).Where(e => string.Equals(e.Address, SelectedProviderAddress, StringComparison.OrdinalIgnoreCase)))
            {
                items.OpenComponent<MudSelectItem<EndpointDetails>>(9);
                items.AddComponentParameter(10, "Value", endpoint);
                items.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(12, endpoint.Name);
                    item.OpenElement(13, "span");
                    item.AddAttribute(14, "class", "mud-text-secondary ml-2");
                    item.AddContent(15, endpoint.Type);
                    item.CloseElement();
                }));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private async Task Changed(EndpointDetails? endpoint)
    {
        await ValueChanged.InvokeAsync(endpoint);
        // Clearing the select sends null to ValueChanged only. SelectedEndpointChanged fires only
        // for an actual endpoint, so a listener to names never sees the clear.
        if (endpoint is not null) await SelectedEndpointChanged.InvokeAsync(endpoint.Name);
    }
}
