/*
 * Builds the side navigation directly on a RenderTreeBuilder: a mini-variant MudDrawer holding a
 * vertical stack with a logo header, a divider, seven navigation links, a spacer and a footer
 * toggle button. Two private flags drive the output: _open feeds the drawer's Open parameter, and
 * IconMenuActive hides the title text, picks the toggle icon and is passed to every link.
 * ToggleIconMenu flips both flags and reports the new IconMenuActive value to the parent through
 * ShowIconMenu.
 */
using Iris.Components.Shared;
using Iris.Components.Shared.Dividers;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

namespace Iris.Components.Navigation;

/// <summary>
/// Starts expanded: _open is true and IconMenuActive is false, so the drawer is open, the "Iris"
/// title shows and the footer offers the collapse icon.
/// </summary>
public class IrisNavMenu : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each integer passed to a builder call is a sequence number that Blazor's diffing uses to
        // match output across renders. Each must be a fixed literal, unique within this method and
        // increasing in source order, and must never be computed or reused when lines are added or
        // moved.
        builder.OpenComponent<MudDrawerContainer>(0);
        builder.AddComponentParameter(1, "Class", "mud-height-full");
        // ChildContent is passed as a RenderFragment lambda that receives its own builder; each
        // nested lambda below renders the child content of the component opened just above it.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(drawerBuilder =>
        {
            drawerBuilder.OpenComponent<MudDrawer>(3);
            drawerBuilder.AddComponentParameter(4, "Fixed", RuntimeHelpers.TypeCheck(false));
            drawerBuilder.AddComponentParameter(5, "Elevation", RuntimeHelpers.TypeCheck(1));
            drawerBuilder.AddComponentParameter(6, "Variant", RuntimeHelpers.TypeCheck(DrawerVariant.Mini));
            // With OpenMiniOnHover false, hovering never widens the mini drawer; only a change of
            // _open does.
            drawerBuilder.AddComponentParameter(7, "OpenMiniOnHover", RuntimeHelpers.TypeCheck(false));
            // In the mini variant the closed drawer shrinks to this 86px width instead of
            // disappearing, which leaves room for the link icons.
            drawerBuilder.AddComponentParameter(8, "MiniWidth", "86px");
            // Open is bound to _open, and OpenChanged writes the drawer's reported value back into
            // _open; that callback does not touch IconMenuActive, which changes only in
            // ToggleIconMenu.
            drawerBuilder.AddComponentParameter(9, "Open", RuntimeHelpers.TypeCheck(_open));
            // Creating the callback with this as its receiver makes the component re-render after
            // _open is set, so the next Open parameter matches it.
            drawerBuilder.AddComponentParameter(10, "OpenChanged", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<bool>(this, (Action<bool>)(value => _open = value))));
            drawerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudStack>(12);
                stackBuilder.AddComponentParameter(13, "Class", "mud-height-full mud-width-full");
                stackBuilder.AddComponentParameter(14, "Spacing", RuntimeHelpers.TypeCheck(0));
                stackBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(16, "div");
                    contentBuilder.AddAttribute(17, "class", "top-row ps-3");
                    contentBuilder.AddAttribute(18, "b-ha5sjob1ea");
                    contentBuilder.OpenComponent<MudStack>(19);
                    contentBuilder.AddComponentParameter(20, "Row", RuntimeHelpers.TypeCheck(true));
                    contentBuilder.AddComponentParameter(21, "Class", "px-2");
                    contentBuilder.AddComponentParameter(22, "AlignItems", RuntimeHelpers.TypeCheck<AlignItems?>(AlignItems.Center));
                    contentBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(headerBuilder =>
                    {
                        headerBuilder.OpenComponent<MudIcon>(24);
                        headerBuilder.AddComponentParameter(25, "Icon", "icon-iris fs-2 mb-2");
                        headerBuilder.AddComponentParameter(26, "Size", RuntimeHelpers.TypeCheck(Size.Large));
                        headerBuilder.CloseComponent();
                        // The "Iris" title link renders only while the full menu is shown; in icon
                        // mode the header keeps just the logo icon.
                        if (!IconMenuActive)
                        {
                            headerBuilder.AddMarkupContent(27, "<a class=\"iris-font fs-3\" href b-ha5sjob1ea>Iris</a>");
                        }
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(28, "\r\n\r\n            ");
                    contentBuilder.OpenComponent<PrimaryDivider>(29);
                    contentBuilder.AddComponentParameter(30, "Class", "p-0 mt-0");
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(32, "\r\n\r\n            ");
                    contentBuilder.OpenComponent<MudNavMenu>(33);
                    contentBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(navBuilder =>
                    {
                        navBuilder.OpenElement(35, "nav");
                        navBuilder.AddAttribute(36, "class", "flex-column");
                        navBuilder.AddAttribute(37, "b-ha5sjob1ea");
                        // Home uses an empty Href with NavLinkMatch.All, so it counts as active
                        // only on the exact base URL rather than on every page below it; the other
                        // links pass no Match.
                        navBuilder.OpenComponent<IrisNavLinkItem>(38);
                        navBuilder.AddComponentParameter(39, "Href", "");
                        // Only Home passes a Text value; the other six links pass just Href, Icon
                        // and IconMenuActive.
                        navBuilder.AddComponentParameter(40, "Text", "Home");
                        // Every link receives the current IconMenuActive, so toggling the menu
                        // re-renders all seven links with the new value.
                        navBuilder.AddComponentParameter(41, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Home));
                        navBuilder.AddComponentParameter(42, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.AddComponentParameter(43, "Match", RuntimeHelpers.TypeCheck(NavLinkMatch.All));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(44, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(45);
                        navBuilder.AddComponentParameter(46, "Href", "Messaging");
                        navBuilder.AddComponentParameter(47, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Send));
                        navBuilder.AddComponentParameter(48, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(49, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(50);
                        navBuilder.AddComponentParameter(51, "Href", "Endpoints");
                        navBuilder.AddComponentParameter(52, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Endpoints));
                        navBuilder.AddComponentParameter(53, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(54, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(55);
                        navBuilder.AddComponentParameter(56, "Href", "Packages");
                        navBuilder.AddComponentParameter(57, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Packages));
                        navBuilder.AddComponentParameter(58, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(59, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(60);
                        navBuilder.AddComponentParameter(61, "Href", "History");
                        navBuilder.AddComponentParameter(62, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.History));
                        navBuilder.AddComponentParameter(63, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(64, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(65);
                        navBuilder.AddComponentParameter(66, "Href", "Connections");
                        navBuilder.AddComponentParameter(67, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Connections));
                        navBuilder.AddComponentParameter(68, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.AddMarkupContent(69, "\r\n\r\n                    ");
                        navBuilder.OpenComponent<IrisNavLinkItem>(70);
                        navBuilder.AddComponentParameter(71, "Href", "Settings");
                        navBuilder.AddComponentParameter(72, "Icon", RuntimeHelpers.TypeCheck<string>(IrisIcons.Settings));
                        navBuilder.AddComponentParameter(73, "IconMenuActive", RuntimeHelpers.TypeCheck(IconMenuActive));
                        navBuilder.CloseComponent();
                        navBuilder.CloseElement();
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(74, "\r\n            ");
                    // MudSpacer takes up the free space in the vertical stack, which pushes the
                    // footer button row to the bottom of the drawer.
                    contentBuilder.OpenComponent<MudSpacer>(75);
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(76, "\r\n            ");
                    contentBuilder.OpenComponent<MudStack>(77);
                    contentBuilder.AddComponentParameter(78, "Row", RuntimeHelpers.TypeCheck(true));
                    contentBuilder.AddComponentParameter(79, "Class", "pa-4");
                    contentBuilder.AddAttribute(80, "ChildContent", (RenderFragment)(footerBuilder =>
                    {
                        // This spacer pushes the toggle button to the right end of the footer row.
                        footerBuilder.OpenComponent<MudSpacer>(81);
                        footerBuilder.CloseComponent();
                        // The expanded menu shows the Collapse icon and icon mode shows Expand,
                        // and both buttons call ToggleIconMenu. The two branches use different
                        // sequence numbers, so switching modes replaces the button component
                        // instead of updating it in place.
                        if (!IconMenuActive)
                        {
                            footerBuilder.OpenComponent<IconButton>(82);
                            footerBuilder.AddComponentParameter(83, "Color", RuntimeHelpers.TypeCheck(Color.Default));
                            footerBuilder.AddComponentParameter(84, "Name", RuntimeHelpers.TypeCheck<string>(IrisIcons.Collapse));
                            footerBuilder.AddComponentParameter(85, "ButtonClicked", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, ToggleIconMenu)));
                            footerBuilder.CloseComponent();
                        }
                        else
                        {
                            footerBuilder.OpenComponent<IconButton>(86);
                            footerBuilder.AddComponentParameter(87, "Color", RuntimeHelpers.TypeCheck(Color.Default));
                            footerBuilder.AddComponentParameter(88, "Name", RuntimeHelpers.TypeCheck<string>(IrisIcons.Expand));
                            footerBuilder.AddComponentParameter(89, "ButtonClicked", RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, ToggleIconMenu)));
                            footerBuilder.CloseComponent();
                        }
                    }));
                    contentBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();
            }));
            drawerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Event called if the icon menu is toggled
    /// </summary>
    [Parameter]
    public EventCallback<bool> ShowIconMenu { get; set; }

    /// <summary>
    /// True while the menu is reduced to icons; it starts false and changes only in ToggleIconMenu.
    /// </summary>
    private bool IconMenuActive { get; set; }
    /// <summary>
    /// Flips both flags. From the initial state, one click gives _open false and IconMenuActive
    /// true, so the drawer closes to its 86px mini width and the parent receives true; a second
    /// click restores both flags and sends false.
    /// </summary>
    private async Task ToggleIconMenu()
    {
        _open = !_open;
        IconMenuActive = !IconMenuActive;

        // InvokeAsync on an unset EventCallback does nothing, so the component works without a
        // ShowIconMenu handler.
        await ShowIconMenu.InvokeAsync(IconMenuActive);
    }

    /// <summary>
    /// Starts true so the drawer is open on first render; the drawer can also change this value
    /// through OpenChanged.
    /// </summary>
    private bool _open = true;
}
