/*
 * Covers endpoint browsing and messaging: table search, the properties drawer, peek versus
 * receive, send orchestration with repeat, delay and framework envelopes, form validation,
 * re-sending from recent history, the layout reset and dead-letter reads. Most tests first create
 * a RabbitMQ connection at Address through IBrokerService. They then send through
 * IMessageSendOrchestrator or the UI, and check the queue with Peek, which leaves messages in
 * place. Two tests register their own IBrokerService or NavigationManager before rendering, to
 * control when property fetches finish or which base path navigation resolves against.
 */
using System.Diagnostics;
using Bunit;
using Iris.App.Components;
using Iris.Components.Brokers;
using Iris.Components.Endpoints;
using Iris.Components.Endpoints.Pages;
using Iris.Components.Layouts;
using Iris.Components.Messaging;
using Iris.Components.Shared;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Results;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

public class EndpointsMessagingTests : AppTestContext
{
    /// <summary>
    /// Every RabbitMQ test connects to this one address, and Peek reads its "orders" queue.
    /// </summary>
    private const string Address = "amqp://127.0.0.1:5672";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Progress&lt;T&gt; would raise its reports through a captured synchronization context. Report
    /// here appends at once, so every result is present when SendAsync returns.
    /// </summary>
    private class Collect<T> : List<T>, IProgress<T> { public void Report(T value) => Add(value); }

    private IBrokerService Brokers => Services.GetRequiredService<IBrokerService>();
    private IMessageService Messages => Services.GetRequiredService<IMessageService>();

    /// <summary>
    /// It creates the connection, then returns the discovered "orders" endpoint; First throws if
    /// the broker did not report one.
    /// </summary>
    private async Task<EndpointDetails> Orders()
    {
        await Brokers.CreateConnectionAsync(new ConnectionData { Provider = "RabbitMQ", Uri = Address });
        return (await Brokers.GetEndpointsAsync()).First(e => e.Name == "orders");
    }

    /// <summary>
    /// It reads at most ten messages without removing them; Value! expects the peek to succeed.
    /// </summary>
    private async Task<IReadOnlyList<ReceivedMessageDto>> Peek() => (await Messages.PeekMessagesAsync(Address, "orders", 10)).Value!;

    /// <summary>
    /// It sends one {"id":1} message. Repeat, delay, framework and extra properties come from the
    /// container's MessageState, which some tests set beforehand.
    /// </summary>
    private Task Send(EndpointDetails endpoint) => Services.GetRequiredService<IMessageSendOrchestrator>()
        .SendAsync(new SendContext { Json = "{\"id\":1}", Provider = new Provider { Address = Address }, Endpoint = endpoint }, new Collect<Result<bool>>());

