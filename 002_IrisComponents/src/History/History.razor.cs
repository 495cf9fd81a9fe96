/*
 * Loads the user's audit history through the injected HistoryState and shows a loading flag while
 * that call is awaited. The page re-renders whenever HistoryState raises its change event, and it
 * unsubscribes when disposed. A quick filter matches the search text against each record's action,
 * its target, and the keys and values of its JSON details. Details strings are rebuilt so that
 * values holding serialized JSON objects or arrays become nested nodes. Two components built
 * directly with render-tree calls draw an icon for each kind of action and a details card that
 * switches between a tree view and indented raw JSON.
 */
using Iris.Components.Shared;
using Iris.Contracts.Audit;
using Iris.Contracts.Audit.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Text.Json;
using System.Text.Json.Nodes;


namespace Iris.Components.History;

[Route("/History")]
public partial class History : IrisPageBase, IDisposable
{
    [Inject]
    private HistoryState HistoryState { get; set; }

    public override string Identifier { get; set; } = "History";

    private List<AuditRecord> HistoryRecords { get; set; } = new ();

    public bool Loading = false;

    private string _searchString = "";

    #region Methods
    /// <summary>
    /// Falls back to the raw action string when Actions.DisplayLookup has no entry for it, so an
    /// unknown action still shows text instead of throwing.
    /// </summary>
    private string GetActionDisplay(string action)
    {
        if (Actions.DisplayLookup.ContainsKey(action))
        {
            return Actions.DisplayLookup[action];
        }
        return action;
    }

    #endregion

    #region Lifecycle Methods
    /// <summary>
    /// The list starts empty, so the first initialization always fetches. StateHasChanged is called
    /// before the await so the loading state renders while the call is pending, and again
    /// afterwards to show the records.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if(HistoryRecords == null || HistoryRecords.Count < 1)
        {
            Loading = true;
            StateHasChanged();
            HistoryRecords = await HistoryState.GetUserHistoryAsync(1, 100);
            Loading = false;
            StateHasChanged();
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Blazor runs OnInitialized before OnInitializedAsync, so the page is subscribed before
        // the fetch starts. Dispose must remove this same handler, or HistoryState would keep
        // calling StateHasChanged on a disposed component.
        HistoryState.OnHistoryStateChange += StateHasChanged;
    }

    #endregion

    /// <summary>
    /// An empty or whitespace search matches every record. The checks go cheapest first, so the
    /// details are only parsed when Action and Target do not match. For example, the search "abc"
    /// with Details {"note":"xABCy"} matches through the value, because every comparison ignores
    /// case.
    /// </summary>
    private bool QuickFilter(HistoryRecord x)
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;
        if (x.Action.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;
        if (x.Target.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            return true;
        // Details is parsed on every call as a flat object of string values, and a null Details
        // skips this step. A null value inside it is skipped by the ?. and == true test.
        var dict = x.Details == null ? null : JsonSerializer.Deserialize<Dictionary<string,string>>(x.Details);
        if (dict != null)
        {
            if (dict.Any(c => c.Key.Contains(_searchString, StringComparison.OrdinalIgnoreCase) || c.Value?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) == true))
                return true;
        }
        return false;
    }

    private string ToJson(string details)
    {
        // No details give no JSON, so the details card shows its placeholder.
        return details == null ? null : ToJson(JsonSerializer.Deserialize<Dictionary<string,string>>(details));
    }

    /// <summary>
    /// The dictionary is round-tripped through the serializer to get a JsonObject. Any string value
    /// that starts and ends with matching braces or brackets is then replaced by its parsed node.
    /// For example, {"p":"{\"a\":1}"} becomes {"p":{"a":1}}, while "{oops}" fails to parse and
    /// stays a string.
    /// </summary>
    private string ToJson(Dictionary<string,string> d)
    {
        var root = JsonNode.Parse(JsonSerializer.Serialize(d));
        var transformed = new Dictionary<string, JsonNode>();

        // New values are collected in a separate dictionary because the object cannot be changed
        // while it is being enumerated.
        foreach (var entry in root.AsObject())
        {
            if (entry.Value is JsonValue val && val.GetValueKind() == JsonValueKind.String)
            {
                string raw = val.ToString();
                if ((raw.StartsWith("{") && raw.EndsWith("}")) || 
                    (raw.StartsWith("[") && raw.EndsWith("]")))
                {
                    try 
                    { 
                        transformed[entry.Key] = JsonNode.Parse(raw);
                    } 
                    catch (JsonException) // If inner JSON is invalid, leave it as is
                    { 
                        transformed[entry.Key] = val;
                    } 
                    
                }
                else
                {
                    transformed[entry.Key] = val;
                }
            }
            else
            {
                transformed[entry.Key] = entry.Value;
            }
        }
        // Clearing detaches the original child nodes from root. A JsonNode can belong to only one
        // parent, so the values kept unchanged can only be re-added after this step.
        root.AsObject().Clear();
        foreach (var kvp in transformed)
        {
            root.AsObject().Add(kvp.Key, kvp.Value);
        };

        // Returns compact JSON. Indentation is left to the details card.
        return root.ToJsonString();
    }

    public void Dispose()
    {
        HistoryState.OnHistoryStateChange -= StateHasChanged;
    }
}

