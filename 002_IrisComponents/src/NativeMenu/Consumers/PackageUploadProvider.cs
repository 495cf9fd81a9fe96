/*
 * Lets the user pick one assembly file, uploads it through IPackageService and shows the outcome
 * in a snackbar. The picker is limited to .dll files and a single selection, and an empty result
 * array ends the call without any message. A non-null result value counts as success; otherwise
 * the service's message is shown.
 */
using Iris.Components.PackageManagement;
using Iris.Components.NativeMenu.Commands;
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.Files;
using Aldania.Framework.Infrastructure.MessageBus;
using MudBlazor;

namespace Iris.Components.NativeMenu.Consumers;

/// <summary>
/// Renderless component that handles TriggerPackageUpload commands from the native menu.
/// Opens a file picker, reads the selected DLL, and uploads it to the server.
/// </summary>
public class PackageUploadProvider : ComponentConsumer<TriggerPackageUpload>
{
    [Inject]
    private IPackageService PackageService { get; set; } = null!;

    [Inject]
    private IFileOpenService FileOpenService { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    protected override async Task Consume(TriggerPackageUpload message, CancellationToken cancellationToken)
    {
        var filter = new FileFilter("Assemblies", ["dll"]);
        var files = await FileOpenService.OpenFileAsync(
            title: "Select Assembly",
            defaultPath: null,
            multiple: false,
            filters: [filter]);

        if (files.Length == 0)
            return;

        var result = await PackageService.UploadAssemblyAsync(files[0]);
        if (result.Value is not null)
        {
            Snackbar.Add("Uploaded package successfully", Severity.Success);
        }
        else
        {
            // A null, empty or whitespace-only message falls back to the generic error text.
            var errorMessage = string.IsNullOrWhiteSpace(result.Message) ? "Error uploading package" : result.Message;
            Snackbar.Add(errorMessage, Severity.Error);
        }
    }
}
