/*
 * Exports the current user's history to a JSON file the user chooses. It fetches one page of up to
 * 100 records from HistoryState, serializes them as indented JSON, asks for a save location,
 * writes the file and reports the outcome in a snackbar. Nothing is written when there are no
 * records or when the save prompt returns null.
 */
using Iris.Components.History;
using Iris.Components.NativeMenu.Commands;
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.Files;
using Aldania.Framework.Infrastructure.MessageBus;
using MudBlazor;
using System.Text.Json;

namespace Iris.Components.NativeMenu.Consumers;

/// <summary>
/// Provider that handles ExportHistoryAsJson commands from the native menu
/// and exports user history records via native file dialog.
/// </summary>
public class HistoryExportProvider : ComponentConsumer<ExportHistoryAsJson>
{
    [Inject]
    private HistoryState HistoryState { get; set; } = null!;

    [Inject]
    private IFileSaveService FileSaveService { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    protected override async Task Consume(ExportHistoryAsJson message, CancellationToken cancellationToken)
    {
        // Only page 1 with pageSize 100 is requested, so a history of 250 records exports just the
        // 100 records on that page.
        var records = await HistoryState.GetUserHistoryAsync(page: 1, pageSize: 100);
        if (records == null || records.Count == 0)
        {
            Snackbar.Add("No history records to export", Severity.Warning);
            return;
        }

        var json = JsonSerializer.Serialize(records, new JsonSerializerOptions { WriteIndented = true });
        var fileName = await FileSaveService.PromptFileSaveAsync("iris-history-export", "json");
        if (fileName is not null)
        {
            await FileSaveService.SaveFileAsync(fileName, json);
            Snackbar.Add("History exported successfully", Severity.Success);
        }
    }
}