    private IRenderedComponent<MainLayout> RenderPage<T>() where T : IComponent =>
        Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<T>(0); b.CloseComponent(); })));

    /// <summary>
    /// It uses Last with an exact, case-sensitive match. When a panel adds a button with the same
    /// text, the most recently rendered one in document order is pressed.
    /// </summary>
    private static void Click(IRenderedComponent<MainLayout> cut, string text) => cut.WaitForAssertion(() =>
        cut.FindAll("button").Last(b => b.TextContent.Trim() == text).Click(), Wait);

    [Fact]
    public async Task Search_finds_an_endpoint_by_part_of_its_name_and_the_drawer_shows_its_properties()
    {
        await Orders();
        var cut = RenderPage<Endpoints>();
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tbody tr.mud-table-row").Count), Wait);

        // "aymen" lies inside "payments", so the search must match any part of a name, not only
        // its start; the fourth column holds the name.
        cut.Find("input[placeholder=Search]").Input("aymen");
        cut.WaitForAssertion(() => Assert.Equal("payments", cut.Find("tbody tr.mud-table-row td:nth-child(4)").TextContent.Trim()), Wait);
        cut.Find("tbody tr.mud-table-row").Click();

        // Clicking the row opens the drawer, whose properties must name the provider.
        cut.WaitForAssertion(() => Assert.Contains("RabbitMQ", cut.FindComponent<EndpointOffcanvas>().Find(".endpoint-properties").TextContent), Wait);
    }

    /// <summary>
    /// Listing IBrokerService again re-implements the interface, so calls through it reach the new
    /// GetEndpointPropertiesAsync below rather than the base one.
    /// </summary>
    private class HeldPropertiesBroker(IrisServer server) : StandInBrokerService(server), IBrokerService
    {
        /// <summary>
        /// It keeps one pending fetch per endpoint name; a second request for the same name
        /// replaces the earlier entry.
        /// </summary>
        public readonly Dictionary<string, TaskCompletionSource<EndpointPropertiesDto?>> Pending = [];

        /// <summary>
        /// The returned task completes only when the test calls SetResult on it.
        /// </summary>
        public new Task<EndpointPropertiesDto?> GetEndpointPropertiesAsync(string address, string endpointName, string? type) =>
            (Pending[endpointName] = new()).Task;
    }

    [Fact]
    public async Task Drawer_keeps_the_selected_endpoint_properties_when_an_earlier_fetch_finishes_last()
    {
        var broker = new HeldPropertiesBroker(new IrisServer());
        Services.AddSingleton<IBrokerService>(broker);
        var cut = Render<EndpointOffcanvas>(p => p.Add(o => o.Endpoint, new EndpointDetails { Address = Address, Name = "orders" }));
        // Switching to payments leaves the orders fetch still pending, so two fetches are open at
        // once.
        cut.Render(p => p.Add(o => o.Endpoint, new EndpointDetails { Address = Address, Name = "payments" }));

        await cut.InvokeAsync(() => broker.Pending["payments"].SetResult(new() { Properties = [new("Name", "payments")] }));
        // The stale orders result arrives after the payments result, the order in which a late
        // reply could overwrite the current one.
        await cut.InvokeAsync(() => broker.Pending["orders"].SetResult(new() { Properties = [new("Name", "orders")] }));

        Assert.Contains("payments", cut.Find(".endpoint-properties").TextContent);
        // The drawer must drop the result for the endpoint that is no longer selected.
        Assert.DoesNotContain("orders", cut.Find(".endpoint-properties").TextContent);
    }

    private class BasePathNavigationManager : NavigationManager
    {
        public BasePathNavigationManager() => Initialize("http://localhost/iris/", "http://localhost/iris/");
        protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
    }

    [Fact]
    public void Messaging_panel_opens_the_messaging_page_under_the_app_base_path()
    {
        var navigation = new BasePathNavigationManager();
        Services.AddSingleton<NavigationManager>(navigation);
        var cut = Render<MessagingPanel>();

        // The panel's last button is the one that opens the messaging page.
        cut.FindAll("button").Last().Click();

        Assert.Equal("http://localhost/iris/Messaging", navigation.Uri);
    }

    [Fact]
    public async Task Peek_keeps_the_messages_and_receive_removes_them()
    {
        var orders = await Orders();
        await Send(orders);
        await Send(orders);
        var cut = RenderPage<Endpoints>();
        // The first row is opened; the read panel then works on the orders queue that Peek
        // inspects.
        cut.WaitForAssertion(() => cut.FindAll("tbody tr.mud-table-row")[0].Click(), Wait);
        Click(cut, "Read");
        Click(cut, "Peek");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".mud-expand-panel").Count), Wait);
        // Peeking through the UI left both messages in the queue.
        Assert.Equal(2, (await Peek()).Count);

        // It sets the count of messages to take to one.
        cut.FindComponent<MudNumericField<int>>().Find("input").Change("1");
        Click(cut, "Receive");
        Click(cut, "Receive");
        // One of two messages is left, so with the count at 1 exactly one was taken across the two
        // Receive clicks.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll(".mud-expand-panel")), Wait);
        Assert.Single(await Peek());
    }

    [Fact]
    public async Task Orchestrator_repeats_after_the_delay_with_the_NServiceBus_envelope_in_the_headers()
    {
        var orders = await Orders();
        var state = Services.GetRequiredService<MessageState>();
        // Repeat 1 means one send beyond the first, two in all, with one second of delay between
        // them.
        state.SetRepeat(1);
        state.SetDelay(1);
        state.SetFramework("NServiceBus");
        var results = new Collect<Result<bool>>();
        var clock = Stopwatch.StartNew();

        await Services.GetRequiredService<IMessageSendOrchestrator>()
            .SendAsync(new SendContext { Json = "{\"id\":1}", Provider = new Provider { Address = Address }, Endpoint = orders }, results);

        // The 0.9 second bound leaves room for timer granularity on the one-second delay.
        Assert.True(clock.Elapsed >= TimeSpan.FromSeconds(0.9));
        // Each result reports its position and the total, in order: message 1 of 2, then message 2
        // of 2.
        Assert.Equal(["Message 1 of 2 sent to orders", "Message 2 of 2 sent to orders"], results.Select(r => r.Message));
        var read = await Peek();
        Assert.All(read, m => Assert.Equal("orders", m.Headers["NServiceBus.EnclosedMessageTypes"]));
        // Comparing the distinct header ids with the message ids in order requires each
        // NServiceBus.MessageId header to equal its own message id and no id to repeat.
        Assert.Equal(read.Select(m => m.Headers["NServiceBus.MessageId"]).Distinct(), read.Select(m => m.MessageId));
        // The sending flag must be cleared once the repeat loop ends.
        Assert.False(state.Sending);
    }

    [Fact]
    public async Task MassTransit_envelope_wraps_the_body_and_the_additional_properties_become_headers()
    {
        var orders = await Orders();
        var state = Services.GetRequiredService<MessageState>();
        state.SetFramework("MassTransit");
        state.AddAdditionalProperty(new DictionaryViewModel { Key = "tenant", Value = "eu" });

        await Send(orders);

        var message = Assert.Single(await Peek());
        // The body is wrapped: the message type is a urn built from the endpoint name, and the
        // original JSON sits under "message".
        Assert.Contains("\"messageType\":[\"urn:message:orders\"],\"message\":{\"id\":1}", message.Body);
        Assert.Equal("eu", message.Headers["tenant"]);
        // The additional property becomes a plain header next to the MassTransit content type.
        Assert.Equal("application/vnd.masstransit+json", message.Headers["Content-Type"]);
    }

    [Fact]
    public async Task Send_without_an_endpoint_reports_a_failure_and_sends_nothing()
    {
        await Orders();
        var results = new Collect<Result<bool>>();

        // The SendContext has no Endpoint.
        await Services.GetRequiredService<IMessageSendOrchestrator>().SendAsync(new SendContext { Json = "{}", Provider = new Provider { Address = Address } }, results);

        // The send reports one error result and puts nothing in the queue.
        Assert.True(Assert.Single(results).Error);
        Assert.Empty(await Peek());
    }

    [Fact]
    public async Task Send_with_no_connection_chosen_is_stopped_by_the_form_validation()
    {
        await Orders();
        var cut = RenderPage<Messaging>();
        // It waits for the editor so the Send button exists before it is clicked.
        cut.WaitForComponent<MessageEditor>(Wait);
        Click(cut, "Send");

        // Validation flags the empty connection choice on the ProviderSelector, and the queue
        // stays empty.
        cut.WaitForAssertion(() => Assert.Contains("Required", cut.FindComponent<ProviderSelector>().Markup), Wait);
        Assert.Empty(await Peek());
    }

    [Fact]
    public async Task Recent_history_lists_the_send_and_re_sends_it()
    {
        await Send(await Orders());
        // RenderPage returns the layout, so the tab list component is looked up inside it.
        var list = RenderPage<RecentHistoryTabList>().FindComponent<RecentHistoryTabList>();
        list.WaitForAssertion(() => Assert.Contains("orders", list.Markup), Wait);
        // The first button re-sends the listed record; the re-send then adds a second history
        // entry, hence two buttons.
        list.Find("button").Click();

        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("button").Count), Wait);
        Assert.Equal(2, (await Peek()).Count);
    }

    [Fact]
    public async Task Recent_history_re_sends_a_record_stored_without_headers_or_properties()
    {
        await Orders();
        // The record's Details JSON holds only Address, Endpoint and Message, with no headers or
        // properties keys for the re-send to read.
        Services.GetRequiredService<IrisServer>().History.Add(new() { Action = Iris.Contracts.Audit.Actions.MessagingSent, Target = "orders",
            Source = Address, When = DateTimeOffset.Now, Details = $$"""{"Address":"{{Address}}","Endpoint":"orders","Message":"{}"}""" });
        var list = RenderPage<RecentHistoryTabList>().FindComponent<RecentHistoryTabList>();
        list.WaitForAssertion(() => Assert.Contains("orders", list.Markup), Wait);
        list.Find("button").Click();

        list.WaitForAssertion(() => Assert.Equal(2, list.FindAll("button").Count), Wait);
        // Nothing was sent before, so the one message in the queue comes from the re-send alone.
        Assert.Single(await Peek());
    }

    [Fact]
    public async Task Reset_in_the_layout_settings_brings_a_moved_tab_back_to_its_default_zone()
    {
        // FilePath is static, so this fresh path also applies to the new LayoutState that the last
        // assertion creates.
        LayoutState.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/layout.json");
        var layout = Services.GetRequiredService<LayoutState>();
        var tabs = await layout.GetLayoutAsync();
        // The recent history tab is moved out of its default zone and saved, so Reset has
        // something to undo.
        tabs.First(t => t is RecentHistoryTabList).AreaIdentifier = "top-dropzone";
        await layout.SaveLayoutAsync(tabs);

        // BeginningContent is a component type, so it is rendered through DynamicComponent.
        var cut = Render<DynamicComponent>(p => p.Add(d => d.Type, Services.GetRequiredService<LayoutSettings>().BeginningContent));
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Reset").Click(), Wait);

        // A new LayoutState reads the file again, which shows that Reset saved the default
        // "bottom-dropzone".
        Assert.Equal("bottom-dropzone", (await new LayoutState().GetLayoutAsync()).First(t => t is RecentHistoryTabList).AreaIdentifier);
    }

    [Fact]
    public async Task Dead_letter_peek_shows_and_receive_takes_the_dead_letters_only()
    {
        const string bus = "sb://bus.servicebus.windows.net/";
        await Brokers.CreateConnectionAsync(new ConnectionData { Provider = "Azure Service Bus", ConnectionString = $"Endpoint={bus};SharedAccessKey=k" });
        var server = Services.GetRequiredService<IrisServer>();
        // Server messages are keyed "address|endpoint", with "|$DeadLetterQueue" appended for the
        // dead-letter queue; each queue gets one message here.
        server.Messages[$"{bus}|orders|$DeadLetterQueue"] = [new ReceivedMessageDto { MessageId = "dead-1", Body = "{}" }];
        server.Messages[$"{bus}|orders"] = [new ReceivedMessageDto { MessageId = "live-1", Body = "{}" }];
        var cut = RenderPage<Endpoints>();
        cut.WaitForAssertion(() => cut.FindAll("tbody tr.mud-table-row").First(r => r.TextContent.Contains("orders")).Click(), Wait);
        Click(cut, "Read");
        // Turning the switch on points peek and receive at the dead-letter queue.
        cut.WaitForComponent<MudSwitch<bool>>(Wait).Find("input").Change(true);

        Click(cut, "Peek");
        cut.WaitForAssertion(() => Assert.Contains("dead-1", Assert.Single(cut.FindAll(".mud-expand-panel")).TextContent), Wait);
        Click(cut, "Receive");
        Click(cut, "Receive");

        cut.WaitForAssertion(() => Assert.Empty(server.Messages[$"{bus}|orders|$DeadLetterQueue"]), Wait);
        // The live queue still holds its only message, so receive took from the dead-letter queue
        // alone.
        Assert.Equal("live-1", Assert.Single((await Messages.PeekMessagesAsync(bus, "orders", 10)).Value!).MessageId);
    }
}