/// <summary>
/// Blank actions get an info icon, and the exact Actions.MessagingSent value gets a send icon.
/// Otherwise the text is checked for "created" or "added" (success) and then "deleted" or "removed"
/// (error), and any other action renders nothing. Because the checks run in this order,
/// "ItemCreatedAndRemoved" gets the success icon.
/// </summary>
public class HistoryActionIcon : ComponentBase
{
    [Parameter]
    public string Action { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrWhiteSpace(Action))
        {
            // Each branch uses its own range of sequence numbers, so the renderer's diff treats
            // the branches as different content.
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1,"Size", Size.Small);
            builder.AddComponentParameter(2,"Icon", Theme.IrisIcons.Info);
            builder.AddComponentParameter(3,"Color", Color.Info);
            builder.CloseComponent();
        }
        else if (Action == Actions.MessagingSent)
        {
            builder.OpenComponent<MudIcon>(4);
            builder.AddComponentParameter(5,"Size", Size.Small);
            builder.AddComponentParameter(6,"Icon", Theme.IrisIcons.Send);
            builder.AddComponentParameter(7,"Color", Color.Primary);
            builder.CloseComponent();
        }
        else if (Action.Contains("created", StringComparison.OrdinalIgnoreCase) || Action.Contains("added", StringComparison.OrdinalIgnoreCase))
        {
            builder.OpenComponent<MudIcon>(8);
            builder.AddComponentParameter(9,"Size", Size.Small);
            builder.AddComponentParameter(10,"Icon", Theme.IrisIcons.Success);
            builder.AddComponentParameter(11,"Color", Color.Success);
            builder.CloseComponent();
        }
        else if (Action.Contains("deleted", StringComparison.OrdinalIgnoreCase) || Action.Contains("removed", StringComparison.OrdinalIgnoreCase))
        {
            builder.OpenComponent<MudIcon>(12);
            builder.AddComponentParameter(13,"Size", Size.Small);
            builder.AddComponentParameter(14,"Icon", Theme.IrisIcons.Error);
            builder.AddComponentParameter(15,"Color", Color.Error);
            builder.CloseComponent();
        }
    }
}

/// <summary>
/// The toolbar toggle is two-way bound to _displayFormat. Its callback is created on this
/// component, so choosing "Pretty" or "Raw" re-renders the card.
/// </summary>
public class HistoryDetailRecordCard : ComponentBase
{
    [Parameter]
    public string Json { get; set; }

    private string _displayFormat = "Pretty";

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<IrisCard>(0);
        __builder.AddComponentParameter(1, "Title", "Details");
        __builder.AddAttribute(2, "ToolbarContent", 
        (RenderFragment)delegate(RenderTreeBuilder __builder2)
        {
            __builder2.OpenComponent<MudToggleGroup<string>>(3);
            __builder2.AddComponentParameter(4, "Class", "border-primary");
            __builder2.AddComponentParameter(5, "Outlined", true);
            __builder2.AddComponentParameter(6, "Size", Size.Small);
            __builder2.AddComponentParameter(7, "Rounded", "true");
            __builder2.AddComponentParameter(8, "Value", _displayFormat);
            __builder2.AddComponentParameter(9, "ValueChanged", 
            EventCallback.Factory.Create<string>(this, __value => _displayFormat = __value));
            __builder2.AddAttribute(10, "ChildContent", 
            (RenderFragment)delegate(RenderTreeBuilder __builder3)
            {
                __builder3.OpenComponent<MudToggleItem<string>>(11);
                __builder3.AddComponentParameter(12, "Value", "Pretty");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(14, "\r\n            ");
                __builder3.OpenComponent<MudToggleItem<string>>(15);
                __builder3.AddComponentParameter(16, "Value", "Raw");
                __builder3.CloseComponent();
            });
            __builder2.CloseComponent();
        });
        __builder.AddAttribute(18, "ChildContent", 
        (RenderFragment)delegate(RenderTreeBuilder __builder2)
        {
            // A null Json shows placeholder text and returns early, so neither view is given null
            // to parse.
            if(Json == null)
            {
                __builder2.OpenComponent<MudStack>(19);
                __builder2.AddAttribute(20, "ChildContent", 
                (RenderFragment)delegate(RenderTreeBuilder __builder4)
                {
                    __builder4.OpenComponent<MudText>(21);
                    __builder4.AddAttribute(22, "ChildContent", 
                    (RenderFragment)delegate(RenderTreeBuilder __builder5)
                    {
                        __builder5.AddContent(23, "No Additional Details");
                        
                    });
                    __builder4.CloseComponent();
                    
                });
                
                __builder2.CloseComponent();
                return;
            }
            // Any value other than exactly "Raw", including null, falls through to the tree view.
            if(_displayFormat?.Equals("Raw") ?? false)
            {
                __builder2.OpenElement(24, "pre");
                __builder2.AddContent(25, ToFormattedJson(Json));
                __builder2.CloseElement();
            }
            else
            {
                __builder2.OpenComponent<Iris.Components.Shared.JsonTreeView.JsonTreeView>(26);
                __builder2.AddComponentParameter(27, "Dense", true);
                __builder2.AddComponentParameter(28, "Json", Json);
                __builder2.CloseComponent();
            }

            
        });
        __builder.CloseComponent();
        
    }

    /// <summary>
    /// Parsing and re-serializing with WriteIndented spreads the JSON over several lines with
    /// two-space indentation. For example, {"a":1} prints as a three-line object.
    /// </summary>
    private string ToFormattedJson(string s)
    {
        using var jsonDoc = JsonDocument.Parse(s);
        return JsonSerializer.Serialize(jsonDoc, new JsonSerializerOptions
        {
            WriteIndented = true
        });
    }
}
