// Stands in for the desktop shell's native "open file" dialog: a plain MudBlazor dialog asks for a
// path on this machine; the filters are shown as a hint.
using Aldania.Framework.Infrastructure.Files;
using MudBlazor;

namespace Iris.Stubs;

public class FileOpenServiceStub(IDialogService dialogs) : IFileOpenService
{
    public async Task<string[]> OpenFileAsync(string title, string? defaultPath = null, bool multiple = false, params FileFilter[] filters)
    {
        var hint = string.Join("; ", filters.Select(f => $"{f.Name} ({string.Join(", ", f.Extensions)})"));
        var dialog = await dialogs.ShowAsync<PathDialog>(title, new DialogParameters { ["Path"] = defaultPath, ["Hint"] = hint });
        var result = await dialog.Result;
        return result is { Canceled: false, Data: string path } ? [path] : [];
    }
}
