/*
 * Three positional records with value equality; only one carries data, a path string.
 */
namespace Iris.Components.NativeMenu.Commands;

public record ClearHistory();
public record ExportHistoryAsJson();
public record NavigateTo(string Path);
