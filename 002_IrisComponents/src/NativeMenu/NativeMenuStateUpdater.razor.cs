using Iris.Components.Brokers;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.NativeMenu;

/// <summary>
/// Updates native menu state based on application state
/// </summary>
public class NativeMenuStateUpdater : ComponentBase, IDisposable
{
    private bool _initialized;

    [Inject]
    private INativeMenuService MenuService { get; set; } = null!;

    [Inject]
    private IBrokerService BrokerService { get; set; } = null!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Builds once, after the first render, and only when the native menu is active; later
        // changes need an explicit call to RebuildConnectionsMenuAsync.
        if (firstRender && MenuService.IsActive && !_initialized)
        {
            _initialized = true;
            await RebuildConnectionsMenuAsync();
        }
    }

    /// <summary>
    /// Rebuilds the Connections menu with current providers
    /// </summary>
    public async Task RebuildConnectionsMenuAsync()
    {
        var providers = await BrokerService.GetProvidersAsync();
        MenuService.RebuildConnectionsMenu(providers);
    }

    public void Dispose()
    {
    }
}
