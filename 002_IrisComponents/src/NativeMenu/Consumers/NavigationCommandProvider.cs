using Iris.Components.NativeMenu.Commands;
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.MessageBus;

namespace Iris.Components.NativeMenu.Consumers;

/// <summary>
/// Renderless component that handles NavigateTo commands from the native menu.
/// </summary>
public class NavigationCommandProvider : ComponentConsumer<NavigateTo>
{
    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    protected override Task Consume(NavigateTo message, CancellationToken cancellationToken)
    {
        // The path goes straight to the navigation manager; relative paths resolve against the app
        // base.
        NavigationManager.NavigateTo(message.Path);
        return Task.CompletedTask;
    }
}
