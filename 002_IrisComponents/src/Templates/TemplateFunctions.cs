/*
 * Keeps a fixed table of template functions, each with a name, a description, the C# type names it
 * may fill and a delegate from string arguments to a string result. GetCompatibleFunctions filters
 * that table by type name. TemplateResolver replaces each quoted "{{name(args)}}" marker in
 * template JSON with the function's result, written bare when it parses as a number and as a JSON
 * string otherwise.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Iris.Components.Templates;

/// <summary>The functions a template field can take as its expression, e.g. "now()".</summary>
public static class TemplateFunctions
{
    /// <summary>
    /// GetCompatibleFunctions matches these without regard to case after Keyword, so "Int32" and
    /// "INT" both meet "int" in Numbers.
    /// </summary>
    private static readonly string[] Dates = ["DateTime", "DateTimeOffset", "string"];
    private static readonly string[] Numbers = ["int", "long", "short", "decimal", "double", "float"];

    /// <summary>
    /// ToDictionary uses the default case-sensitive comparer, so a marker "{{NOW()}}" finds no
    /// function and stays as it is. Two entries with the same name would throw when the class is
    /// first used.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, TemplateFunction> All = new TemplateFunction[]
    {
        new("now", "The current local date and time", Dates, _ => DateTimeOffset.Now.ToString("o")),
        new("utcNow", "The current UTC date and time", Dates, _ => DateTimeOffset.UtcNow.ToString("o")),
        new("today", "Today's date", Dates, _ => DateTime.Today.ToString("yyyy-MM-dd")),
        new("newGuid", "A new GUID", ["Guid", "string"], _ => Guid.NewGuid().ToString()),
        new("randomInt", "A random whole number from the first argument (0) up to the second (100)", Numbers,
            a => Random.Shared.Next(a.Length > 0 ? int.Parse(a[0]) : 0, a.Length > 1 ? int.Parse(a[1]) : 100).ToString()),
    }.ToDictionary(f => f.Name);

    /// <summary>C# keyword for a CLR type name ("Int32" → "int"); other names are returned as they are.</summary>
    public static string Keyword(string typeName) => typeName switch
    {
        "String" => "string", "Boolean" => "bool", "Int32" => "int", "Int64" => "long", "Int16" => "short",
        "Decimal" => "decimal", "Double" => "double", "Single" => "float", _ => typeName
    };

    /// <summary>
    /// For example, "String" becomes "string" and yields now, utcNow, today and newGuid, while
    /// "Int32" yields only randomInt.
    /// </summary>
    public static IReadOnlyDictionary<string, TemplateFunction> GetCompatibleFunctions(string typeName) =>
        All.Where(f => f.Value.CompatibleTypes.Contains(Keyword(typeName), StringComparer.OrdinalIgnoreCase)).ToDictionary();
}

/// <summary>Replaces the markers "{{name(args)}}" by the result of the named function: a number stays a number.</summary>
public partial class TemplateResolver : ITemplateResolver
{
    /// <summary>
    /// The match includes the surrounding double quotes, so a marker must be a whole JSON string
    /// value, and the replacement can drop the quotes for numbers.
    /// </summary>
    [GeneratedRegex("\"\\{\\{(\\w+)\\((.*?)\\)\\}\\}\"")]
    private static partial Regex Marker();

    public Task<string> ResolveAsync(string templateJson) => Task.FromResult(Marker().Replace(templateJson, m =>
    {
        if (!TemplateFunctions.All.TryGetValue(m.Groups[1].Value, out var function)) return m.Value;
        var args = m.Groups[2].Value.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        // randomInt passes its arguments through int.Parse to Random.Next, whose upper bound is
        // exclusive. "{{randomInt(1, 6)}}" gives 1 to 5, no arguments give 0 to 99, and a
        // non-integer argument throws out of ResolveAsync.
        var result = function.Invoke(args);
        return double.TryParse(result, System.Globalization.CultureInfo.InvariantCulture, out _) ? result
            : JsonSerializer.Serialize(result, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }));
}
