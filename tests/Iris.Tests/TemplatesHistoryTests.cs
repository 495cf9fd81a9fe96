/*
 * Tests for templates and send history. The resolver fills {{...}} expressions, TemplateFieldModel
 * converts between JSON, package property data and editable fields, and TemplatesState raises
 * change events. The Templates and History pages are tested for search, duplicate, rename and
 * expanding rows. Page<T> renders a page inside MainLayout. TwoSends creates one RabbitMQ
 * connection and then sends to two endpoints in order, so history lists "payments" before
 * "orders".
 */
using Bunit;
using Iris.App.Components;
using Iris.Components.History;
using Iris.Components.Templates;
using Iris.Contracts.Assemblies.Models;
using Iris.Contracts.Templates.Models;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

public class TemplatesHistoryTests : AppTestContext
{
    /// <summary>
    /// The page is built as the layout's body, so it renders inside the shell.
    /// </summary>
    private IRenderedComponent<MainLayout> Page<T>() where T : IComponent =>
        Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<T>(0); b.CloseComponent(); })));

    [Fact]
    public async Task Resolver_replaces_expressions_and_keeps_numbers_numbers()
    {
        // The input mixes a known expression, a numeric one, an unknown one, and plain text that
        // only looks like an expression.
        var json = await Services.GetRequiredService<ITemplateResolver>()
            .ResolveAsync("""{"At":"{{now()}}","N":"{{randomInt(5, 6)}}","X":"{{nope()}}","S":"now()"}""");

        var at = System.Text.Json.JsonDocument.Parse(json).RootElement.GetProperty("At").GetDateTimeOffset();
        // now() must yield a timestamp from within the last minute.
        Assert.InRange(DateTimeOffset.Now - at, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        Assert.DoesNotContain("\\u", json); // "+01:00" as it is, not escaped
        // randomInt(5, 6) is written as the number 5 without quotes. {{nope()}} stays as written,
        // and "now()" without braces is left alone.
        Assert.EndsWith("\",\"N\":5,\"X\":\"{{nope()}}\",\"S\":\"now()\"}", json);
    }

    [Fact]
    public void Field_model_round_trips_json()
    {
        // Covers string, int, decimal, bool, a string array, an object with a null member and an
        // object array. The Id holds an expression.
        const string json = """{"Id":"{{newGuid()}}","Name":"a","Count":3,"Price":1.5,"Ok":true,"Tags":["x","y"],"Ship":{"City":null},"Lines":[{"Sku":"s"}]}""";

        var fields = TemplateFieldModel.FromJson(json);

        // Parsing and reserialising through JsonNode evens out the formatting, so the comparison
        // checks content and property order.
        Assert.Equal(json, System.Text.Json.Nodes.JsonNode.Parse(TemplateFieldModel.ToJson(fields))!.ToJsonString());
        Assert.Equal(["string", "string", "int", "decimal", "bool", "string[]", "object", "object[]"], fields.Select(f => f.TypeName));
        // The expression is stored without its braces.
        Assert.Equal("newGuid()", fields[0].Expression);
    }

    [Fact]
    public void Field_model_from_a_package_type_takes_keyword_types_and_nested_fields()
    {
        // The property data uses CLR names such as Int32 and Boolean, and the fields must map
        // these to the keywords int and bool.
        var props = new List<PropertyData>
        {
            new() { Name = "Quantity", TypeName = "Int32" },
            new() { Name = "Paid", TypeName = "Boolean" },
            new() { Name = "Status", TypeName = "OrderStatus", Kind = TypeKind.Enum, EnumValues = ["Created", "Paid"] },
            new() { Name = "Tags", TypeName = "List<String>", Kind = TypeKind.Array, GenericArguments = ["String"] },
            new() { Name = "ShipTo", TypeName = "Address", Kind = TypeKind.Class, Children = [new() { Name = "Zip", TypeName = "Int32" }] },
        };
        var fields = props.Select(TemplateFieldModel.FromPropertyData).ToList();
        // A double 2.0 in an int field is written as 2. Paid keeps its false default and the
        // nested Zip keeps 0.
        fields[0].Value = 2.0;
        fields[2].Value = "Paid";
        fields[3].PrimitiveItems!.Add("t");

        Assert.Equal("""{"Quantity":2,"Paid":false,"Status":"Paid","Tags":["t"],"ShipTo":{"Zip":0}}""",
            System.Text.Json.Nodes.JsonNode.Parse(TemplateFieldModel.ToJson(fields))!.ToJsonString());
        Assert.Equal(["int", "bool"], fields.Take(2).Select(f => f.TypeName));
    }

    [Fact]
    public async Task Loading_templates_raises_no_change_but_saving_does()
    {
        var state = Services.GetRequiredService<TemplatesState>();
        var changes = 0;
        state.TemplateStateChanged += () => changes++;
        var template = new Template { Name = "t1", Json = "{}" };

        await state.CreateTemplateAsync(template);
        await state.GetTemplatesAsync();
        await state.UpdateTemplateAsync(template, false);

        // Of create, load and update, exactly one call raises TemplateStateChanged.
        // ITemplatesState also resolves to the same instance as the concrete state.
        Assert.Equal(1, changes);
        Assert.Same(state, Services.GetRequiredService<ITemplatesState>());
    }

    [Fact]
    public async Task Templates_page_searches_and_duplicates()
    {
        var state = Services.GetRequiredService<TemplatesState>();
        foreach (var name in new[] { "Orders-test", "Invoices-test" })
            await state.CreateTemplateAsync(new Template { Name = name, Json = "{}" });
        var cut = Page<Templates>();

        cut.WaitForAssertion(() => Assert.Contains("Invoices-test", cut.Markup));
        // Lower-case text still matches "Orders-test", so the search ignores case. The second card
        // button then duplicates the one template left.
        cut.Find(".mud-toolbar input").Input("orders-t");
        Assert.DoesNotContain("Invoices-test", cut.Markup);
        cut.FindAll(".mud-grid .mud-paper button")[1].Click(); // Preview, Duplicate, Rename, ...

        cut.WaitForAssertion(() => Assert.Contains("Orders-test (Copy)", cut.Markup));
    }

    [Fact]
    public void AddFieldDialog_adds_only_with_a_name()
    {
        // The dialog provider must be rendered for ShowAsync to have a host.
        var cut = Render<MudDialogProvider>();
        cut.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<AddFieldDialog>("Add Field"));
        var add = () => cut.FindAll("button").Single(b => b.TextContent.Contains("Add Field"));

        // The Add Field button stays disabled until the name input has text.
        Assert.True(add().HasAttribute("disabled"));
        cut.Find("input").Input("Customer");
        Assert.False(add().HasAttribute("disabled"));
    }

    [Fact]
    public void Template_card_rename_focuses_the_name_field_each_time()
    {
        var cut = Render<TemplateCard>(p => p.Add(c => c.Template, new Template { Name = "t" }).Add(c => c.FullMode, true));
        // Runs twice, to show that focus is requested again on a second rename and not only the
        // first.
        foreach (var _ in new[] { 1, 2 })
        {
            cut.FindAll("button")[2].Click(); // Preview, Duplicate, Rename, ...
            // Compares the input's element reference id with the last focus call made through JS
            // interop.
            cut.WaitForAssertion(() => Assert.Equal(cut.Find("input").GetAttribute("blazor:elementReference"),
                JSInterop.Invocations["Blazor._internal.domWrapper.focus"].Select(i => ((ElementReference)i.Arguments[0]!).Id).LastOrDefault()));
            // Blurring ends the rename, so the next click starts a fresh one.
            cut.Find("input").Blur();
        }
    }

    [Fact]
    public void Numeric_field_reads_a_stored_string_as_the_template_json_writes_it_in_a_comma_culture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so a culture-dependent parse of "3.5" would
        // not give 3.5. The finally block restores the culture for later tests.
        System.Globalization.CultureInfo.CurrentCulture = new("de-DE");
        try
        {
            var cut = Render<TemplateField>(p => p.Add(f => f.Field, new TemplateFieldModel { TypeName = "decimal", Value = "3.5" }));
            Assert.Equal(3.5, cut.FindComponent<MudNumericField<double>>().Instance.Value);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    private IRenderedComponent<MainLayout> HistoryAfterTwoSends()
    {
        TwoSends();
        return Page<Iris.Components.History.History>();
    }

    private void TwoSends()
    {
        Services.GetRequiredService<Iris.Components.Brokers.IBrokerService>()
            .CreateConnectionAsync(new() { Provider = "RabbitMQ", Uri = "amqp://localhost" }).Wait();
        foreach (var endpoint in new[] { "orders", "payments" })
            Services.GetRequiredService<Iris.Components.Messaging.IMessageService>()
                .SendMessageAsync(new() { Address = "amqp://localhost", MessageType = endpoint, Data = """{"id":1}""" }).Wait();
    }

    [Fact]
    public async Task Side_panels_list_the_templates_and_the_sends()
    {
        TwoSends();
        await Services.GetRequiredService<TemplatesState>().CreateTemplateAsync(new Template { Name = "Panel-test", Json = "{}" });

        var history = Render<HistoryPanel>();
        var templates = Render<TemplatesPanel>();

        // Newest first, because the "payments" send came second.
        history.WaitForAssertion(() => Assert.Equal(["payments", "orders"], history.FindAll(".text-truncate").Select(e => e.TextContent)));
        templates.WaitForAssertion(() => Assert.Contains("Panel-test", templates.Markup));
    }

    [Fact]
    public void History_shows_sends_newest_first_and_searches()
    {
        var cut = HistoryAfterTwoSends();

        cut.WaitForAssertion(() => Assert.Equal(["payments", "orders"],
            cut.FindAll("tbody tr").Select(r => r.Children[3].TextContent)));
        // "ord" keeps only the orders row.
        cut.Find(".mud-table-toolbar input").Input("ord");
        Assert.Single(cut.FindAll("tbody tr"));
    }

    [Fact]
    public void History_row_expands_to_its_json()
    {
        var cut = HistoryAfterTwoSends();

        cut.WaitForElement("tbody tr button").Click();

        // The expanded JSON includes the address the message was sent to.
        cut.WaitForAssertion(() => Assert.Contains("amqp://localhost", cut.Find(".mud-table-body").TextContent));
    }

    [Fact]
    public void History_searches_past_a_detail_without_a_value_and_a_record_without_details()
    {
        // Records are added straight to the server's history: one whose detail value is null and
        // one with no details at all.
        var history = Services.GetRequiredService<IrisServer>().History;
        history.Add(new() { Action = "Messaging.Sent", Target = "orders", Details = """{"Note":null}""" });
        history.Add(new() { Action = "Messaging.Sent", Target = "payments" });
        var cut = Page<Iris.Components.History.History>();
        // Expanding this record shows the placeholder text instead of details.
        cut.WaitForElements("tbody tr button")[1].Click();
        Assert.Contains("No Additional Details", cut.Find(".mud-table-body").TextContent);

        // Searching must get past both records and end with the empty-table text.
        cut.Find(".mud-table-toolbar input").Input("zzz");
        Assert.Contains("No History", cut.Find(".mud-table-body").TextContent);
    }
}
