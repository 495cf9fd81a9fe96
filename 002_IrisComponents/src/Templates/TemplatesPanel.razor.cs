/*
 * Shows templates from a shared TemplatesState, loading them on initialization and sending
 * duplicate and delete actions to that state and preview to a MudBlazor dialog. The component
 * subscribes to the state's change event, rerenders on each notification, and unsubscribes on
 * disposal.
 */
using Iris.Contracts.Templates.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Templates;

public partial class TemplatesPanel : IDisposable
{
    [Inject] private TemplatesState TemplatesState { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;

    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before the await lets changes raised during the initial load also trigger a
        // rerender.
        TemplatesState.TemplateStateChanged += OnStateChanged;
        _loading = true;
        await TemplatesState.GetTemplatesAsync();
        _loading = false;
    }

    private void OnStateChanged()
    {
        // The event may be raised outside the renderer's synchronization context, so InvokeAsync
        // moves StateHasChanged back onto it.
        InvokeAsync(StateHasChanged);
    }

    private void OpenTemplatesPage()
    {
        NavigationManager.NavigateTo("/Templates");
    }

    private void NavigateToNewTemplate()
    {
        NavigationManager.NavigateTo("/Templates/new");
    }

    private async Task ShowPreview(Template template)
    {
        await DialogService.ShowAsync<TemplatePreviewDialog>(
            string.Empty,
            new DialogParameters { [nameof(TemplatePreviewDialog.Template)] = template },
            new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true, CloseOnEscapeKey = true, BackgroundClass = "iris-dialog" }
        );
    }

    private async Task DuplicateTemplate(Template template)
    {
        await TemplatesState.DuplicateTemplateAsync(template);
    }

    private async Task DeleteTemplate(Template template)
    {
        await TemplatesState.DeleteTemplateAsync(template);
    }

    public void Dispose()
    {
        TemplatesState.TemplateStateChanged -= OnStateChanged;
    }
}
