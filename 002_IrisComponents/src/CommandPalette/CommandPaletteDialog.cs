/*
 * Wraps the command palette panel in a MudBlazor dialog and turns the panel's two outcomes into
 * the dialog's result. The cascaded dialog instance is closed with a cancel result when the panel
 * raises OnCancel. It is closed with an OK result carrying the chosen command's id when the panel
 * raises OnInvoked, so whoever awaits the dialog can tell a dismissal from a command that ran.
 */
using Microsoft.AspNetCore.Components;

namespace Iris.Components.CommandPalette;

public class CommandPaletteDialog : ComponentBase
{
    [CascadingParameter] private MudBlazor.IMudDialogInstance MudDialog { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudDialog>(0);
        __builder.AddComponentParameter(1, "Class", "iris-cmd-palette");
        __builder.AddComponentParameter(2, "Gutters", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
        __builder.AddAttribute(3, "DialogContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<CommandPalettePanel>(4);
            __builder2.AddComponentParameter(5, "OnCancel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, HandleCancel)));
            __builder2.AddComponentParameter(6, "OnInvoked", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, HandleInvoked)));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Escape in the panel ends up here, so the caller gets a canceled result with no command id.
    /// </summary>
    private void HandleCancel() => MudDialog.Close(MudBlazor.DialogResult.Cancel());

    /// <summary>
    /// The id comes from the panel after it has awaited the command, so the command has already
    /// run, or thrown, by the time the dialog closes.
    /// </summary>
    private void HandleInvoked(string commandId) => MudDialog.Close(MudBlazor.DialogResult.Ok(commandId));
}
