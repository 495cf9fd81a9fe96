/*
 * Wraps a FluentSplitter as a two-panel layout in theme-matched colours, with a 15% minimum size
 * for each panel. When Style is not blank, its text is written out as a style element, followed by
 * a fixed rule that rounds and shades the splitter's median bar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Iris.Components.Shared;

public class IrisSplitter : IrisBaseComponent
{
    [Parameter] public RenderFragment Panel1 { get; set; }
    [Parameter] public RenderFragment Panel2 { get; set; }
    [Parameter] public Orientation SplitterOrientation { get; set; } = Orientation.Vertical;
    [Parameter] public int BarSize { get; set; } = 3;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Style is used here as stylesheet text rather than an inline attribute, so it must hold
        // whole CSS rules.
        if (!string.IsNullOrWhiteSpace(Style))
        {
            builder.OpenElement(0, "style");
            builder.AddContent(2, Style);
            builder.CloseElement();
        }
        builder.AddMarkupContent(3, "<style>\r\n    split-panels::part(median) {\r\n        border-radius: 0.25em;\r\n        box-shadow: 0 0 0.3em 0.1em var(--iris-primary);\r\n    }\r\n</style>\r\n");
        builder.OpenComponent<FluentSplitter>(4);
        // Class is appended after the full-height class; a null Class only leaves a trailing
        // space.
        builder.AddComponentParameter(5, "Class", "mud-height-full " + Class);
        builder.AddComponentParameter(6, "BarSize", BarSize);
        builder.AddComponentParameter(7, "Panel1", Panel1);
        builder.AddComponentParameter(8, "Panel2", Panel2);
        builder.AddComponentParameter(9, "Panel1MinSize", "15%");
        builder.AddComponentParameter(10, "Panel2MinSize", "15%");
        builder.AddComponentParameter(11, "Orientation", SplitterOrientation);
        // These CSS variables give the Fluent bar MudBlazor's line colour at rest and a blue tint
        // on hover and while active.
        builder.AddComponentParameter(12, "Style", "--neutral-stroke-rest: var(--mud-palette-lines-default); --neutral-stroke-hover: rgb(66 165 245 / 50%); --neutral-stroke-active: rgb(66 165 245 / 100%); --neutral-stroke-strong-rest: var(--mud-palette-lines-default)");
        builder.CloseComponent();
    }
}
