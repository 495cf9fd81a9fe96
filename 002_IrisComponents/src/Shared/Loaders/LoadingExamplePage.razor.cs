/*
 * This page is routed at /loading and shows each loader variant in its own titled IrisCard inside
 * a vertical MudStack. The cards appear in this order: the static wing loader, an animated one and
 * a quick-cycle one. No parameters are passed to any loader, so each appears with its own
 * defaults.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
namespace Iris.Components.Shared.Loaders;

#pragma warning disable 1591

[Microsoft.AspNetCore.Components.RouteAttribute("/loading")]
public class LoadingExamplePage : IrisPageBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudStack>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<IrisCard>(2);
            __builder2.AddComponentParameter(3, "Title", "Pulse Loader");
            __builder2.AddAttribute(4, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // The static loader gives its container a minimum height of 75vh, so this first
                // card is at least that tall.
                __builder3.OpenComponent<IrisWingLoader>(5);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            // Blank lines between the cards are emitted only as whitespace text.
            __builder2.AddMarkupContent(6, "\r\n\r\n    ");
            __builder2.OpenComponent<IrisCard>(7);
            __builder2.AddComponentParameter(8, "Title", "Animated Pulse Loader");
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) =>
            {
                // Each card gets its own loader instance, and the page gives the three loaders no
                // shared state.
                __builder3.OpenComponent<AnimatedIrisWingLoader>(10);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(11, "\r\n\r\n    ");
            __builder2.OpenComponent<IrisCard>(12);
            __builder2.AddComponentParameter(13, "Title", "Quick Cycle Loader");
            __builder2.AddAttribute(14, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<QuickIrisWingLoader>(15);
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
