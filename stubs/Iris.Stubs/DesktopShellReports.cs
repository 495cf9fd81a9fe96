// Stands in for what the desktop shell hands to the operating system: the real shell opens a link in the system
// browser and a folder in the file manager; here the browser page is the window, so the stand-in reports what it
// would open (snackbar and log line).
using Aldania.Framework.Infrastructure;
using Aldania.Framework.Infrastructure.Files;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace Iris.Stubs;

public class DesktopShellReports(ISnackbar snackbar, ILogger<DesktopShellReports> logger) : ILinkOpenService, IShowFileService
{
    public Task OpenLinkAsync(string url) => Report($"in the system browser: {url}");

    public Task ShowFolderAsync(string path) => Report($"the folder: {path}");

    private Task Report(string what)
    {
        logger.LogInformation("Desktop shell would open {What}", what);
        snackbar.Add($"Would open {what}", Severity.Info);
        return Task.CompletedTask;
    }
}
