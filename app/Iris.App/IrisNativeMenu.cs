using Aldania.Framework.Infrastructure.MessageBus;
using Iris.Components.Account;
using Iris.Components.Help;
using Iris.Components.NativeMenu;
using Iris.Components.NativeMenu.Commands;
using Iris.Components.Navigation;
using Iris.Components.Settings;
using Iris.Contracts.Brokers.Models;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.App;

/// <summary>
/// The program's native menu: the items the desktop shell shows, and the command each item's id stands for,
/// published on the bus for the consumers in the layout. An id "go:PATH" navigates to PATH.
/// </summary>
public class IrisNativeMenu(IMessageBus bus) : INativeMenuCommandDispatcher
{
    /// <summary>The command consumers that this window's layout shows; a command goes to them only (see WindowFilter).</summary>
    public HashSet<ComponentBase> Consumers { get; } = [];

    public static List<NativeMenuItem> Menus() =>
    [
        new("File", Items: [new("Upload Package…", "upload-package"), new("Export History as JSON…", "export-history"), new("Settings…", "settings")]),
        new("Go", Items: [.. NavigationPaletteCommandProvider.Pages.Select(p => new NativeMenuItem(p.Title, "go:" + p.Path))]),
        new("Connections", Items: []),
        new("Help", Items: [new("Keyboard Shortcuts", "keyboard-shortcuts"), new("Report a Bug…", "report-bug")]),
    ];

    public static NativeMenuItem ConnectionItem(Provider provider) => new(provider.Name, $"go:/connections/{provider.Id}");

    public async Task HandleMenuItemClickAsync(string menuItemId)
    {
        WindowFilter.Window.Value = Consumers;
        await Command(menuItemId);
    }

    private Task Command(string menuItemId) => menuItemId switch
    {
        "upload-package" => bus.PublishAsync(new TriggerPackageUpload()),
        "export-history" => bus.PublishAsync(new ExportHistoryAsJson()),
        "settings" => bus.PublishAsync(new ShowDialog(typeof(SettingsDialog), "Settings", new() { MaxWidth = MaxWidth.Large, FullWidth = true, BackdropClick = false })),
        "keyboard-shortcuts" => bus.PublishAsync(new ShowDialog(typeof(KeyboardShortcutsDialog), "Keyboard Shortcuts")),
        "report-bug" => bus.PublishAsync(new ShowDialog(typeof(BugReportDialog), "Report a bug")),
        _ when menuItemId.StartsWith("go:") => bus.PublishAsync(new NavigateTo(menuItemId[3..])),
        _ => Task.CompletedTask
    };

    /// <summary>
    /// The bus is shared by every window (circuit): without this filter a menu command would also run in the other open
    /// windows, and a dialog opened in a window that was left would hold the bus for good. A command published by a
    /// window's menu reaches only that window's component consumers.
    /// </summary>
    public class WindowFilter : IConsumerFilter
    {
        internal static readonly AsyncLocal<HashSet<ComponentBase>?> Window = new();

        public bool ShouldInvoke<TMessage>(IConsumer<TMessage> consumer, TMessage message) where TMessage : class =>
            Window.Value is not { } window || consumer is not IComponentConsumerAdapter adapter || window.Contains(adapter.Component);
    }
}
