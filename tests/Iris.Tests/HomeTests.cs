/*
 * Tests the home dashboard. The endpoint-type bar chart and the connection doughnut are checked
 * for counts, colours and filter chips, chip colours are checked under a comma-decimal culture,
 * and the Home page is checked for grid filtering, carousel moves, the add dialog and refresh.
 * Chart tests pass endpoint lists built with E directly. Home tests create RabbitMQ connections
 * through IBrokerService and reverse the server's endpoint list, so Home cannot depend on
 * endpoints arriving in connection order.
 */
using Bunit;
using Iris.App.Components;
using Iris.Components.Brokers;
using Iris.Components.Home;
using Iris.Components.Shared;
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Iris.Stubs;
using MudBlazor;

namespace Iris.Tests;

public class HomeTests : AppTestContext
{
    /// <summary>
    /// Only address, name and type vary; every endpoint uses the same provider.
    /// </summary>
    private static EndpointDetails E(string address, string name, string type) => new() { Address = address, Name = name, Type = type, Provider = "rabbitmq" };

    [Fact]
    public void Bar_chart_counts_endpoints_by_type_past_four_types_and_a_chip_raises_its_filter()
    {
        IReadOnlyCollection<string>? filters = null;
        // There are six endpoints of five types, with Queue appearing twice.
        var endpoints = new[] { "Queue", "Topic", "Queue", "Subscription", "Exchange", "Stream" }.Select((t, i) => E("amqp://a", "e" + i, t)).ToList();
        var cut = Render<ProviderEndpointBarChart>(p => p.Add(c => c.Endpoints, endpoints)
            .Add(c => c.EndpointFiltersUpdated, f => filters = f.ToList()));

        Assert.Equal("6", cut.Find("h1").TextContent);
        // There is one bar per type: Queue counts 2 and the other four types count 1 each.
        Assert.Equal(["2", "1", "1", "1", "1"], cut.FindAll(".chart-value").Select(v => v.TextContent));
        // Stream, the fifth distinct type, gets the same colour as Queue, the first.
        Assert.Equal(cut.Instance.EndpointTypeToColor["Queue"], cut.Instance.EndpointTypeToColor["Stream"]);
        // The second chip is Topic, and clicking it raises a filter list holding only that type.
        cut.FindAll(".iris-chip")[1].Click();
        Assert.Equal(["Topic"], filters);
    }

    [Fact]
    public void Doughnut_slices_keep_their_labels_and_chip_colours_past_eight_connections()
    {
        var addresses = Enumerable.Range(0, 9).Select(i => "amqp://host" + i).Append("amqp://host0/").ToList();
        var cut = Render<ConnectionDoughnut>(p => p.Add(c => c.Connections, addresses.Select(a => E(a, "q", "Queue")).ToList()));

        var slices = cut.FindAll(".chart-slice");
        var chips = cut.FindAll(".iris-chip");
        Assert.Equal(10, slices.Count);
        Assert.Equal(10, chips.Count);
        for (var i = 0; i < 10; i++)
        {
            Assert.StartsWith(addresses[i].Replace("https:", "").Replace("/", "") + ":", slices[i].QuerySelector("title")!.TextContent);
            // The chip's style holds color:rgb(r, g, b), and the matching slice stroke must be
            // rgba with the same r, g, b.
            var rgb = chips[i].GetAttribute("style")!.Split("color:rgb(")[1].Split(')')[0];
            Assert.StartsWith("rgba(" + rgb + ",", slices[i].QuerySelector("circle")!.GetAttribute("stroke"));
        }
    }

