using Microsoft.JSInterop;

namespace Iris.Components.Shared.Time;

/// <summary>
/// TimeProvider whose local time zone is the browser's (read once through iris.js); until then the
/// server's zone.
/// </summary>
public class BrowserTimeProvider(IJSRuntime js) : TimeProvider
{
    private TimeZoneInfo? _browserZone;

    public override TimeZoneInfo LocalTimeZone => _browserZone ?? base.LocalTimeZone;

    public async Task InitializeAsync()
    {
        var id = await js.InvokeAsync<string>("irisTime.zone");
        if (id is not null && TimeZoneInfo.TryFindSystemTimeZoneById(id, out var zone)) _browserZone = zone;
    }
}
