namespace Iris.Contracts.Audit.Models;

/// <summary>One entry of the user's history as the Iris server returns it; Details is a JSON object of strings.</summary>
public class AuditRecord
{
    public string Action { get; set; } = "";
    public string Target { get; set; } = "";
    public string? Source { get; set; }
    public DateTimeOffset? When { get; set; }
    public string? Details { get; set; }
}

/// <summary>A history entry as the pages show it; EventParameters are the Details' values.</summary>
public class HistoryRecord
{
    public string Action { get; set; } = "";
    public string Target { get; set; } = "";
    public string? Source { get; set; }
    public DateTimeOffset Timestamp { get; set; }
    public string? Details { get; set; }
    public Dictionary<string, object>? EventParameters { get; set; }
}
