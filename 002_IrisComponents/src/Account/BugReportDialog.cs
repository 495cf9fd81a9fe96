/*
 * Shows a MudBlazor dialog in which the user picks a bug severity and types a description, then
 * sends both to the admin service. The dialog closes with an Ok result carrying a `Success` or a
 * `Failure`. The render tree is built by hand. `BuildRenderTree` hands two fragments to the outer
 * dialog: the content fragment (severity select and text field) and the actions fragment (divider,
 * Cancel and Submit). The select and text field write back into private fields through change
 * callbacks, and `SubmitAsync` reads those fields.
 */
using Iris.Components.Admin;
using Iris.Components.Shared;
using Iris.Contracts.Admin;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Account;

public class BugReportDialog : ComponentBase
{
    /// <summary>
    /// Feeds the Submit button's `Loading` parameter. It is set to true just before the service
    /// call.
    /// </summary>
    private bool _submitting;
    /// <summary>
    /// Starts empty, so a report with no typed text is sent as an empty description.
    /// </summary>
    private string _description = "";

    /// <summary>
    /// Supplied as a cascading value by the MudBlazor dialog host. `Cancel` and `SubmitAsync` close
    /// the dialog through it, so this component only works when opened as a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject] public IAdminService AdminService { get; set; } = null!;

    [Parameter] public EventCallback CloseClicked { get; set; }

    /// <summary>
    /// Closes the dialog as canceled, without calling the admin service.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }
    
    [Parameter] public EventCallback<Result<bool>> SubmitClicked { get; set; }

    /// <summary>
    /// Stays null until the user picks an option in the severity select.
    /// </summary>
    private BugType _bugType;
    
    /// <summary>
    /// Submission is skipped while no severity is chosen. Otherwise the dialog always closes after
    /// the call, whatever it returns.
    /// </summary>
    protected async Task SubmitAsync()
    {
        if (_bugType is null)
        {
            return;
        }
        
        // `StateHasChanged` runs before the await so the button shows its loading text while the
        // request is in flight.
        _submitting = true;
        StateHasChanged();

        var result = await AdminService.SubmitBugReportAsync(_bugType, _description);
        
        // Both outcomes close with `DialogResult.Ok`. The caller tells them apart only by
        // `Success` versus `Failure`, and both carry empty messages.
        MudDialog.Close( DialogResult.Ok<Result<bool>>(result ? 
                                                        new Success<bool>(true, "") 
                                                        : new Failure<bool>("")));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers stay fixed within each frame so Blazor's diffing matches elements
        // across renders.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "glassmorphic-bg pa-4 mud-width-full h-50 box-shadow-primary");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        // `Value` plus `ValueChanged` form a manual two-way binding. The callback is created with
        // `this`, so the dialog re-renders after each change.
        builder.OpenComponent<MudSelect<BugType>>(0);
        builder.AddComponentParameter(1, "Label", "Severity");
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "Clearable", true);
        builder.AddComponentParameter(4, "Value", _bugType);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<BugType>(this, value => _bugType = value));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderSeverityOptions);
        builder.CloseComponent();

        // Bound the same way as the select: `Text` shows `_description` and `TextChanged` writes
        // edits back.
        builder.OpenComponent<MudTextField<string>>(7);
        builder.AddComponentParameter(8, "Label", "Description");
        builder.AddComponentParameter(9, "Variant", Variant.Text);
        builder.AddComponentParameter(10, "AutoGrow", true);
        builder.AddComponentParameter(11, "Lines", 3);
        builder.AddComponentParameter(12, "HelperText", "Please enter any helpful information in your bug report.");
        builder.AddComponentParameter(13, "Text", _description);
        builder.AddComponentParameter(14, "TextChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Always offers the same four options, in the order Low, Medium, High, Critical.
    /// </summary>
    private static void RenderSeverityOptions(RenderTreeBuilder builder)
    {
        RenderSeverityOption(builder, BugSeverity.Low);
        RenderSeverityOption(builder, BugSeverity.Medium);
        RenderSeverityOption(builder, BugSeverity.High);
        RenderSeverityOption(builder, BugSeverity.Critical);
    }

    /// <summary>
    /// Each option's content is a `BugTypeListItem` for the same value. Numbering restarts at 0
    /// inside the nested fragment because it is a separate frame.
    /// </summary>
    private static void RenderSeverityOption(RenderTreeBuilder builder, BugType bugType)
    {
        builder.OpenComponent<MudSelectItem<BugType>>(0);
        builder.AddComponentParameter(1, "Value", bugType);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<BugTypeListItem>(0);
            itemBuilder.AddComponentParameter(1, "BugType", bugType);
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A divider sits above a row of buttons aligned to the right end.
    /// </summary>
    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "w-100");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<Iris.Components.Shared.Dividers.PrimaryDivider>(0);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudStack>(1);
            stackBuilder.AddComponentParameter(2, "Row", true);
            stackBuilder.AddComponentParameter(3, "AlignItems", AlignItems.End);
            stackBuilder.AddComponentParameter(4, "Justify", Justify.FlexEnd);
            stackBuilder.AddAttribute(5, "ChildContent", (RenderFragment)RenderButtons);
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(0, "Cancel")));
        builder.CloseComponent();

        // Wired to `SubmitAsync`. Its loading state follows `_submitting`.
        builder.OpenComponent<IrisLoadingButton>(4);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create(this, SubmitAsync));
        builder.AddComponentParameter(6, "Loading", _submitting);
        builder.AddComponentParameter(7, "Text", "Submit");
        builder.AddComponentParameter(8, "LoadingText", "Submitting");
        builder.CloseComponent();
    }
}
