/*
 * Shows a settings section that puts the current tab layout from the injected LayoutState beside
 * its default layout, with a Reset button that saves the default as the layout. Initialization
 * awaits LayoutState.GetLayoutAsync before requesting a render. Both previews read LayoutState
 * each time this component renders, so they follow whatever state the load or a reset leaves
 * behind.
 */
using Iris.Components.Shared;
using Iris.Components.Shared.Dividers;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Layouts;

public partial class LayoutSettingsDisplay : ComponentBase
{
    [Inject]
    public LayoutState LayoutState { get; set; }

    /// <summary>
    /// Passes a default layout straight to SaveLayoutAsync. The button callback is created with
    /// this component as receiver, so the component re-renders once the save completes and the
    /// Current preview re-reads LayoutState.Layout.
    /// </summary>
    protected async Task ResetLayout()
    {
        await LayoutState.SaveLayoutAsync(LayoutState.GetDefaultTabLayout());
    }

    protected override async Task OnInitializedAsync()
    {
        // The returned value is discarded because the previews read LayoutState.Layout instead, so
        // this await matters only for the state it leaves behind.
        await LayoutState.GetLayoutAsync();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mud-text-secondary mt-4");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, "Tab Layout")));
        builder.CloseComponent();

        builder.OpenComponent<PrimaryDivider>(6);
        builder.AddComponentParameter(7, "Class", "m-1");
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(9);
        builder.AddComponentParameter(10, "Row", true);
        builder.AddComponentParameter(11, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(12, "Justify", Justify.SpaceBetween);
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<LayoutPreview>(14);
            stack.AddComponentParameter(15, "Layout", LayoutState.Layout);
            stack.AddComponentParameter(16, "LayoutName", "Current");
            stack.CloseComponent();

            stack.OpenComponent<LayoutPreview>(18);
            stack.AddComponentParameter(19, "Layout", LayoutState.GetDefaultTabLayout());
            stack.AddComponentParameter(20, "LayoutName", "Default");
            stack.CloseComponent();

            stack.OpenComponent<IconTextButton>(22);
            stack.AddComponentParameter(23, "Icon", IrisIcons.Refresh);
            stack.AddComponentParameter(24, "Text", "Reset");
            stack.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create(this, ResetLayout));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
