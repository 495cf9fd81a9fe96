/*
 * Renders a confirmation dialog inside a cascaded MudBlazor dialog instance. It shows a text body,
 * a Cancel button, and a filled confirm button whose label and color come from parameters. Cancel
 * cancels the dialog, while confirm closes it with an Ok(true) result, so a caller awaiting the
 * dialog's result can tell the two apart by whether it was canceled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Iris.Components.Shared.Dialogs;

public class BasicDialog : ComponentBase
{
    /// <summary>
    /// Supplied by MudBlazor when the component is shown as a dialog, and both button handlers
    /// below call into it.
    /// </summary>
    [CascadingParameter] private MudBlazor.IMudDialogInstance MudDialog { get; set; }
    [Parameter] public string ContentText { get; set; }
    [Parameter] public string ButtonText { get; set; }
    [Parameter] public MudBlazor.Color Color { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "pa-4 flex-grow-1");
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudBlazor.MudText>(3);
            content.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, ContentText)));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(6, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudBlazor.MudButton>(7);
            actions.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudBlazor.MudButton>(11);
            actions.AddComponentParameter(12, "Color", Color);
            actions.AddComponentParameter(13, "Variant", MudBlazor.Variant.Filled);
            actions.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddComponentParameter(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, ButtonText)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Ok(true) produces a non-canceled result that carries true as its data.
    /// </summary>
    void Submit() => MudDialog.Close(MudBlazor.DialogResult.Ok(true));
    void Cancel() => MudDialog.Cancel();
}
