/*
 * Keeps the message text inside the component rather than as a parameter. The parent writes it
 * with SetTextAsync and reads it with GetTextAsync, while typing updates it on every keystroke.
 * Above a 20-line monospace field sits a row of buttons, each rendered only when the parent bound
 * its callback. Save Template hands the parent the current text, or an empty string when there is
 * none.
 */
using Iris.Components.Shared;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Messaging;

/// <summary>
/// The message text (JSON) with the buttons its parent handles: sample data, import from a package, save as
/// template. A button shows only when its callback is given.
/// </summary>
public class MessageEditor : ComponentBase
{
    [Parameter] public EventCallback OnCreateSampleData { get; set; }
    [Parameter] public EventCallback OnImportFromPackage { get; set; }
    [Parameter] public EventCallback<string> OnTemplateSaved { get; set; }

    /// <summary>
    /// The only copy of the text. Because it is not a parameter, a parent re-render never
    /// overwrites what the user typed.
    /// </summary>
    private string? _text;

    public Task SetTextAsync(string? text)
    {
        _text = text;
        // InvokeAsync lets calls from outside the renderer's context update the text; the render
        // that follows pushes it into the text field.
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns whatever was last typed or set, without checking that it is valid JSON.
    /// </summary>
    public Task<string?> GetTextAsync() => Task.FromResult(_text);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "mud-height-full flex-grow-1 pa-2");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudStack>(3);
            stack.AddComponentParameter(4, "Row", true);
            stack.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                if (OnCreateSampleData.HasDelegate) Button(row, 6, IrisIcons.CreateMessageData, "Create Sample Data", OnCreateSampleData);
                if (OnImportFromPackage.HasDelegate) Button(row, 10, IrisIcons.ImportPackage, "Import From Package", OnImportFromPackage);
                // The text is read when the button is clicked, not when it renders, so the latest
                // typing is what gets saved.
                if (OnTemplateSaved.HasDelegate) Button(row, 14, IrisIcons.Templates, "Save Template", EventCallback.Factory.Create(this, () => OnTemplateSaved.InvokeAsync(_text ?? "")));
            }));
            stack.CloseComponent();
            stack.OpenComponent<MudTextField<string>>(20);
            stack.AddComponentParameter(21, "Label", "Message (JSON)");
            stack.AddComponentParameter(22, "Value", _text);
            stack.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _text = value));
            // Immediate makes ValueChanged fire on each keystroke instead of on blur, which keeps
            // _text current for the buttons.
            stack.AddComponentParameter(24, "Immediate", true);
            stack.AddComponentParameter(25, "Lines", 20);
            stack.AddComponentParameter(26, "Variant", Variant.Outlined);
            stack.AddAttribute(27, "style", "font-family:monospace;");
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each button uses four sequence numbers starting at sequence, so callers space their starts
    /// four apart (6, 10, 14) to keep them distinct.
    /// </summary>
    private void Button(RenderTreeBuilder row, int sequence, string icon, string text, EventCallback onClick)
    {
        row.OpenComponent<IconTextButton>(sequence);
        row.AddComponentParameter(sequence + 1, "Icon", icon);
        row.AddComponentParameter(sequence + 2, "Text", text);
        row.AddComponentParameter(sequence + 3, "OnClick", onClick);
        row.CloseComponent();
    }
}
