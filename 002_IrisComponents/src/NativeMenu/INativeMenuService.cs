using System.Threading.Channels;
using Iris.Contracts.Brokers.Models;

namespace Iris.Components.NativeMenu;

/// <summary>
/// The desktop shell's native menu: the ids of the clicked items, and the Connections menu.
/// </summary>
public interface INativeMenuService
{
    /// <summary>False where there is no native menu.</summary>
    bool IsActive { get; }

    ChannelReader<string> MenuItemClicks { get; }

    /// <summary>Shows one item per connection in the Connections menu.</summary>
    void RebuildConnectionsMenu(List<Provider> providers);
}

/// <summary>
/// Turns a clicked native-menu item's id into the command for it, published on the bus.
/// </summary>
public interface INativeMenuCommandDispatcher
{
    Task HandleMenuItemClickAsync(string menuItemId);
}
