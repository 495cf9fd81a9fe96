/*
 * Renders one navigation link by handing its parameters to the fuller MtNavLink component, with a
 * blank Text replaced by the Href. It also keeps its own active flag.
 * NavigationManager.LocationChanged is subscribed in OnInitialized and removed in Dispose.
 * OnParametersSet resolves Href to an absolute URI and sets the flag, and each location change
 * re-checks it. A re-render is requested only when the flag flips. A private helper can also draw
 * the icon plain or inside a right-side tooltip, and can add a text label.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;
using Aldania.Framework.Components.Navigation;

namespace Iris.Components.Navigation;

public class IrisNavLink : ComponentBase, IDisposable
{
    [Parameter]
    public string Href { get; set; } = "";
    [Parameter]
    public string Text { get; set; } = "";
    [Parameter]
    public string Icon { get; set; } = "";

    [Parameter] 
    public bool IconMenuActive { get; set; }
    [Parameter]
    public NavLinkMatch Match { get; set; }

    [Inject]
    protected NavigationManager Navigation { get; set; } = null!;
    
    /// <summary>
    /// Whitespace-only Text also counts as missing, so a Text of " " with Href "/settings" displays
    /// "/settings".
    /// </summary>
    public string DisplayText
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Text))
                return Href; // fallback to route if no text is given

            return Text;
        }
    }
    
    private string GetIcon(bool isActive)
    {
        return Icon;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The fuller Aldania link decides the active state and the icon-only tooltip.
        builder.OpenComponent<MtNavLink>(0);
        // The sequence numbers are fixed literals so Blazor's diff can match each parameter across
        // renders; IconMenuActive is passed on as IsCollapsed.
        builder.AddComponentParameter(1, "Class", "nav-link");
        builder.AddComponentParameter(2, "Href", Href);
        builder.AddComponentParameter(3, "Match", Match);
        builder.AddComponentParameter(4, "Icon", Icon);
        builder.AddComponentParameter(5, "Text", DisplayText);
        builder.AddComponentParameter(6, "IsCollapsed", IconMenuActive);
        builder.CloseComponent();
    }

    /// <summary>
    /// The icon turns Primary when active and Inherit otherwise. The icon is drawn bare when the
    /// menu is expanded or the link is active, so only a collapsed, inactive link gets the tooltip
    /// carrying its text. The text label is added only when the menu is expanded.
    /// </summary>
    private void RenderLinkContent(RenderTreeBuilder builder, bool isActive)
    {
        var color = isActive ? Color.Primary : Color.Inherit;

        if (!IconMenuActive || isActive)
        {
            RenderIcon(builder, isActive, color);
        }
        else
        {
            builder.OpenComponent<MudTooltip>(10);
            builder.AddComponentParameter(11, "Text", DisplayText);
            builder.AddComponentParameter(12, "Placement", Placement.Right);
            builder.AddComponentParameter(13, "Color", Color.Dark);
            // The tooltip's child fragment gets its own builder, so RenderIcon's sequence numbers
            // 0 to 3 do not clash with 10 to 14 here.
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(tooltip => RenderIcon(tooltip, isActive, color)));
            builder.CloseComponent();
        }

        if (!IconMenuActive)
        {
            builder.OpenComponent<MudText>(20);
            builder.AddComponentParameter(21, "Color", color);
            builder.AddComponentParameter(22, "Class", "ml-4");
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(text => text.AddContent(0, DisplayText)));
            builder.CloseComponent();
        }
    }

    private void RenderIcon(RenderTreeBuilder builder, bool isActive, Color color)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Color", color);
        builder.AddComponentParameter(2, "Size", Size.Small);
        builder.AddComponentParameter(3, "Icon", GetIcon(isActive));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Each instance subscribes once here; Dispose removes the handler so NavigationManager
        // stops calling back into a disposed component.
        Navigation.LocationChanged += OnLocationChanged;
    }

    public void Dispose()
    {
        Navigation.LocationChanged -= OnLocationChanged;
    }

    protected override void OnParametersSet()
    {
        _hrefAbsolute = Href == null ? null : Navigation.ToAbsoluteUri(Href).AbsoluteUri;
        _isActive = IsActive(Navigation.Uri);
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs args)
    {
        var isActiveNow = IsActive(args.Location);

        // Comparing with the stored flag means an unrelated navigation causes no re-render.
        if (isActiveNow != _isActive)
        {
            _isActive = isActiveNow;
            StateHasChanged();
        }
    }

    private bool IsActive(string location)
    {
        // This raw comparison only matches when Href is already absolute; relative Hrefs rely on
        // the resolved form checked next.
        if (string.Equals(location, Href, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (EqualsHrefExactlyOrIfTrailingSlashAdded(location))
        {
            return true;
        }

        return false;
    }

    private bool EqualsHrefExactlyOrIfTrailingSlashAdded(string currentUriAbsolute)
    {
        if (string.Equals(currentUriAbsolute, _hrefAbsolute, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (currentUriAbsolute.Length == _hrefAbsolute!.Length - 1)
        {
            if (_hrefAbsolute[^1] == '/' &&  _hrefAbsolute.StartsWith(currentUriAbsolute, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private bool _isActive;
    private string? _hrefAbsolute;
}
