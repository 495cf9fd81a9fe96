using System.Text.Json.Nodes;
using Iris.Contracts.Assemblies;
using Iris.Contracts.Assemblies.Models;

namespace Iris.Components.PackageManagement;

/// <summary>
/// Builds a sample JSON object for a package type: each property gets a value of its kind (a nested
/// object, a one-item array, the first enum value, or a placeholder for its type name).
/// </summary>
public class SampleJsonGenerator : ISampleJsonGenerator
{
    private static readonly HashSet<string> Numbers =
        ["Byte", "SByte", "Int16", "UInt16", "Int32", "UInt32", "Int64", "UInt64", "Single", "Double", "Decimal"];

    public JsonNode GenerateSample(TypeData type) => Object(type.Properties);

    private static JsonObject Object(List<PropertyData>? properties)
    {
        var json = new JsonObject();
        foreach (var property in properties ?? [])
            json[property.Name] = Sample(property);
        return json;
    }

    private static JsonNode? Sample(PropertyData property) => property.Kind switch
    {
        TypeKind.Class => Object(property.Children),
        TypeKind.Enum => property.EnumValues?.FirstOrDefault(),
        TypeKind.Array => new JsonArray(property.Children is { Count: > 0 }
            ? Object(property.Children)
            : Value(property.GenericArguments?.FirstOrDefault() ?? property.TypeName.TrimEnd('[', ']'))),
        _ => Value(property.TypeName)
    };

    private static JsonNode? Value(string typeName) => typeName switch
    {
        "String" => "string",
        "Boolean" => false,
        "Guid" => Guid.NewGuid().ToString(),
        "DateTime" or "DateTimeOffset" => DateTimeOffset.UtcNow,
        _ when Numbers.Contains(typeName) => 0,
        _ => null
    };
}
