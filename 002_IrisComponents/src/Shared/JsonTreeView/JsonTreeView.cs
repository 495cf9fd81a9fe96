/*
 * Parses the Json parameter into Root once, then shows it as a MudBlazor tree whose rows expand on
 * click. Dense and Hover go to the tree, and Sorted goes to the node component that builds the
 * rows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Text.Json.Nodes;

namespace Iris.Components.Shared.JsonTreeView;

public class JsonTreeView : ComponentBase
{
    [Parameter][EditorRequired] public required string Json { get; set; }
    public JsonNode? Root { get; set; }
    [Parameter] public bool Dense { get; set; } = false;
    [Parameter] public bool Hover { get; set; } = false;
    [Parameter] public bool Sorted { get; set; } = false;

    protected override void OnInitialized()
    {
        // This runs only at initialization, so a later change to Json is not parsed again.
        // Malformed text throws from JsonNode.Parse, and the text null yields a null Root, for
        // which the node component renders no rows.
        Root = JsonNode.Parse(Json);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudTreeView<string>>(0);
        __builder.AddComponentParameter(1, "Dense", Dense);
        __builder.AddComponentParameter(2, "Hover", Hover);
        __builder.AddComponentParameter(3, "ExpandOnClick", true);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder3) =>
        {
            // The whole document is handed to a single node component, which renders only when the
            // root is a JSON object or array.
            __builder3.OpenComponent<JsonTreeViewNode>(5);
            __builder3.AddComponentParameter(6, "Node", Root);
            __builder3.AddComponentParameter(7, "Sorted", Sorted);
            __builder3.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
