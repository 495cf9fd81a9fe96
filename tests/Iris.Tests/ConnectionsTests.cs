/*
 * Drives the broker connections UI with bUnit and checks that adding, validating, deleting,
 * listing and showing connections all agree with IBrokerService. Some tests build state through
 * the dialog clicks and others call IBrokerService before rendering. Every check polls the
 * rendered markup with WaitForAssertion, because the components load their data asynchronously and
 * render more than once. xUnit creates a new class instance for each test, so each test starts
 * from its own test context.
 */
using Bunit;
using Iris.App.Components;
using Iris.Components.Brokers;
using Iris.Components.Brokers.ConnectionDetails;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

public class ConnectionsTests : AppTestContext
{
    /// <summary>
    /// This is the upper bound for every polling assertion below; it covers the several render
    /// passes that asynchronous loading needs.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// It resolves from the same container the rendered components use, so the service-level
    /// assertions see what the UI wrote.
    /// </summary>
    private IBrokerService Brokers => Services.GetRequiredService<IBrokerService>();

    /// <summary>
    /// Connections is hosted in MainLayout's Body rather than rendered alone, so the dialogs the
    /// page opens are found through the same cut.
    /// </summary>
    private IRenderedComponent<MainLayout> RenderConnections() =>
        Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<Connections>(0); b.CloseComponent(); })));

    /// <summary>
    /// First throws while no matching button exists, which makes WaitForAssertion retry until one
    /// renders. The match trims whitespace and ignores case, so "connect" would match "Connect".
    /// When several buttons match, the first one in document order is clicked.
    /// </summary>
    private static void Click(IRenderedComponent<MainLayout> cut, string text) => cut.WaitForAssertion(() =>
        cut.FindAll("button").First(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase)).Click(), Wait);

    [Fact]
    public async Task Added_connection_is_listed_with_its_discovered_endpoints()
    {
        var cut = RenderConnections();
        // The page renders again once it has loaded the brokers that its add dialog offers.
        cut.WaitForAssertion(() => Assert.True(cut.FindComponent<Connections>().RenderCount > 1), Wait);
        Click(cut, "Add Connection");
        // The select exists only after the Add Connection click has rendered the dialog.
        var select = cut.WaitForComponent<MudSelect<SupportedProvider>>(Wait);
        // The option is taken from the dialog's own SupportedProviders list, and SelectOption runs
        // through InvokeAsync on the renderer's dispatcher, where component state changes must
        // happen.
        await cut.InvokeAsync(() => select.Instance.SelectOption(cut.FindComponent<AddConnectionDialog>().Instance.SupportedProviders!.First(p => p.Name == "RabbitMQ")));
        // The first input of the RabbitMQ form holds the connection URI.
        cut.FindComponent<RabbitMqConnectionData>().Find("input").Change("amqp://127.0.0.1:5672");
        Click(cut, "Connect");

        // The card's muted h6 holds the endpoint count. Five is the number of endpoints this
        // context's broker reports for the address, the same count the endpoints table tests
        // expect.
        cut.WaitForAssertion(() => Assert.Equal("5", cut.FindComponent<ConnectionCard>().Find("h6.text-muted").TextContent.Trim()), Wait);
        Assert.Contains("amqp://127.0.0.1:5672", cut.FindComponent<ConnectionCard>().Markup);
    }

    [Fact]
    public async Task Empty_form_is_refused_with_the_required_message()
    {
        var cut = RenderConnections();
        Click(cut, "Add Connection");
        // Connect is pressed with no provider chosen.
        Click(cut, "Connect");

        cut.WaitForAssertion(() => Assert.Contains("Required", cut.FindComponent<AddConnectionDialog>().Markup), Wait);
        // An empty provider list proves the refused form created no connection.
        Assert.Empty(await Brokers.GetProvidersAsync());
    }

    [Fact]
    public async Task Connection_is_deleted_after_confirmation()
    {
        // The connection is created through the service rather than the dialog, so the page starts
        // with exactly one card.
        await Brokers.CreateConnectionAsync(new ConnectionData { Provider = "RabbitMQ", Uri = "amqp://127.0.0.1:5672" });
        var cut = RenderConnections();
        // The danger icon button on the card opens the confirmation modal instead of deleting at
        // once.
        cut.WaitForAssertion(() => cut.FindComponent<ConnectionCard>().Find("button.icon-btn-danger").Click(), Wait);
        Assert.Contains("Are you sure", cut.FindComponent<DeleteConnectionModal>().Markup);
        Click(cut, "Delete");

        cut.WaitForAssertion(() => Assert.Contains("No Connections", cut.Markup), Wait);
        // Deleting the only connection must also drop every endpoint discovered through it.
        Assert.Empty(await Brokers.GetEndpointsAsync());
    }

    [Fact]
    public async Task Connections_panel_lists_the_connections_with_their_endpoint_counts()
    {
        // The Endpoint part of this connection string is the address the panel is expected to show
        // at the second assertion.
        await Brokers.CreateConnectionAsync(new ConnectionData { Provider = "Azure Service Bus", ConnectionString = "Endpoint=sb://iris.servicebus.windows.net/;SharedAccessKey=k" });
        var cut = Render<ConnectionsPanel>();

        cut.WaitForAssertion(() => Assert.Contains("1 active connection", cut.Markup), Wait);
        Assert.Contains("sb://iris.servicebus.windows.net/", cut.Markup);
        // The chip content is the connection's endpoint count.
        Assert.Equal("5", cut.FindComponent<MudChip<string>>().Find(".mud-chip-content").TextContent.Trim());
    }

    [Fact]
    public async Task Details_page_shows_the_connection_endpoints_through_its_broker_view()
    {
        await Brokers.CreateConnectionAsync(new ConnectionData { Provider = "RabbitMQ", Uri = "amqp://127.0.0.1:5672" });
        // Index 0 is the connection just created, since the context has no connections before it
        // (see the empty-form test).
        var id = (await Brokers.GetProvidersAsync())[0].Id;
        var cut = Render<ConnectionDetailsPage>(p => p.Add(d => d.Id, id));

        // The details page picks a broker-specific view; a RabbitMQ connection must get
        // RabbitMqEndpointsView.
        var view = cut.WaitForComponent<RabbitMqEndpointsView>(Wait);
        cut.WaitForAssertion(() => Assert.Contains("orders.events", view.Markup), Wait);
        Assert.Contains("Peek", cut.Markup);
    }

    [Fact]
    public void Amazon_form_keeps_and_shows_the_region_a_connection_already_has()
    {
        var data = new ConnectionData { Region = "eu-west-1" };
        var cut = Render<AmazonConnectionData>(p => p.Add(c => c.Data, data));

        // The stored region code must stay unchanged after rendering, while the input shows its
        // display name.
        Assert.Equal("eu-west-1", data.Region);
        Assert.Equal("Europe (Ireland)", cut.Find("input").GetAttribute("value"));
    }
}
