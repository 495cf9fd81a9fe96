using Microsoft.AspNetCore.Components;

namespace Iris.Components.Settings;

/// <summary>
/// Dialog component for application settings.
/// Wraps the Aldania.Framework SettingsPanel with Done/Cancel actions.
/// </summary>
public partial class SettingsDialog
{
    [CascadingParameter]
    private MudBlazor.IMudDialogInstance? MudDialog { get; set; }

    private Aldania.Framework.Components.Settings.SettingsPanel? _settingsPanel;

    private void Cancel()
    {
        // The header close button also routes here, so closing the dialog by any button discards
        // pending edits instead of leaving them staged in the panel.
        _settingsPanel!.RevertChanges();
        MudDialog!.Close(MudBlazor.DialogResult.Cancel());
    }

    private async Task Save()
    {
        // Commit finishes before closing, so an exception leaves the dialog open.
        await _settingsPanel!.CommitChangesAsync();
        MudDialog!.Close(MudBlazor.DialogResult.Ok(true));
    }
}
