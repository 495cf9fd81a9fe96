/*
 * Renders an outlined card. Its header row holds an optional icon, an h5 title, a spacer and
 * ToolbarContent pushed to the right, and ChildContent follows as the body. The caller's Class and
 * Style are appended after the card's own classes and inline style, and Height is inserted into
 * that style. Each render rebuilds both strings from the current parameters.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace Iris.Components.Shared;

public class IrisCard : IrisBaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudCard>(0);
        __builder.AddComponentParameter(1, "Outlined", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // Caller classes follow the built-in ones. Class "mt-3" gives "glassmorphic
        // box-shadow-primary pa-4 mt-3", and a null Class leaves only a trailing space.
        __builder.AddComponentParameter(2, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("glassmorphic box-shadow-primary pa-4 " + Class));
        // Builds the inline style as background, then height, then the caller's Style. In CSS a
        // later declaration of the same property wins, so a Style containing height overrides the
        // Height parameter. With default Height and Style "width:50%" the string ends in
        // "height:auto;width:50%". The color-mix blends 90% of the surface palette colour with
        // transparent, giving a slightly see-through background.
        __builder.AddComponentParameter(3, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("background:color-mix(in srgb, var(--mud-palette-surface) 90%, transparent);height:" + Height + ";" + Style));
        __builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudStack>(5);
            __builder2.AddComponentParameter(6, "Row", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            // HeaderClass defaults to mb-2, so a caller who replaces it loses that bottom margin
            // unless the new value repeats it.
            __builder2.AddComponentParameter(7, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(HeaderClass));
            __builder2.AddComponentParameter(8, "AlignItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.AlignItems>>(new global::System.Nullable<global::MudBlazor.AlignItems>(global::MudBlazor.AlignItems.Center)));
            __builder2.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                // Skips the icon when HeaderIcon is null, empty or whitespace, so the default
                // empty string gives a header with the title only.
                if (!string.IsNullOrWhiteSpace(HeaderIcon))
                {
                    __builder3.OpenComponent<global::MudBlazor.MudIcon>(10);
                    __builder3.AddComponentParameter(11, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                    __builder3.AddComponentParameter(12, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(HeaderIcon));
                    __builder3.CloseComponent();
                }
                __builder3.OpenComponent<global::MudBlazor.MudText>(13);
                __builder3.AddComponentParameter(14, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h5));
                __builder3.AddAttribute(15, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(16, Title);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(17, "\r\n\r\n        ");
                // The spacer takes the free width of the row, which pushes ToolbarContent to the
                // right edge.
                __builder3.OpenComponent<global::MudBlazor.MudSpacer>(18);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(19, "\r\n        ");
                // A null ToolbarContent renders nothing, leaving only the icon and the title in
                // the header.
                __builder3.AddContent(20, ToolbarContent);
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(21, "\r\n\r\n    ");
            // The body goes below the header row inside the card; a null ChildContent renders
            // nothing there.
            __builder2.AddContent(22, ChildContent);
        }
        ));
        __builder.CloseComponent();
    }
#nullable enable
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment? ToolbarContent { get; set; }
    [Parameter] public string Title { get; set; } = "";
    [Parameter] public string HeaderIcon { get; set; } = "";
    [Parameter] public string? BodyStyle { get; set; } = "";
    [Parameter] public string? BodyClass { get; set; } = "";
    [Parameter] public string HeaderClass { get; set; } = "mb-2";
    /// <summary>
    /// Inserted verbatim into the style, so any CSS height such as "300px" or "100%" works.
    /// </summary>
    [Parameter] public string Height { get; set; } = "auto";
}
