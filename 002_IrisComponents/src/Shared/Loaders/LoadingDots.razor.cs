/*
 * Renders a wrapper div with the lds-ellipsis class and four empty child divs for its stylesheet
 * to style. Callers can add their own classes and inline style through Class and Style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
namespace Iris.Components.Shared.Loaders;

#pragma warning disable 1591

public class LoadingDots : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Caller classes are appended after a space, so lds-ellipsis stays on the element even
        // when Class is empty.
        __builder.AddAttribute(1, "class", "lds-ellipsis " + Class);
        __builder.AddAttribute(2, "style", Style);
        // This is Blazor's CSS isolation scope attribute, placed on the wrapper and on each child
        // so the component's isolated stylesheet selectors match them.
        __builder.AddAttribute(3, "b-3mv64n1492");
        __builder.AddMarkupContent(4, "<div b-3mv64n1492></div><div b-3mv64n1492></div><div b-3mv64n1492></div><div b-3mv64n1492></div>");
        __builder.CloseElement();
    }
    [Parameter]
    public string Class { get; set; } = "";

    [Parameter]
    public string Style { get; set; } = "";
}
