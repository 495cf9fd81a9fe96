/*
 * Renders a sidebar navigation anchor with an icon and text, and marks it active when the
 * browser's current address matches its target. OnParametersSet turns Href into an absolute URI,
 * which IsActive compares against NavigationManager.Uri each time the component renders.
 * Subscribing to LocationChanged in OnInitialized makes every navigation re-render the link so the
 * active class follows the address, and Dispose removes that handler. In collapsed mode only the
 * icon is shown, with Text moved into a tooltip.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;

namespace Aldania.Framework.Components.Navigation;

/// <summary>
/// A navigation link with MudBlazor styling and tooltip support for collapsed mode.
/// </summary>
public class MtNavLink : MudComponentBase, IDisposable
{
    /// <summary>
    /// Provides both the current address and URI resolution; every use assumes injection succeeded.
    /// </summary>
    [Inject] private NavigationManager? NavigationManager { get; set; }

    /// <summary>
    /// Destination page URL (relative path like "/tools" recommended).
    /// </summary>
    [Parameter, EditorRequired] public string Href { get; set; } = "";

    /// <summary>
    /// Icon from Material Icons set.
    /// </summary>
    [Parameter, EditorRequired] public string Icon { get; set; } = "";

    /// <summary>
    /// Link text displayed next to the icon.
    /// </summary>
    [Parameter, EditorRequired] public string Text { get; set; } = "";

    /// <summary>
    /// Pattern matching strategy for determining active state.
    /// Use <see cref="NavLinkMatch.Prefix"/> (default) to match URL prefix (useful for highlighting parent routes).
    /// Use <see cref="NavLinkMatch.All"/> to match URL exactly.
    /// </summary>
    [Parameter] public NavLinkMatch Match { get; set; }

    /// <summary>
    /// Whether the navigation is in collapsed mode (show tooltip instead of text).
    /// </summary>
    [Parameter] public bool IsCollapsed { get; set; }
    
    /// <summary>
    /// Stays null until the first OnParametersSet, which IsActive checks for.
    /// </summary>
    private string _hrefAbsolute = null!;

    /// <summary>
    /// The handler added here is only removed in Dispose.
    /// </summary>
    protected override void OnInitialized()
    {
        NavigationManager!.LocationChanged += OnLocationChanged;
    }

    protected override void OnParametersSet()
    {
        // Resolves Href against the app's base URI so it can be compared with the absolute current
        // URI; for example, "/tools" becomes the base address followed by "tools".
        _hrefAbsolute = NavigationManager!.ToAbsoluteUri(Href).AbsoluteUri;
    }

    private bool IsActive()
    {
        // Guards against a render before parameters have been resolved.
        if (_hrefAbsolute == null)
            return false;

        var currentUriAbsolute = NavigationManager!.Uri;
        // An exact match is case-insensitive, so "/Tools" and "/tools" count as the same page.
        if (string.Equals(currentUriAbsolute, _hrefAbsolute, StringComparison.OrdinalIgnoreCase))
            return true;

        // Accepts a current address that equals Href minus its trailing slash: href ".../tools/"
        // is active at ".../tools".
        if (currentUriAbsolute.Length == _hrefAbsolute.Length - 1 && _hrefAbsolute[_hrefAbsolute.Length - 1] == '/')
        {
            if (_hrefAbsolute.StartsWith(currentUriAbsolute, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        // Match defaults to Prefix, so child routes light up the parent link unless
        // NavLinkMatch.All is passed; with All, only the two checks above apply.
        if (Match == NavLinkMatch.Prefix
            && currentUriAbsolute.Length > _hrefAbsolute.Length
            && currentUriAbsolute.StartsWith(_hrefAbsolute, StringComparison.OrdinalIgnoreCase)
        )
        {
            // Requires a path-segment boundary: with href ".../tools", ".../tools/a" is active
            // because the next character is '/', but ".../toolsbox" is not because it is 'b'.
            if (_hrefAbsolute[_hrefAbsolute.Length - 1] == '/' || currentUriAbsolute[_hrefAbsolute.Length] == '/')
                return true;
        }

        return false;
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs args)
    {
        // InvokeAsync moves the re-render onto the component's dispatcher, since LocationChanged
        // can be raised outside it.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        NavigationManager!.LocationChanged -= OnLocationChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        var isActive = IsActive();
        // With the link active, collapsed and Class null, this yields "mt-nav-link active
        // collapsed"; TrimEnd drops the space left before an empty Class.
        var linkClass = $"mt-nav-link{(isActive ? " active" : "")}{(IsCollapsed ? " collapsed" : "")} {Class}".TrimEnd();

        // The collapsed branch renders the icon alone inside a right-placed tooltip with an arrow
        // that shows Text, then returns so the expanded markup below is skipped.
        if (IsCollapsed)
        {
            __builder.OpenComponent<global::MudBlazor.MudTooltip>(0);
            __builder.AddComponentParameter(1, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Text));
            __builder.AddComponentParameter(2, "Placement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Placement.Right));
            __builder.AddComponentParameter(3, "Arrow", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(5, "a");
                __builder2.AddAttribute(6, "href", Href);
                __builder2.AddAttribute(7, "class", linkClass);
                __builder2.AddAttribute(8, "style", Style);
                __builder2.AddAttribute(9, "b-7ucwod50zr");
                __builder2.OpenComponent<global::MudBlazor.MudIcon>(10);
                __builder2.AddComponentParameter(11, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Icon));
                __builder2.AddComponentParameter(12, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size.Small));
                __builder2.AddComponentParameter(13, "Class", "nav-icon");
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            return;
        }

        // Expanded mode shows the icon and the text side by side in one anchor.
        __builder.OpenElement(14, "a");
        __builder.AddAttribute(15, "href", Href);
        __builder.AddAttribute(16, "class", linkClass);
        __builder.AddAttribute(17, "style", Style);
        __builder.AddAttribute(18, "b-7ucwod50zr");
        __builder.OpenComponent<global::MudBlazor.MudIcon>(19);
        __builder.AddComponentParameter(20, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Icon));
        __builder.AddComponentParameter(21, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size.Small));
        __builder.AddComponentParameter(22, "Class", "nav-icon");
        __builder.CloseComponent();
        __builder.AddMarkupContent(23, "\n        ");
        __builder.OpenElement(24, "span");
        __builder.AddAttribute(25, "class", "nav-text");
        __builder.AddAttribute(26, "b-7ucwod50zr");
        __builder.AddContent(27, Text);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
