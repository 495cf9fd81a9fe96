// Stands in for the desktop shell's link opening: the real shell hands the address to the system browser;
// here the browser page is the window, so the stand-in reports the link it would open (snackbar and log line).
using Aldania.Framework.Infrastructure;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace Iris.Stubs;

public class DesktopLinkOpenService(ISnackbar snackbar, ILogger<DesktopLinkOpenService> logger) : ILinkOpenService
{
    public Task OpenLinkAsync(string url)
    {
        logger.LogInformation("Desktop shell would open {Url} in the system browser", url);
        snackbar.Add($"Would open in the system browser: {url}", Severity.Info);
        return Task.CompletedTask;
    }
}
