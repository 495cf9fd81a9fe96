/*
 * Fetches one page of the user's history, turns each record into a HistoryRecord, replaces History
 * with that page and raises OnHistoryStateChange so listeners re-read it.
 */
using System.Text.Json;
using Iris.Contracts.Audit.Models;

namespace Iris.Components.History;

/// <summary>The user's history as last fetched, shared by the History page, the Messaging tab and the export.</summary>
public class HistoryState(IHistoryService service)
{
    public List<HistoryRecord>? History { get; private set; }

    public event Action? OnHistoryStateChange;

    public async Task<List<AuditRecord>> GetUserHistoryAsync(int page, int pageSize)
    {
        var records = await service.GetUserHistoryAsync(page, pageSize);
        // A missing When becomes the default timestamp, and a null Details leaves EventParameters
        // null.
        History = records.Select(r => new HistoryRecord
        {
            Action = r.Action, Target = r.Target, Source = r.Source, Timestamp = r.When ?? default, Details = r.Details,
            EventParameters = r.Details == null ? null : JsonSerializer.Deserialize<Dictionary<string, object>>(r.Details)
        }).ToList();
        OnHistoryStateChange?.Invoke();
        // Callers get the server's records, not the converted list.
        return records;
    }
}
