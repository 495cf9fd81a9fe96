// Stands in for the desktop shell (the webview window the program is made for): it reports a desktop runtime,
// shows the program's native menu as a plain bar of buttons (NativeMenuBar; a click goes into MenuItemClicks as
// the real shell's would), and answers "save file" with a dialog that asks for a path on this machine.
using System.Threading.Channels;
using Aldania.Framework.Infrastructure.Environment;
using Aldania.Framework.Infrastructure.Files;
using Aldania.Framework.Infrastructure.Plugins;
using Iris.Components.NativeMenu;
using Iris.Contracts.Brokers.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MudBlazor;

namespace Iris.Stubs;

/// <summary>An entry of the shell's menu: a menu with Items, or an item whose Id a click reports.</summary>
public record NativeMenuItem(string Title, string? Id = null, List<NativeMenuItem>? Items = null);

/// <summary>The window's native menu: the program's menus, and its Connections menu built with connectionItem.</summary>
public class DesktopNativeMenu(List<NativeMenuItem> menus, Func<Provider, NativeMenuItem> connectionItem) : INativeMenuService
{
    private readonly Channel<string> _clicks = Channel.CreateUnbounded<string>();

    public List<NativeMenuItem> Menus => menus;
    public event Action? Changed;
    public bool IsActive => true;
    public ChannelReader<string> MenuItemClicks => _clicks.Reader;

    public void Click(string id) => _clicks.Writer.TryWrite(id);

    public void RebuildConnectionsMenu(List<Provider> providers)
    {
        var items = menus.First(m => m.Title == "Connections").Items!;
        items.Clear();
        items.AddRange(providers.Select(connectionItem));
        Changed?.Invoke();
    }
}

public class DesktopShellRuntime(IServiceProvider services) : IRuntimeEnvironment
{
    public Platform Platform => Platform.Desktop;
    public bool IsProduction() => services.GetService<IHostEnvironment>()?.IsProduction() == true;
}

public class FileSaveServiceStub(IDialogService dialogs) : IFileSaveService
{
    public async Task<string?> PromptFileSaveAsync(string defaultName, string extension)
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), $"{defaultName}.{extension}");
        var dialog = await dialogs.ShowAsync<PathDialog>("Save File", new DialogParameters { ["Path"] = path, ["Hint"] = $"A .{extension} file", ["Save"] = true });
        return await dialog.Result is { Canceled: false, Data: string chosen } ? chosen : null;
    }

    public Task SaveFileAsync(string fileName, string content) => File.WriteAllTextAsync(fileName, content);
}
