/*
 * Wraps a MudChip in a div that raises the tinted background's opacity from 0.3 to 0.4 on hover,
 * colouring text, background and ripple from one RGB triple. Clicks pass Text to OnClick, and
 * selection is kept locally through SelectedChanged. The reference captured while rendering lets
 * ClickAsync and the implicit conversion reach the inner chip, so both need a render to have run
 * first.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Iris.Components.Home;

public class IrisChip : ComponentBase
{
    public MudChip<string> _chip;
    [Parameter]
    public string Color { get; set; } = "";

    [Parameter]
    public string Text { get; set; } = "";

    [Parameter]
    public string Icon { get; set; }

    [Parameter]
    public EventCallback<string> OnClick { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Parameter]
    public bool Active { get; set; } = false;

    private double Opacity { get; set; } = 0.3;

    private bool _selected { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, IncreaseOpacity));
        builder.AddAttribute(2, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, ResetOpacity));
        builder.OpenComponent<MudChip<string>>(3);
        builder.AddComponentParameter(4, "Disabled", Active);
        builder.AddComponentParameter(5, "Class", "iris-chip");
        builder.AddComponentParameter(6, "Size", Size.Medium);
        // Invariant formatting writes the opacity as 0.3, not 0,3, under comma-decimal cultures,
        // which CSS would reject.
        builder.AddComponentParameter(7, "Style", FormattableString.Invariant($"color:rgb({Color});background-color:rgba({Color}, {Opacity});--mud-ripple-color:rgb({Color});"));
        builder.AddComponentParameter(8, "Variant", Variant.Text);
        builder.AddComponentParameter(9, "Icon", Icon);
        builder.AddComponentParameter(10, "Color", MudBlazor.Color.Inherit);
        builder.AddComponentParameter(11, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, OnClose));
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
        {
            await OnClick.InvokeAsync(Text);
        }));
        builder.AddComponentParameter(13, "Selected", _selected);
        builder.AddComponentParameter(14, "SelectedChanged", EventCallback.Factory.Create<bool>(this, value =>
        {
            _selected = value;
        }));
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(16, DisplayText(Text));
        }));
        builder.AddComponentReferenceCapture(17, value =>
        {
            _chip = (MudChip<string>)value;
        });
        builder.CloseComponent();
        builder.CloseElement();
    }

    public async Task ClickAsync()
    {
        _selected = !_selected;
        // The inner chip's OnClick is the callback set above, so this ends in this component's
        // OnClick with Text.
        await _chip.OnClick.InvokeAsync();
    }

    public Task ClearAsync()
    {
        // Nothing here requests a render, so the chip shows the change only on its next render.
        _selected = false;
        return Task.CompletedTask;
    }

    private void IncreaseOpacity()
    {
        Opacity = 0.4;
    }

    private void ResetOpacity()
    {
        Opacity = 0.3;
    }

    private string DisplayText(string s)
    {
        var val = s.Replace("https:", "").Replace("http:", "").Replace("//", "");

        // A dot at index 0 or 1 is ignored, so ".net" and "a.b" keep their full text.
        if(val.IndexOf(".") > 1)
        {
            val = val.Substring(0, val.IndexOf("."));
        }

        if(val.Length >= 12)
        {
            return val.Substring(0, 9) + "...";
        }
        return val;
    }

    public static implicit operator MudChip<string>(IrisChip i) => i._chip;
}
