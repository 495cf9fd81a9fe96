/*
 * Renders a compact actions menu: a small icon button opens a dense menu anchored at its
 * bottom-right, holding a Send item and a Read item, and each item's click is passed on to a
 * callback the parent supplies. The parent controls the Read item through CanRead, which disables
 * the item and also switches its tooltip to ReadDisabledReason, so every render reads the two
 * parameters together. The wrapper div stops clicks from bubbling, so using the menu never also
 * reaches click handlers on enclosing elements.
 */
using System.Threading.Tasks;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

/// <summary>
/// Derives directly from ComponentBase and declares no Class or Style of its own, so the wrapper
/// and menu carry only fixed styling.
/// </summary>
public class GridActionsMenu : ComponentBase
{
    /// <summary>
    /// Each frame's sequence number is tied to its position in this method, and Blazor's diff
    /// matches frames across renders by those numbers. New frames therefore need fresh numbers;
    /// renumbering existing ones would make the diff rebuild elements instead of updating them.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Stops the browser click from propagating past this div, so opening the menu or choosing
        // an item does not also fire click handlers on ancestor elements.
        Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 1, "onclick", true);
        __builder.OpenComponent<global::MudBlazor.MudMenu>(2);
        __builder.AddComponentParameter(3, "Dense", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        // Attaches the menu to the bottom-right corner of the activator button.
        __builder.AddComponentParameter(4, "AnchorOrigin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::MudBlazor.Origin>>(new global::System.Nullable<global::MudBlazor.Origin>(global::MudBlazor.Origin.BottomRight)));
        // MudMenu hands the activator a MenuContext, and its ToggleAsync is what opens and closes
        // the menu. The icon button's OnClick must stay wired to it, or the menu can never open.
        __builder.AddAttribute(5, "ActivatorContent", (global::Microsoft.AspNetCore.Components.RenderFragment<global::MudBlazor.MenuContext>)((context) => (__builder2) =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudIconButton>(6);
            __builder2.AddComponentParameter(7, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder2.AddComponentParameter(8, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(global::Iris.Components.Theme.IrisIcons.MoreOptions));
            // The button's MouseEventArgs go straight into ToggleAsync, whose shape matches
            // Func<MouseEventArgs, Task>.
            __builder2.AddComponentParameter(9, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new global::System.Func<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs, global::System.Threading.Tasks.Task>(context.ToggleAsync))));
            __builder2.AddComponentParameter(10, "Title", "Actions");
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(11, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudMenuItem>(12);
            __builder2.AddComponentParameter(13, "Class", "d-flex w-100");
            // Routes the click through HandleSendClicked, which drops the mouse arguments and
            // awaits the parent's OnSendClicked. An unbound EventCallback does nothing when
            // invoked.
            __builder2.AddComponentParameter(14, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new global::System.Func<global::System.Threading.Tasks.Task>(HandleSendClicked))));
            __builder2.AddAttribute(15, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<global::MudBlazor.MudStack>(16);
                __builder3.AddComponentParameter(17, "Row", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder3.AddAttribute(18, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.OpenComponent<global::MudBlazor.MudText>(19);
                    __builder4.AddComponentParameter(20, "Class", "mr-4");
                    __builder4.AddAttribute(21, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.AddContent(22, "Send");
                    }
                    ));
                    __builder4.CloseComponent();
                    __builder4.AddContent(23, " ");
                    __builder4.OpenComponent<global::MudBlazor.MudIcon>(24);
                    __builder4.AddComponentParameter(25, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(global::Iris.Components.Theme.IrisIcons.Send));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(26, "\r\n        ");
            __builder2.OpenComponent<global::MudBlazor.MudTooltip>(27);
            // The tooltip text follows CanRead. With CanRead true it reads "Peek or receive
            // messages". With the default false it shows ReadDisabledReason, by default "Broker
            // does not support reading messages", which explains why the item below is greyed out.
            __builder2.AddComponentParameter(28, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CanRead ? "Peek or receive messages" : ReadDisabledReason));
            __builder2.AddAttribute(29, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<global::MudBlazor.MudMenuItem>(30);
                __builder3.AddComponentParameter(31, "Class", "d-flex w-100");
                __builder3.AddComponentParameter(32, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new global::System.Func<global::System.Threading.Tasks.Task>(HandleReadClicked))));
                // Disabled is the negation of CanRead. A parent that never sets CanRead gets a
                // Read item that cannot be clicked, so HandleReadClicked is never reached.
                __builder3.AddComponentParameter(33, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(!CanRead));
                __builder3.AddAttribute(34, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.OpenComponent<global::MudBlazor.MudStack>(35);
                    __builder4.AddComponentParameter(36, "Row", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder4.AddAttribute(37, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<global::MudBlazor.MudText>(38);
                        __builder5.AddComponentParameter(39, "Class", "mr-4");
                        __builder5.AddAttribute(40, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                        {
                            __builder6.AddContent(41, "Read");
                        }
                        ));
                        __builder5.CloseComponent();
                        __builder5.AddContent(42, " ");
                        __builder5.OpenComponent<global::MudBlazor.MudIcon>(43);
                        __builder5.AddComponentParameter(44, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(global::MudBlazor.Icons.Material.Filled.Inbox));
                        __builder5.CloseComponent();
                    }
                    ));
                    __builder4.CloseComponent();
                }
                ));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
#nullable enable
    [Parameter] public EventCallback OnViewClicked { get; set; }
    /// <summary>
    /// Raised with no arguments after the Send item is clicked.
    /// </summary>
    [Parameter] public EventCallback OnSendClicked { get; set; }
    /// <summary>
    /// Raised with no arguments after the Read item is clicked, which can only happen while CanRead
    /// is true.
    /// </summary>
    [Parameter] public EventCallback OnReadClicked { get; set; }
    /// <summary>
    /// Shown only while CanRead is false; it has no effect otherwise.
    /// </summary>
    [Parameter] public string ReadDisabledReason { get; set; } = "Broker does not support reading messages";
    /// <summary>
    /// Defaults to false, so the Read item starts disabled unless the parent opts in.
    /// </summary>
    [Parameter] public bool CanRead { get; set; } = false;

    private async Task HandleViewClicked()
    {
        await OnViewClicked.InvokeAsync();
    }

    /// <summary>
    /// Adapts the menu item's click to the parent's parameterless callback. Awaiting it keeps the
    /// parent's async work inside this item's event handling.
    /// </summary>
    private async Task HandleSendClicked()
    {
        await OnSendClicked.InvokeAsync();
    }

    /// <summary>
    /// Same pattern as the Send handler; it can only run while the item is enabled, that is, while
    /// CanRead is true.
    /// </summary>
    private async Task HandleReadClicked()
    {
        await OnReadClicked.InvokeAsync();
    }
}
