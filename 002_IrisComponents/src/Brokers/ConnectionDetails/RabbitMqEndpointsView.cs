/*
 * Lists the queues and exchanges that belong to one provider, showing a small spinner until the
 * first load finishes. On each parameter set it fetches every endpoint and keeps those whose
 * address matches the provider's, ignoring case. It then splits them by Type into "Queue" and
 * "Exchange", also ignoring case. Endpoints of any other type appear in neither list. Each list
 * renders as a dense MudList of endpoint names, or as a short "none" message when it is empty.
 */
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers.ConnectionDetails;

public class RabbitMqEndpointsView : ComponentBase, IConnectionEndpointsView
{
    [Parameter] public required Provider Provider { get; set; }

    [Inject] private IBrokerService BrokerService { get; set; } = default!;

    /// <summary>
    /// Null means no load has completed yet, and render shows only the spinner. Once set, it stays
    /// non-null, so later reloads keep showing the previous lists until the new ones are assigned.
    /// </summary>
    private IReadOnlyList<EndpointDetails>? _endpoints;
    /// <summary>
    /// The queue and exchange lists start as empty arrays, so render can read Count without a null
    /// check.
    /// </summary>
    private IReadOnlyList<EndpointDetails> _queues = Array.Empty<EndpointDetails>();
    private IReadOnlyList<EndpointDetails> _exchanges = Array.Empty<EndpointDetails>();

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // Returns right after the spinner, so no section markup is emitted before the data
        // arrives.
        if (_endpoints == null)
        {
            builder.OpenComponent<MudBlazor.MudProgressCircular>(0);
            builder.AddComponentParameter(1, nameof(MudBlazor.MudProgressCircular.Indeterminate), true);
            builder.AddComponentParameter(2, nameof(MudBlazor.MudProgressCircular.Size), MudBlazor.Size.Small);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudBlazor.MudStack>(3);
        builder.AddComponentParameter(4, nameof(MudBlazor.MudStack.Spacing), 4);
        builder.AddAttribute(5, nameof(MudBlazor.MudStack.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder2) =>
        {
            builder2.OpenElement(6, "section");
            builder2.OpenComponent<MudBlazor.MudText>(7);
            builder2.AddComponentParameter(8, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.subtitle1);
            builder2.AddAttribute(9, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
            {
                builder3.AddContent(10, "Queues");
            }));
            builder2.CloseComponent();
            // An empty queue list shows a text line in place of an empty MudList.
            if (_queues.Count == 0)
            {
                builder2.OpenComponent<MudBlazor.MudText>(11);
                builder2.AddComponentParameter(12, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.body2);
                builder2.AddAttribute(13, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    builder3.AddContent(14, "No queues.");
                }));
                builder2.CloseComponent();
            }
            else
            {
                // Each item carries its EndpointDetails as Value and displays only Name. No
                // selection handler is attached here.
                builder2.OpenComponent<MudBlazor.MudList<EndpointDetails>>(15);
                builder2.AddComponentParameter(16, nameof(MudBlazor.MudList<EndpointDetails>.Dense), true);
                builder2.AddAttribute(17, nameof(MudBlazor.MudList<EndpointDetails>.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    // Items appear in the order the broker service returned them.
                    foreach (var q in _queues)
                    {
                        builder3.OpenComponent<MudBlazor.MudListItem<EndpointDetails>>(18);
                        builder3.AddComponentParameter(19, nameof(MudBlazor.MudListItem<EndpointDetails>.Value), q);
                        builder3.AddAttribute(20, nameof(MudBlazor.MudListItem<EndpointDetails>.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                        {
                            builder4.AddContent(21, q.Name);
                        }));
                        builder3.CloseComponent();
                    }
                }));
                builder2.CloseComponent();
            }
            builder2.CloseElement();
            builder2.AddMarkupContent(22, "\r\n\r\n        ");
            builder2.OpenElement(23, "section");
            builder2.OpenComponent<MudBlazor.MudText>(24);
            builder2.AddComponentParameter(25, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.subtitle1);
            builder2.AddAttribute(26, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
            {
                builder3.AddContent(27, "Exchanges");
            }));
            builder2.CloseComponent();
            // The exchange section follows the same empty-or-list rule as the queue section.
            if (_exchanges.Count == 0)
            {
                builder2.OpenComponent<MudBlazor.MudText>(28);
                builder2.AddComponentParameter(29, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.body2);
                builder2.AddAttribute(30, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    builder3.AddContent(31, "No exchanges.");
                }));
                builder2.CloseComponent();
            }
            else
            {
                builder2.OpenComponent<MudBlazor.MudList<EndpointDetails>>(32);
                builder2.AddComponentParameter(33, nameof(MudBlazor.MudList<EndpointDetails>.Dense), true);
                builder2.AddAttribute(34, nameof(MudBlazor.MudList<EndpointDetails>.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    foreach (var x in _exchanges)
                    {
                        builder3.OpenComponent<MudBlazor.MudListItem<EndpointDetails>>(35);
                        builder3.AddComponentParameter(36, nameof(MudBlazor.MudListItem<EndpointDetails>.Value), x);
                        builder3.AddAttribute(37, nameof(MudBlazor.MudListItem<EndpointDetails>.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                        {
                            builder4.AddContent(38, x.Name);
                        }));
                        builder3.CloseComponent();
                    }
                }));
                builder2.CloseComponent();
            }
            builder2.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Example: with three matching endpoints typed "queue", "Exchange" and "Topic", _queues gets
    /// the first, _exchanges gets the second, and the third is listed nowhere.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        var all = await BrokerService.GetEndpointsAsync();
        _endpoints = all
            .Where(e => string.Equals(e.Address, Provider.Address, StringComparison.OrdinalIgnoreCase))
            .ToList();
        // Both splits are assigned after the await, and the render that follows the lifecycle
        // method picks them up.
        _queues = _endpoints.Where(e => string.Equals(e.Type, "Queue", StringComparison.OrdinalIgnoreCase)).ToList();
        _exchanges = _endpoints.Where(e => string.Equals(e.Type, "Exchange", StringComparison.OrdinalIgnoreCase)).ToList();
    }
}