    [Fact]
    public void Chip_background_alpha_keeps_a_decimal_point_in_a_comma_culture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma; the alpha must still come out as 0.3. The culture is
        // restored in finally because CurrentCulture stays set on the test thread.
        System.Globalization.CultureInfo.CurrentCulture = new("de-DE");
        try
        {
            var cut = Render<IrisChip>(p => p.Add(c => c.Color, "33, 150, 243").Add(c => c.Text, "Queue"));
            Assert.Contains("background-color:rgba(33, 150, 243, 0.3);", cut.Find(".iris-chip").GetAttribute("style"));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    private async Task<IRenderedComponent<Home>> RenderHomeWithConnectionsAsync(params string[] uris)
    {
        foreach (var uri in uris)
            await Services.GetRequiredService<IBrokerService>().CreateConnectionAsync(new ConnectionData { Provider = "RabbitMQ", Uri = uri });
        // A server may list endpoints in another order than its connections.
        Services.GetRequiredService<IrisServer>().Endpoints.Reverse();
        var cut = Render<Home>();
        // Home has loaded once the bar chart has drawn a bar.
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".chart-bar")), TimeSpan.FromSeconds(10));
        return cut;
    }

    [Fact]
    public async Task Home_chip_narrows_the_grid_and_a_double_click_on_a_row_goes_to_messaging()
    {
        var cut = await RenderHomeWithConnectionsAsync("amqp://a");
        // The splash screen is hidden once Home has loaded.
        JSInterop.VerifyInvoke("irisSplash.hide");

        cut.FindComponent<ProviderEndpointBarChart>().FindAll(".iris-chip").Single(c => c.TextContent == "Exchange").Click();
        // Filtering on Exchange leaves two rows, amq.topic and orders.events.
        cut.WaitForAssertion(() => Assert.Equal(["amq.topic", "orders.events"], cut.FindAll("tbody tr td:first-child").Select(c => c.TextContent)));

        // Detail = 2 is the browser's click count, so the row handler treats this click as a
        // double click.
        cut.Find("tbody tr").Click(new MouseEventArgs { Detail = 2 });
        cut.WaitForAssertion(() => Assert.EndsWith("/Messaging?Provider=amqp%3A%2F%2Fa&Endpoint=amq.topic", Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public async Task Home_carousel_switches_the_grid_and_moves_to_the_connection_chosen_in_the_doughnut()
    {
        var cut = await RenderHomeWithConnectionsAsync("amqp://a", "amqp://b", "amqp://c");
        var carousel = cut.FindComponent<ProviderCarousel>();

        carousel.Find("button[aria-label='Next']").Click();
        cut.WaitForAssertion(() => Assert.Contains("amqp://b", cut.FindComponent<ProviderEndpointCard>().Find("h6").TextContent));

        cut.FindComponent<ConnectionDoughnut>().FindAll(".iris-chip").Single(c => c.TextContent == "amqp:c").Click();
        cut.WaitForAssertion(() => Assert.Equal(2, carousel.Instance.Carousel.SelectedIndex));
        cut.WaitForAssertion(() => Assert.Contains("amqp://c", cut.FindComponent<ProviderEndpointCard>().Find("h6").TextContent));
    }

    [Fact]
    public async Task Home_adds_a_first_connection_through_the_dialog_and_shows_it()
    {
        var cut = Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<Home>(0); b.CloseComponent(); })));
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Contains("Add Connection")).Click(), TimeSpan.FromSeconds(10));
        var select = cut.WaitForComponent<MudSelect<SupportedProvider>>();
        cut.WaitForAssertion(() => Assert.NotNull(cut.FindComponent<AddConnectionDialog>().Instance.SupportedProviders));
        await cut.InvokeAsync(() => select.Instance.SelectOption(cut.FindComponent<AddConnectionDialog>().Instance.SupportedProviders!.First(p => p.Name == "RabbitMQ")));
        cut.FindComponent<RabbitMqConnectionData>().Find("input").Change("amqp://a");
        cut.FindAll("button").First(b => b.TextContent.Trim() == "Connect").Click();

        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tbody tr").Count));
        Assert.Contains("amqp://a", cut.FindComponent<ProviderCarousel>().Markup);
    }

    [Fact]
    public async Task Home_charts_follow_refresh_endpoints_after_a_connection_is_added_elsewhere()
    {
        var cut = await RenderHomeWithConnectionsAsync("amqp://a");
        // This connection is added outside the page, so Home shows it only after a refresh.
        await Services.GetRequiredService<IBrokerService>().CreateConnectionAsync(new ConnectionData { Provider = "RabbitMQ", Uri = "amqp://b" });

        cut.FindComponents<RefreshButton>().Single(b => b.Instance.Title == "Refresh Endpoints").Find("button").Click();

        // There are ten endpoints in all: five for each of the two connections.
        cut.WaitForAssertion(() => Assert.Equal("10", cut.FindComponent<ProviderEndpointBarChart>().Find("h1").TextContent), TimeSpan.FromSeconds(10));
        Assert.Equal(2, cut.FindComponent<ConnectionDoughnut>().FindAll(".chart-slice").Count);
    }

    /// <summary>
    /// Skipping OnAfterRenderAsync keeps Home from loading anything. Added feeds the protected
    /// connection handler a success result, as if the add dialog had finished.
    /// </summary>
    private class HomeBeforeEndpoints : Home
    {
        protected override Task OnAfterRenderAsync(bool firstRender) => Task.CompletedTask; // nothing has loaded yet
        public Task Added(CreateConnectionResponse response) => HandleConnectionResultAsync(new Success<CreateConnectionResponse>(response, "ok"));
    }

    [Fact]
    public async Task Home_takes_a_connection_added_before_the_endpoints_have_loaded()
    {
        var cut = Render<HomeBeforeEndpoints>();

        await cut.InvokeAsync(() => cut.Instance.Added(new CreateConnectionResponse { Address = "amqp://a", Endpoints = [E("amqp://a", "q", "Queue")] }));

        // FindComponent throws when the component is absent, so this line asserts that the
        // doughnut loader is rendered for the new connection.
        cut.FindComponent<ConnectionDoughnutLoader>();
    }
}
