using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Iris.Components.Settings;

/// <summary>
/// Serves the nav menu's "Settings" link: opens the settings dialog and, once it closes, goes back
/// to the page the user came from, or to Home when no earlier page of the app is there to go back to.
/// </summary>
[Route("/Settings")]
public class SettingsRoute : ComponentBase
{
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        // No backdrop close: only Done and Cancel end the dialog, so edits are always kept or reverted.
        var dialog = await DialogService.ShowAsync<SettingsDialog>("Settings", new DialogOptions { MaxWidth = MaxWidth.Large, FullWidth = true, BackdropClick = false });
        await dialog.Result;
        if (await JS.InvokeAsync<bool>("irisHistory.hasEarlierPage")) await JS.InvokeVoidAsync("history.back");
        else Navigation.NavigateTo("/");
    }
}
