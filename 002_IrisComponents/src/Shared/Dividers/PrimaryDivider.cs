/*
 * Renders a full-width hr in the primary colour with a glowing shadow, appending the inherited
 * Class and Style after its built-in class list and style.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace Iris.Components.Shared.Dividers;
public class PrimaryDivider : IrisBaseComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "hr");
        __builder.AddAttribute(1, "class", "bg-primary border-1 border-top border-primary w-100 " + Class);
        __builder.AddAttribute(2, "style", "box-shadow: 1px 2px 16px 4px var(--bs-primary);" + Style);
        __builder.CloseElement();
    }
}
