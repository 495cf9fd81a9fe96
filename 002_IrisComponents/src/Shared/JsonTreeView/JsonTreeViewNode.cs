/*
 * Walks one level of a parsed JSON tree and emits a JsonTreeViewItem for each child, turning the
 * child's kind into an icon class and a display string. Every child array and every non-empty
 * child object becomes a Nested item whose child content is another JsonTreeViewNode for that
 * child. The tree therefore recurses to any depth with one component per container, and Sorted is
 * handed down at each level. Leaf values, and JSON nulls, which arrive as null nodes, become
 * single rows without children.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Iris.Components.Shared.JsonTreeView;

/// <summary>
/// Renders the members of one JSON object, or the elements of one JSON array keyed by their position,
/// as tree rows, choosing icon and value text by the kind of each member. A plain value renders nothing.
/// </summary>
public class JsonTreeViewNode : ComponentBase
{
    /// <summary>
    /// Null reaches here when the root document is JSON null, and the type check below then renders
    /// nothing.
    /// </summary>
    [Parameter][EditorRequired] public required JsonNode Node { get; set; }
    [Parameter] public bool Sorted { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Node is JsonObject or JsonArray)
        {
            // With Sorted, keys are ordered by the default string comparer; otherwise the object's
            // own key order is kept. Copying into a dictionary relies on keys being unique, which
            // JsonObject already enforces. An array's elements keep their order.
            var children = Node is JsonArray ? Node.AsArray().Select((x, i) => KeyValuePair.Create($"{i}", x)).ToDictionary() : Sorted ? Node.AsObject().OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value) : Node.AsObject().ToDictionary(x => x.Key, x => x.Value);

            // Each child yields at most one row, in the order of the dictionary built above.
            foreach (var item in children)
            {
                // An array's values: strings as they are, other values as their JSON text
                if (item.Value is JsonValue element && Node is JsonArray)
                {
                    // Array values skip the date, Guid and number detection used for object
                    // members, so each one shows its raw text with the same dash icon.
                    __builder.OpenComponent<JsonTreeViewItem>(70);
                    __builder.AddComponentParameter(71, "Key", item.Key);
                    // For [1, "a", true] the rows are keyed 0, 1 and 2 with values 1, a and true.
                    // The string loses its quotes, and the others keep their JSON text.
                    __builder.AddComponentParameter(72, "Value", element.GetValueKind() == JsonValueKind.String ? element.GetValue<string>() : element.ToJsonString());
                    __builder.AddComponentParameter(73, "Icon", "bi-dash-lg");
                    __builder.CloseComponent();
                }
                // Checks to see if the Child Node is a Value Type
                else if (item.Value is JsonValue value)
                {
                    // The kind is read from the underlying JsonElement, and a kind without a case
                    // below adds no row.
                    var type = value.GetValue<JsonElement>().ValueKind;

                    switch (type)
                    {
                        case JsonValueKind.String:
                            // If the Value Type is a string, switch string values (e.g. null | date | guid)
                            var currentValue = value.GetValue<string>();
                            // A string whose text is null is shown exactly like a JSON null, with
                            // the same value and icon.
                            if (currentValue == "null")  // Check if value is null and handle
                            {
                                __builder.OpenComponent<JsonTreeViewItem>(0);
                                __builder.AddComponentParameter(1, "Key", item.Key);
                                __builder.AddComponentParameter(2, "Value", "null");
                                __builder.AddComponentParameter(3, "Icon", "bi-slash-lg");
                                __builder.CloseComponent();
                            }
                            else if (DateTime.TryParse(currentValue, out var resultDate))  // Check if value is DateTime and handle
                            {
                                __builder.OpenComponent<JsonTreeViewItem>(4);
                                __builder.AddComponentParameter(5, "Key", item.Key);
                                __builder.AddComponentParameter(6, "Value", resultDate.ToString());
                                __builder.AddComponentParameter(7, "Icon", "bi-calendar");
                                __builder.CloseComponent();
                            }
                            else if (Guid.TryParse(currentValue, out var resultGuid))  // Check if value is Guid and handle
                            {
                                // A Guid keeps its original text.
                                __builder.OpenComponent<JsonTreeViewItem>(8);
                                __builder.AddComponentParameter(9, "Key", item.Key);
                                __builder.AddComponentParameter(10, "Value", currentValue);
                                __builder.AddComponentParameter(11, "Icon", "bi-key");
                                __builder.CloseComponent();
                            }
                            else
                            {
                                // Any other string is shown as it is, without quotes.
                                __builder.OpenComponent<JsonTreeViewItem>(12);
                                __builder.AddComponentParameter(13, "Key", item.Key);
                                __builder.AddComponentParameter(14, "Value", currentValue);
                                __builder.AddComponentParameter(15, "Icon", "bi-fonts");
                                __builder.CloseComponent();
                            }
                            break;
                        case JsonValueKind.Number:
                            // If the Value Type is a number, switch number values (e.g. int | decimal | float)
                            if (value.TryGetValue<long>(out var resultIntValue))  // Check if value is an int and handle
                            {
                                __builder.OpenComponent<JsonTreeViewItem>(16);
                                __builder.AddComponentParameter(17, "Key", item.Key);
                                // Any JSON integer within long's range lands here, not only values
                                // that fit an int.
                                __builder.AddComponentParameter(18, "Value", resultIntValue.ToString());
                                __builder.AddComponentParameter(19, "Icon", "bi-hash");
                                __builder.CloseComponent();
                            }
                            else if (value.TryGetValue<decimal>(out var resultDecimalValue))
                            {
                                __builder.OpenComponent<JsonTreeViewItem>(20);
                                __builder.AddComponentParameter(21, "Key", item.Key);
                                __builder.AddComponentParameter(22, "Value", resultDecimalValue.ToString());
                                __builder.AddComponentParameter(23, "Icon", "bi-hash");
                                __builder.CloseComponent();
                            }
                            else if (value.TryGetValue<double>(out var resultFloatValue))
                            {
                                __builder.OpenComponent<JsonTreeViewItem>(24);
                                __builder.AddComponentParameter(25, "Key", item.Key);
                                __builder.AddComponentParameter(26, "Value", resultFloatValue.ToString());
                                __builder.AddComponentParameter(27, "Icon", "bi-hash");
                                __builder.CloseComponent();
                            }
                            break;
                        case JsonValueKind.True:
                            // If the Value Type is a boolean, switch boolean value (e.g. true | false)
                            __builder.OpenComponent<JsonTreeViewItem>(28);
                            __builder.AddComponentParameter(29, "Key", item.Key);
                            __builder.AddComponentParameter(30, "Value", "true");
                            __builder.AddComponentParameter(31, "Icon", "bi-check2");
                            __builder.CloseComponent();
                            break;
                        case JsonValueKind.False:
                            __builder.OpenComponent<JsonTreeViewItem>(32);
                            __builder.AddComponentParameter(33, "Key", item.Key);
                            __builder.AddComponentParameter(34, "Value", "false");
                            __builder.AddComponentParameter(35, "Icon", "bi-x");
                            __builder.CloseComponent();
                            break;
                        case JsonValueKind.Null:
                            __builder.OpenComponent<JsonTreeViewItem>(36);
                            __builder.AddComponentParameter(37, "Key", item.Key);
                            __builder.AddComponentParameter(38, "Value", "null");
                            __builder.AddComponentParameter(39, "Icon", "bi-slash-lg");
                            __builder.CloseComponent();
                            break;
                    }
                }
                else if (item.Value is JsonArray)
                {
                    // One row per array member; its elements are the child rows of a nested node.
                    __builder.OpenComponent<JsonTreeViewItem>(40);
                    // Every child array becomes a nested row even when it is empty: "Array 0"
                    // shows an Array label with a 0 chip, and the nested node renders no rows.
                    __builder.AddComponentParameter(41, "Nested", true);
                    __builder.AddComponentParameter(42, "Key", item.Key);
                    __builder.AddComponentParameter(43, "Value", $"Array {item.Value.AsArray().Count}");
                    __builder.AddComponentParameter(44, "Icon", "bi-stack");
                    __builder.AddAttribute(45, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<JsonTreeViewNode>(50);
                        // The child array gets its own node component with the same Sorted flag,
                        // so key ordering applies at every depth.
                        __builder2.AddComponentParameter(51, "Node", item.Value);
                        __builder2.AddComponentParameter(52, "Sorted", Sorted);
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                }
                else if (item.Value is JsonObject)
                {
                    var jsonObject = item.Value.AsObject();
                    // An empty object becomes a leaf row without child content. The item still
                    // recognises its "Object Empty" value by the first word and shows an Object
                    // label with an Empty chip.
                    if (!jsonObject.Any())
                    {
                        __builder.OpenComponent<JsonTreeViewItem>(53);
                        __builder.AddComponentParameter(54, "Key", item.Key);
                        __builder.AddComponentParameter(55, "Value", "Object Empty");
                        __builder.AddComponentParameter(56, "Icon", "bi-braces");
                        __builder.CloseComponent();
                    }
                    else
                    {
                        __builder.OpenComponent<JsonTreeViewItem>(57);
                        __builder.AddComponentParameter(58, "Nested", true);
                        __builder.AddComponentParameter(59, "Key", item.Key);
                        // The count is the number of members, so {"a":1,"b":2} gives "Object 2".
                        __builder.AddComponentParameter(60, "Value", $"Object {jsonObject.Count}");
                        __builder.AddComponentParameter(61, "Icon", "bi-braces");
                        __builder.AddAttribute(62, "ChildContent", (RenderFragment)((__builder2) =>
                        {
                            __builder2.OpenComponent<JsonTreeViewNode>(63);
                            __builder2.AddComponentParameter(64, "Node", item.Value);
                            __builder2.AddComponentParameter(65, "Sorted", Sorted);
                            __builder2.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }
                }
                // If value is null, show it as a null item
                else if (item.Value is null)
                {
                    // JSON null members and array elements arrive as null nodes rather than as
                    // JsonValue, so they land here instead of in the Null case above.
                    __builder.OpenComponent<JsonTreeViewItem>(66);
                    __builder.AddComponentParameter(67, "Key", item.Key);
                    __builder.AddComponentParameter(68, "Value", "null");
                    __builder.AddComponentParameter(69, "Icon", "bi-slash-lg");
                    __builder.CloseComponent();
                }
            }
        }
    }
}
