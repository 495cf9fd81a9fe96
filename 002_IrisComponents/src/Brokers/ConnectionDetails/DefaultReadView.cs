/*
 * Builds the read panel for one provider by hand with a render tree. It shows an endpoint picker,
 * then a row of live-queue buttons, then an optional dead-letter section, then a hint line.
 * Endpoints are fetched from the broker service every time parameters are set. The picker's
 * selection is stored in _endpoint, and each button stays disabled until that field is non-null. A
 * click goes through Read, which opens MessageReaderDialog with the chosen endpoint, the
 * capabilities, a start mode of "Peek" or "Receive", and a dead-letter flag.
 */
using Iris.Components.Messaging;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Brokers.ConnectionDetails;

/// <summary>
/// Renders peek and receive buttons for a provider, showing each one only when the matching
/// capability flag is set. A button opens the message reader on the chosen endpoint and runs its read there.
/// </summary>
public class DefaultReadView : ComponentBase, IConnectionReadView
{
    /// <summary>
    /// The address of this provider is handed to the endpoint selector. Selection among the
    /// endpoints is left to the selector.
    /// </summary>
    [Parameter] public required Provider Provider { get; set; }
    /// <summary>
    /// Each of the four flags controls one button. A flag that is false means its button is never
    /// added to the tree.
    /// </summary>
    [Parameter] public required ReaderCapabilitiesDto Capabilities { get; set; }

    [Inject] private IBrokerService BrokerService { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Starts empty so the selector can render before the first fetch completes.
    /// </summary>
    private List<EndpointDetails> _endpoints = new();
    /// <summary>
    /// Stays null until the user picks an endpoint in the selector. While it is null, every read
    /// button is disabled.
    /// </summary>
    private EndpointDetails? _endpoint;

    /// <summary>
    /// Reloads the full, unfiltered endpoint list on every parameter change. Filtering by provider
    /// is not done here; only Provider.Address goes to the selector.
    /// </summary>
    protected override async Task OnParametersSetAsync() => _endpoints = await BrokerService.GetEndpointsAsync();

    /// <summary>
    /// The null-forgiving _endpoint! depends on the buttons being disabled while no endpoint is
    /// chosen. The dictionary keys must match MessageReaderDialog's parameter names. For example,
    /// the "Peek Dead Letter" button calls Read("Peek", true), which gives the dialog the title
    /// "Read &lt;endpoint name&gt;" with StartWith "Peek" and DeadLetter true.
    /// </summary>
    private Task Read(string startWith, bool deadLetter) => DialogService.ShowAsync<MessageReaderDialog>($"Read {_endpoint!.Name}",
        new DialogParameters { ["Endpoint"] = _endpoint, ["Capabilities"] = Capabilities, ["StartWith"] = startWith, ["DeadLetter"] = deadLetter },
        new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true });

