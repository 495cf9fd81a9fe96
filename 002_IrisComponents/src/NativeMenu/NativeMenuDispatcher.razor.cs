/*
 * Passes native menu clicks from INativeMenuService to the command dispatcher for as long as the
 * component lives. The loop awaits each dispatch before it reads the next click, so clicks are
 * handled one at a time in arrival order. DisposeAsync cancels the token, which ends the read with
 * an OperationCanceledException that the loop swallows.
 */
using Microsoft.AspNetCore.Components;

namespace Iris.Components.NativeMenu;

/// <summary>
/// Component that dispatches native menu item click actions
/// </summary>
public class NativeMenuDispatcher : ComponentBase, IAsyncDisposable
{
    private CancellationTokenSource _cts = new();

    [Inject]
    private INativeMenuCommandDispatcher Dispatcher { get; set; } = null!;

    [Inject]
    private INativeMenuService MenuService { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            await foreach (var menuItemId in MenuService.MenuItemClicks.ReadAllAsync(_cts.Token))
            {
                await Dispatcher.HandleMenuItemClickAsync(menuItemId);
            }
        }
        catch (OperationCanceledException)
        {
            // Expected when disposing
        }
    }

    public async ValueTask DisposeAsync()
    {
        await _cts.CancelAsync();
        _cts.Dispose();
    }
}
