/*
 * Shows the connections as a MudCarousel that moves only by hand and has no bullets, with every
 * slide built directly in the render tree. A slide holds a header row with the provider's icon and
 * name, then the address, a divider and a row with the endpoints icon and the provider's Endpoints
 * value. Changing slides maps the new index back into Providers and raises ProviderChanged. The
 * carousel instance is captured on render and exposed through Carousel.
 */
using Iris.Components.Shared.Dividers;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Home;

/// <summary>
/// One slide per connection, laid out like ProviderCarouselLoader; moving to a slide raises
/// ProviderChanged with that slide's connection.
/// </summary>
public class ProviderCarousel : ComponentBase
{
    [Parameter]
    public List<Provider> Providers { get; set; } = [];

    [Parameter]
    public EventCallback<Provider> ProviderChanged { get; set; }

    /// <summary>
    /// Set by the reference capture during rendering, so it stays null until the first render.
    /// </summary>
    public MudCarousel<Provider> Carousel { get; private set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCarousel<Provider>>(0);
        builder.AddComponentParameter(1, "Style", "height:235px;");
        // With AutoCycle off the carousel never advances on its own, so ProviderChanged fires only
        // when slides are moved.
        builder.AddComponentParameter(2, "AutoCycle", false);
        builder.AddComponentParameter(3, "ShowBullets", false);
        builder.AddComponentParameter(4, "ItemsSource", Providers);
        // Indexes outside Providers, such as -1 or one left over after the list shrank, raise
        // nothing.
        builder.AddComponentParameter(5, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this,
            index => index >= 0 && index < Providers.Count ? ProviderChanged.InvokeAsync(Providers[index]) : Task.CompletedTask));
        builder.AddComponentParameter(6, "ItemTemplate", (RenderFragment<Provider>)(provider => slide =>
        {
            slide.OpenComponent<MudStack>(7);
            slide.AddComponentParameter(8, "Spacing", 2);
            slide.AddComponentParameter(9, "Class", "px-12");
            slide.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudStack>(11);
                content.AddComponentParameter(12, "Row", true);
                content.AddAttribute(13, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudIcon>(14);
                    // The icon name is "icon-" plus the provider's name, e.g. a provider named
                    // "Local" uses "icon-Local".
                    header.AddComponentParameter(15, "Icon", "icon-" + provider.Name);
                    header.AddComponentParameter(16, "Size", Size.Large);
                    header.CloseComponent();
                    RenderField(header, "Provider", provider.Name);
                }));
                content.CloseComponent();
                RenderField(content, "Address", provider.Address);
                content.OpenComponent<PrimaryDivider>(17);
                content.CloseComponent();
                content.OpenComponent<MudStack>(18);
                content.AddComponentParameter(19, "Row", true);
                content.AddComponentParameter(20, "Class", "pl-4");
                content.AddAttribute(21, "ChildContent", (RenderFragment)(count =>
                {
                    count.OpenComponent<MudIcon>(22);
                    count.AddComponentParameter(23, "Size", Size.Small);
                    count.AddComponentParameter(24, "Icon", IrisIcons.Endpoints);
                    count.CloseComponent();
                    count.OpenComponent<MudText>(25);
                    count.AddAttribute(26, "ChildContent", (RenderFragment)(text => text.AddContent(27, provider.Endpoints)));
                    count.CloseComponent();
                }));
                content.CloseComponent();
            }));
            slide.CloseComponent();
        }));
        // Stores the MudCarousel instance in Carousel on each render.
        builder.AddComponentReferenceCapture(28, value => Carousel = (MudCarousel<Provider>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws a label above a value as a tight stack, writing into whichever builder the caller
    /// passes. It uses its own sequence range, 30 to 40, because it is a separate source location
    /// from the template.
    /// </summary>
    private static void RenderField(RenderTreeBuilder builder, string label, string value)
    {
        builder.OpenComponent<MudStack>(30);
        builder.AddComponentParameter(31, "Spacing", 1);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(field =>
        {
            // subtitle1 for the label and the larger h6 for the value.
            field.OpenComponent<MudText>(33);
            field.AddComponentParameter(34, "Typo", Typo.subtitle1);
            field.AddAttribute(35, "ChildContent", (RenderFragment)(text => text.AddContent(36, label)));
            field.CloseComponent();
            field.OpenComponent<MudText>(37);
            field.AddComponentParameter(38, "Typo", Typo.h6);
            field.AddAttribute(39, "ChildContent", (RenderFragment)(text => text.AddContent(40, value)));
            field.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