    /// <summary>
    /// Each call site keeps a constant sequence number so the renderer can match frames between
    /// renders. The numbers must stay fixed per site even when they are not contiguous.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudStack>(0);
        builder.AddComponentParameter(1, nameof(MudBlazor.MudStack.Spacing), 3);
        builder.AddAttribute(2, nameof(MudBlazor.MudStack.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder2) =>
        {
            // Value and ValueChanged form a two-way binding. Because the callback is created with
            // this as receiver, assigning _endpoint re-renders the component, and that re-render
            // updates the buttons' Disabled state.
            builder2.OpenComponent<EndpointSelector>(43);
            builder2.AddComponentParameter(44, nameof(EndpointSelector.Endpoints), _endpoints);
            builder2.AddComponentParameter(45, nameof(EndpointSelector.SelectedProviderAddress), Provider.Address);
            builder2.AddComponentParameter(46, nameof(EndpointSelector.Value), _endpoint);
            builder2.AddComponentParameter(47, nameof(EndpointSelector.ValueChanged), EventCallback.Factory.Create<EndpointDetails?>(this, e => _endpoint = e));
            builder2.CloseComponent();
            builder2.OpenComponent<MudBlazor.MudStack>(3);
            builder2.AddComponentParameter(4, nameof(MudBlazor.MudStack.Row), true);
            builder2.AddComponentParameter(5, nameof(MudBlazor.MudStack.Spacing), 2);
            builder2.AddAttribute(6, nameof(MudBlazor.MudStack.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
            {
                // If neither CanPeek nor CanReceive is set, this row stack renders with no
                // children.
                if (Capabilities.CanPeek)
                {
                    builder3.OpenComponent<MudBlazor.MudButton>(7);
                    builder3.AddComponentParameter(8, nameof(MudBlazor.MudButton.Variant), MudBlazor.Variant.Outlined);
                    builder3.AddComponentParameter(9, nameof(MudBlazor.MudButton.StartIcon), Icons.Material.Outlined.Visibility);
                    // The Disabled check is made again on each render, so it follows the current
                    // selection.
                    builder3.AddComponentParameter(140, nameof(MudBlazor.MudButton.Disabled), _endpoint is null);
                    // The false argument reads from the live endpoint and not from its dead-letter
                    // store.
                    builder3.AddComponentParameter(141, nameof(MudBlazor.MudButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Read("Peek", false)));
                    builder3.AddAttribute(10, nameof(MudBlazor.MudButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                    {
                        builder4.AddMarkupContent(11, @"
                Peek
            ");
                    }));
                    builder3.CloseComponent();
                }
                if (Capabilities.CanReceive)
                {
                    builder3.OpenComponent<MudBlazor.MudButton>(12);
                    builder3.AddComponentParameter(13, nameof(MudBlazor.MudButton.Variant), MudBlazor.Variant.Outlined);
                    builder3.AddComponentParameter(14, nameof(MudBlazor.MudButton.StartIcon), Icons.Material.Outlined.Inbox);
                    builder3.AddComponentParameter(190, nameof(MudBlazor.MudButton.Disabled), _endpoint is null);
                    builder3.AddComponentParameter(191, nameof(MudBlazor.MudButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Read("Receive", false)));
                    builder3.AddAttribute(15, nameof(MudBlazor.MudButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                    {
                        builder4.AddMarkupContent(16, @"
                Receive
            ");
                    }));
                    builder3.CloseComponent();
                }
            }));
            builder2.CloseComponent();
            // The divider, the heading and the dead-letter row appear only when at least one
            // dead-letter flag is set. If both flags are false, the section is skipped entirely.
            if (Capabilities.CanPeekDeadLetter || Capabilities.CanReceiveDeadLetter)
            {
                builder2.OpenComponent<MudBlazor.MudDivider>(17);
                builder2.CloseComponent();
                builder2.AddMarkupContent(18, @"
        ");
                builder2.OpenComponent<MudBlazor.MudText>(19);
                builder2.AddComponentParameter(20, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.subtitle2);
                builder2.AddAttribute(21, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    builder3.AddContent(22, "Dead Letter");
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(23, @"
        ");
                builder2.OpenComponent<MudBlazor.MudStack>(24);
                builder2.AddComponentParameter(25, nameof(MudBlazor.MudStack.Row), true);
                builder2.AddComponentParameter(26, nameof(MudBlazor.MudStack.Spacing), 2);
                builder2.AddAttribute(27, nameof(MudBlazor.MudStack.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
                {
                    // Same pattern as the live row, but each button passes true for the
                    // dead-letter argument.
                    if (Capabilities.CanPeekDeadLetter)
                    {
                        builder3.OpenComponent<MudBlazor.MudButton>(28);
                        builder3.AddComponentParameter(29, nameof(MudBlazor.MudButton.Variant), MudBlazor.Variant.Outlined);
                        builder3.AddComponentParameter(30, nameof(MudBlazor.MudButton.StartIcon), Icons.Material.Outlined.Visibility);
                        builder3.AddComponentParameter(350, nameof(MudBlazor.MudButton.Disabled), _endpoint is null);
                        // Maps to Read("Peek", true): a peek on the dead-letter side of the chosen
                        // endpoint.
                        builder3.AddComponentParameter(351, nameof(MudBlazor.MudButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Read("Peek", true)));
                        builder3.AddAttribute(31, nameof(MudBlazor.MudButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                        {
                            builder4.AddMarkupContent(32, @"
                    Peek Dead Letter
                ");
                        }));
                        builder3.CloseComponent();
                    }
                    if (Capabilities.CanReceiveDeadLetter)
                    {
                        builder3.OpenComponent<MudBlazor.MudButton>(33);
                        builder3.AddComponentParameter(34, nameof(MudBlazor.MudButton.Variant), MudBlazor.Variant.Outlined);
                        builder3.AddComponentParameter(35, nameof(MudBlazor.MudButton.StartIcon), Icons.Material.Outlined.Inbox);
                        builder3.AddComponentParameter(400, nameof(MudBlazor.MudButton.Disabled), _endpoint is null);
                        // Maps to Read("Receive", true): a receive on the dead-letter side.
                        builder3.AddComponentParameter(401, nameof(MudBlazor.MudButton.OnClick), EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Read("Receive", true)));
                        builder3.AddAttribute(36, nameof(MudBlazor.MudButton.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder4) =>
                        {
                            builder4.AddMarkupContent(37, @"
                    Receive Dead Letter
                ");
                        }));
                        builder3.CloseComponent();
                    }
                }));
                builder2.CloseComponent();
            }
            // The caption is rendered regardless of which capabilities are set.
            builder2.OpenComponent<MudBlazor.MudText>(38);
            builder2.AddComponentParameter(39, nameof(MudBlazor.MudText.Typo), MudBlazor.Typo.caption);
            builder2.AddComponentParameter(40, nameof(MudBlazor.MudText.Class), "mt-2");
            builder2.AddAttribute(41, nameof(MudBlazor.MudText.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((builder3) =>
            {
                builder3.AddMarkupContent(42, @"
        Choose an endpoint; a button opens the reader with its messages.
    ");
            }));
            builder2.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
