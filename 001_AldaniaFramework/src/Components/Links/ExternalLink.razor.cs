using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Aldania.Framework.Infrastructure;
using MudBlazor;

namespace Aldania.Framework.Components.Links;

/// <summary>
/// A styled link that opens external URLs through the platform-appropriate link service.
/// In desktop apps, this ensures links open in the system browser rather than the webview.
/// </summary>
public class ExternalLink : MudComponentBase
{
    /// <summary>
    /// The content to display inside the link (text, icons, etc.)
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The URL to open when the link is clicked.
    /// </summary>
    [Parameter] public string? Link { get; set; }

    /// <summary>
    /// The color theme for the link.
    /// </summary>
    [Parameter] public Color Color { get; set; }

    /// <summary>
    /// The typography style for the link text.
    /// </summary>
    [Parameter] public Typo Typo { get; set; }

    /// <summary>
    /// This service must be registered for injection. If it is missing, Blazor throws when it
    /// creates the component, before any click.
    /// </summary>
    [Inject] protected ILinkOpenService? LinkService { get; set; }

    /// <summary>
    /// Handles the click event by opening the link through the appropriate service.
    /// </summary>
    private async Task OnLinkClicked()
    {
        // A null Link is passed on as an empty string.
        await LinkService!.OpenLinkAsync(Link ?? "");
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudLink>(0);
        __builder.AddComponentParameter(1, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Class));
        __builder.AddComponentParameter(2, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Style));
        __builder.AddComponentParameter(3, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color));
        __builder.AddComponentParameter(4, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Typo));
        // MudLink gets no Href, so clicking opens the address only through LinkService and never
        // through the webview's own navigation.
        __builder.AddComponentParameter(5, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<MouseEventArgs>(this, OnLinkClicked)));
        __builder.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((RenderTreeBuilder __builder2) =>
        {
            __builder2.AddContent(7, ChildContent);
        }
        ));
        __builder.CloseComponent();
    }
}
