using System.Text.Json;

namespace Iris.Contracts.Templates.Models;

/// <summary>A named message template; Json may hold expression markers such as "{{now()}}".</summary>
public class Template
{
    public Guid TemplateId { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Json { get; set; } = "";

    public string FormattedJson
    {
        get
        {
            try { return JsonSerializer.Serialize(JsonDocument.Parse(Json).RootElement, new JsonSerializerOptions { WriteIndented = true }); }
            catch (JsonException) { return Json; }
        }
    }
}
