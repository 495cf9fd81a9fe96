/*
 * Wraps ChildContent in a div that gains the iris-rainbow-shadow class while the pointer is over
 * it and loses it when the pointer leaves. The class lives in a private field that the two mouse
 * handlers set, and the class attribute reads it each time it is rebuilt during a render.
 */
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

public class IrisRainbowContainer : IrisBaseComponent
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", Style ?? "");
        // The hover class comes first and the caller's Class after it. When the pointer is not
        // over the div the value starts with a space, for example " my-card".
        __builder.AddAttribute(2, "class", _shadowClass + " " + Class);
        __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(3, "onmouseover", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new global::System.Action(AddShadow)));
        __builder.AddAttribute<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(4, "onmouseout", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new global::System.Action(RemoveShadow)));
        __builder.AddContent(5, ChildContent);
        __builder.CloseElement();
    }
#nullable enable
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Starts empty, so the shadow appears only after the first mouseover.
    /// </summary>
    private string _shadowClass = "";

    private void AddShadow()
    {
        _shadowClass = "iris-rainbow-shadow";
    }

    private void RemoveShadow()
    {
        _shadowClass = "";
    }
}
