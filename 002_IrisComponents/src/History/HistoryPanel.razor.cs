/*
 * Fetches the first page of ten audit records from the history service when the component
 * initializes, tracking a loading flag for the markup, and offers a link to the full history page.
 */
using Iris.Components.Theme;
using Iris.Contracts.Audit.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.History;

public partial class HistoryPanel : ComponentBase
{
    #region Injected Services

    [Inject] private IHistoryService HistoryService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    #endregion

    #region State

    /// <summary>
    /// Starts true so the first render, which can happen before the awaited fetch completes,
    /// already shows the loading state.
    /// </summary>
    private bool _loading = true;
    private List<AuditRecord>? _recentHistory;

    #endregion

    #region Lifecycle

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        _recentHistory = await HistoryService.GetUserHistoryAsync(page: 1, pageSize: 10);
        _loading = false;
    }

    #endregion

    #region UI Events

    private void OpenHistoryPage()
    {
        NavigationManager.NavigateTo("/History");
    }

    #endregion
}
