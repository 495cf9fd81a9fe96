/*
 * Wraps the palette panel in a MudDialog and turns the panel's two callbacks into the dialog's
 * result. Cancelling closes it as cancelled, and invoking a command closes it as Ok carrying that
 * command's Id. The host opens it through IDialogService, which supplies the cascading dialog
 * instance.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Aldania.Framework.Components.CommandPalette;

public class CommandPaletteDialog : ComponentBase
{
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    private void HandleCancel() => MudDialog.Close(DialogResult.Cancel());

    /// <summary>
    /// Whoever awaits the dialog's result receives the Id as its data; the host's OpenPaletteAsync
    /// does not keep the returned reference.
    /// </summary>
    private void HandleInvoked(string commandId)
        => MudDialog.Close(DialogResult.Ok(commandId));

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudDialog>(0);
        __builder.AddComponentParameter(1, "Class", "mf-cmd-palette");
        __builder.AddComponentParameter(2, "Gutters", false);
        __builder.AddAttribute(3, "DialogContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<CommandPalettePanel>(4);
            __builder2.AddComponentParameter(5, "OnCancel", EventCallback.Factory.Create(this, HandleCancel));
            __builder2.AddComponentParameter(6, "OnInvoked", EventCallback.Factory.Create<string>(this, HandleInvoked));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
