// Stands in for the desktop shell's "show in file manager": the real shell opens the folder in the
// operating system's file manager; here the stand-in reports the folder it would open (snackbar and log line).
using Aldania.Framework.Infrastructure.Files;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace Iris.Stubs;

public class DesktopShowFileService(ISnackbar snackbar, ILogger<DesktopShowFileService> logger) : IShowFileService
{
    public Task ShowFolderAsync(string path)
    {
        logger.LogInformation("Desktop shell would open the folder {Path}", path);
        snackbar.Add($"Would open the folder: {path}", Severity.Info);
        return Task.CompletedTask;
    }
}
