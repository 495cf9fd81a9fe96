/*
 * Converts between a tree of editable template fields and template JSON. FromPropertyData builds
 * the tree from a type description, and ToJson writes it as an indented object with expressions as
 * "{{...}}" strings. FromJson rebuilds a tree from such JSON, inferring kinds and type names from
 * the values alone. Class fields hold Children. Arrays hold either object rows in Items, or single
 * values kept as strings in PrimitiveItems and typed by the first generic argument.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Iris.Contracts.Assemblies.Models;

namespace Iris.Components.Templates;

/// <summary>
/// One field of a template in the editor. In the template JSON a field with an expression is written as the string
/// "{{expression}}", which ITemplateResolver replaces when the template is used.
/// </summary>
public class TemplateFieldModel
{
    public string Name { get; set; } = "";
    public string TypeName { get; set; } = "string";
    public TypeKind Kind { get; set; }
    public List<string>? EnumValues { get; set; }
    public List<string>? GenericArguments { get; set; }
    public List<TemplateFieldModel>? Children { get; set; }
    public List<List<TemplateFieldModel>>? Items { get; set; }
    public List<string>? PrimitiveItems { get; set; }
    public object? Value { get; set; }
    public string? Expression { get; set; }
    public bool HasExpression => !string.IsNullOrEmpty(Expression);

    /// <summary>Type names become C# keywords ("Int32" → "int"), the names the editors know; an array of single values gets a list of them.</summary>
    public static TemplateFieldModel FromPropertyData(PropertyData p) => new()
    {
        Name = p.Name, TypeName = TemplateFunctions.Keyword(p.TypeName), Kind = p.Kind, EnumValues = p.EnumValues?.ToList(),
        GenericArguments = p.GenericArguments?.Select(TemplateFunctions.Keyword).ToList(),
        Children = p.Children?.Select(FromPropertyData).ToList(),
        PrimitiveItems = p.Kind == TypeKind.Array && p.Children == null ? [] : null
    };

    public static string ToJson(List<TemplateFieldModel> fields) =>
        ToObject(fields).ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

    /// <summary>Names, kinds and types are read from the JSON: objects become Class fields, arrays Array fields.</summary>
    public static List<TemplateFieldModel> FromJson(string json) => JsonNode.Parse(json) is JsonObject o ? FromObject(o) : [];

    private static JsonObject ToObject(IEnumerable<TemplateFieldModel> fields)
    {
        var o = new JsonObject();
        foreach (var f in fields) o[f.Name] = f.ToNode();
        return o;
    }

    /// <summary>
    /// An expression takes precedence over Kind and Value. A single-value array types its items by
    /// the first generic argument, or string when there is none.
    /// </summary>
    private JsonNode? ToNode() => HasExpression ? JsonValue.Create("{{" + Expression + "}}") : Kind switch
    {
        TypeKind.Class => ToObject(Children ?? []),
        TypeKind.Array when PrimitiveItems != null =>
            new JsonArray(PrimitiveItems.Select(i => Scalar(GenericArguments?.FirstOrDefault() ?? "string", i)).ToArray()),
        TypeKind.Array => new JsonArray((Items ?? []).Select(i => (JsonNode?)ToObject(i)).ToArray()),
        _ => Scalar(TypeName, Value)
    };

    private static JsonNode? Scalar(string typeName, object? value)
    {
        // Non-numeric or missing values become 0, e.g. "abc" in an int field writes 0. Text parses
        // with the invariant culture, so "1.5" reads as 1.5 whatever the user's culture.
        var number = value is double d ? d : double.TryParse(value?.ToString(), CultureInfo.InvariantCulture, out d) ? d : 0;
        // bool is true only for a boxed true or a string that parses as true. Integer types
        // truncate toward zero, e.g. 2.9 becomes 2. Other types write the value's text, and a null
        // value stays null.
        return TemplateFunctions.Keyword(typeName) switch
        {
            "bool" => JsonValue.Create(value is true || value is string s && bool.TryParse(s, out var b) && b),
            "int" or "long" or "short" => JsonValue.Create((long)number),
            "decimal" or "double" or "float" => JsonValue.Create(number),
            _ => value == null ? null : JsonValue.Create(value.ToString())
        };
    }

    private static List<TemplateFieldModel> FromObject(JsonObject o) => o.Select(p => FromNode(p.Key, p.Value)).ToList();

    private static TemplateFieldModel FromNode(string name, JsonNode? node)
    {
        // TypeName is inferred from the JSON value, so a round trip can change it, e.g. a double
        // field holding 3 comes back as int.
        var field = new TemplateFieldModel { Name = name, TypeName = TypeOf(node) };
        if (node is JsonObject o)
            (field.Kind, field.Children) = (TypeKind.Class, FromObject(o));
        else if (node is JsonArray a)
        {
            field.Kind = TypeKind.Array;
            // If any element is an object, only the object elements are kept and scalars in the
            // same array are dropped.
            if (a.Any(i => i is JsonObject)) field.Items = a.OfType<JsonObject>().Select(FromObject).ToList();
            else (field.PrimitiveItems, field.GenericArguments) = (a.Select(i => i?.ToString() ?? "").ToList(), [a.Count > 0 ? TypeOf(a[0]) : "string"]);
        }
        else if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String && v.GetValue<string>() is ['{', '{', .. var e, '}', '}'])
            field.Expression = e;
        else if (node is JsonValue value)
            field.Value = value.GetValueKind() switch
            {
                JsonValueKind.Number => value.GetValue<double>(),
                JsonValueKind.True or JsonValueKind.False => value.GetValue<bool>(),
                _ => value.ToString()
            };
        // Numbers are stored as double, booleans as bool, and any other value as its text.
        return field;
    }

    /// <summary>
    /// An array's type is its first element's type plus "[]", and an empty array is "string[]".
    /// </summary>
    private static string TypeOf(JsonNode? node) => node switch
    {
        JsonObject => "object",
        JsonArray a => (a.Count > 0 ? TypeOf(a[0]) : "string") + "[]",
        JsonValue v => v.GetValueKind() switch
        {
            JsonValueKind.Number => v.ToJsonString().Any(c => c is '.' or 'e' or 'E') ? "decimal" : "int",
            JsonValueKind.True or JsonValueKind.False => "bool",
            _ => "string"
        },
        _ => "string"
    };
}
