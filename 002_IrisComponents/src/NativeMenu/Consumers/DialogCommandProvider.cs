using Iris.Components.NativeMenu.Commands;
using Microsoft.AspNetCore.Components;
using Aldania.Framework.Infrastructure.MessageBus;
using MudBlazor;

namespace Iris.Components.NativeMenu.Consumers;

/// <summary>
/// Renderless component that handles ShowDialog commands from the native menu.
/// Opens the specified dialog using MudBlazor's DialogService.
/// </summary>
public class DialogCommandProvider : ComponentConsumer<ShowDialog>
{
    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    protected override async Task Consume(ShowDialog message, CancellationToken cancellationToken)
    {
        // Fallback options apply only when the message gives none; given options are used as they
        // are.
        var options = message.Options ?? new DialogOptions
        {
            CloseOnEscapeKey = true,
            MaxWidth = MaxWidth.Medium
        };

        // Missing parameters are replaced by an empty set.
        var dialog = await DialogService.ShowAsync(
            message.Dialog,
            message.Title,
            message.Parameters ?? new DialogParameters(),
            options);

        // Waits until the dialog closes, so this consumer does not finish while the dialog is
        // still open.
        await dialog.Result;
    }
}
