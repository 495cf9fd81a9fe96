/*
 * Pulls the "Message" entry out of a history record's JSON details string for display.
 */
using Iris.Contracts.Audit.Models;
using Microsoft.AspNetCore.Components;
using System.Text.Json;

namespace Iris.Components.History;

public partial class StandaloneHistoryJson : ComponentBase
{
    [Parameter] public HistoryRecord? History { get; set; }

    private string ExtractMessageJson(string? details)
    {
        var result = JsonSerializer.Deserialize<Dictionary<string, object>>(details!);
        if (result == null)
        {
            return "";
        }
        result.TryGetValue("Message", out var messageValue);
        // A missing "Message" key or a null value yields an empty JSON object text, while null
        // from deserialization yields an empty string.
        return messageValue?.ToString() ?? "{\n\n}";
    }
}
