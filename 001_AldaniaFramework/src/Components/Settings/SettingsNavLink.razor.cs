/*
 * Renders one sidebar entry of the settings panel as a full-width text button that holds an icon,
 * the display name and, when MatchCount is above zero, a count chip pushed to the right. IsActive
 * switches the button color to Primary and adds the "active" class. Clicks are forwarded to the
 * parent's OnClick callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Components.Buttons;

namespace Aldania.Framework.Components.Settings;

public class SettingsNavLink : ComponentBase
{
    [Parameter,EditorRequired]
    public string SettingsId { get; set; } = "";
    
    [Parameter,EditorRequired]
    public string DisplayName { get; set; } = "";
    
    [Parameter,EditorRequired]
    public string Icon { get; set; } = "";

    [Parameter]
    public bool IsActive { get; set; }
    
    [Parameter]
    public EventCallback OnClick { get; set; }
    
    [Parameter]
    public int? MatchCount { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MtButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Text);
        builder.AddComponentParameter(2, "Color", IsActive ? Color.Primary : Color.Default);
        // When IsActive is false the class string ends in a trailing space and carries no "active"
        // class.
        builder.AddComponentParameter(3, "Class", "mf-settings-nav-item justify-start " + (IsActive ? "active" : ""));
        builder.AddComponentParameter(4, "FullWidth", true);
        // The callback is created with this component as receiver and drops the MouseEventArgs, so
        // the parent's OnClick takes no arguments.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(7);
            content.AddComponentParameter(8, "Icon", Icon);
            content.AddComponentParameter(9, "Size", Size.Small);
            content.AddComponentParameter(10, "Class", "mr-3");
            content.CloseComponent();

            content.OpenComponent<MudText>(11);
            content.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, DisplayName)));
            content.CloseComponent();

            // A null or zero count hides both spacer and chip; for example, MatchCount 3 shows a
            // chip reading "3", while 0 shows nothing after the name.
            if (MatchCount.HasValue && MatchCount.Value > 0)
            {
                // The spacer takes up the free width so the chip sits at the far end of the
                // button.
                content.OpenComponent<MudSpacer>(14);
                content.CloseComponent();

                content.OpenComponent<MudChip<string>>(15);
                content.AddComponentParameter(16, "Size", Size.Small);
                content.AddComponentParameter(17, "Color", Color.Primary);
                content.AddComponentParameter(18, "Variant", Variant.Text);
                content.AddComponentParameter(19, "Class", "mf-match-count");
                content.AddAttribute(20, "ChildContent", (RenderFragment)(chip => chip.AddContent(21, MatchCount)));
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
    
    private async Task HandleClick()
    {
        // Invoking an EventCallback that was never set completes without doing anything, so a link
        // without OnClick is inert.
        await OnClick.InvokeAsync();
    }
}
