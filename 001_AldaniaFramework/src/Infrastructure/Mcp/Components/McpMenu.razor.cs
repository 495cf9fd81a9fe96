/*
 * Renders a server-control menu in code through BuildRenderTree: a MudMenu whose activator is an
 * MtButton showing MenuText, followed by a start/stop item and an info item. The IsRunning flag on
 * the injected McpServerState is read fresh on each render and drives the button's green dot, the
 * toggle item's icon and its label. Clicking the toggle only publishes an enable or disable
 * message on the message bus, so the component changes no server state itself. It redraws when
 * McpState raises StateChanged, which it subscribes to in OnInitialized and releases in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Aldania.Framework.Components.Buttons;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Mcp.Server;
using Aldania.Framework.Infrastructure.Mcp.Messages;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Mcp.Components;

/// <summary>
/// Button-based menu for MCP server controls, suitable for app bars.
/// </summary>
public class McpMenu : ComponentBase, IDisposable
{
    [Inject] private IMessageBus MessageBus { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    /// <summary>
    /// McpState is read on every render for IsRunning and is the source of the StateChanged event
    /// this component listens to.
    /// </summary>
    [Inject] private McpServerState McpState { get; set; } = default!;

    [Parameter] public string MenuText { get; set; } = "MCP";
    [Parameter] public MouseEvent ActivationEvent { get; set; } = MouseEvent.MouseOver;
    [Parameter] public Origin AnchorOrigin { get; set; } = Origin.BottomLeft;
    /// <summary>
    /// TransformOrigin, ButtonSize and ButtonVariant have no initializer, so they start at their
    /// enum's zero value unless the parent sets them.
    /// </summary>
    [Parameter] public Origin TransformOrigin { get; set; }
    [Parameter] public bool Dense { get; set; } = true;
    [Parameter] public string ListClass { get; set; } = "pa-1";
    [Parameter] public string ItemClass { get; set; } = "rounded";

    [Parameter] public Size ButtonSize { get; set; }
    [Parameter] public Color ButtonColor { get; set; } = Color.Inherit;
    [Parameter] public Variant ButtonVariant { get; set; }
    [Parameter] public string ButtonClass { get; set; } = "text-transform-none";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "ActivationEvent", ActivationEvent);
        builder.AddComponentParameter(2, "AnchorOrigin", AnchorOrigin);
        builder.AddComponentParameter(3, "TransformOrigin", TransformOrigin);
        builder.AddComponentParameter(4, "Dense", Dense);
        builder.AddComponentParameter(5, "ListClass", ListClass);
        // MudMenu hands a MenuContext to the activator fragment; passing it into BuildActivator
        // lets the wrapper div call the menu's OpenAsync and CloseAsync. The activator's frames
        // use sequence numbers 7 to 22, between this attribute and ChildContent.
        builder.AddAttribute(6, "ActivatorContent", (RenderFragment<MenuContext>)(context => activator => BuildActivator(activator, context)));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<MudMenuItem>(24);
            menu.AddComponentParameter(25, "Class", ItemClass);
            // The icon and the label below both test IsRunning at render time, so a click shows
            // the new state only after a later re-render.
            menu.AddComponentParameter(26, "Icon", McpState.IsRunning ? AldaniaFrameworkIcons.Stop : AldaniaFrameworkIcons.PlayArrow);
            // Creating the callback with this component as receiver makes Blazor re-render it
            // after the handler completes.
            menu.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleToggleServer));
            menu.AddAttribute(28, "ChildContent", (RenderFragment)(text =>
                text.AddContent(29, McpState.IsRunning ? "Disable Server" : "Enable Server")));
            menu.CloseComponent();

            menu.OpenComponent<MudDivider>(31);
            menu.CloseComponent();

            menu.OpenComponent<MudMenuItem>(33);
            menu.AddComponentParameter(34, "Class", ItemClass);
            menu.AddComponentParameter(35, "Icon", AldaniaFrameworkIcons.Info);
            menu.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleShowInfo));
            menu.AddAttribute(37, "ChildContent", (RenderFragment)(text =>
                text.AddContent(38, "MCP Info")));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildActivator(RenderTreeBuilder builder, MenuContext context)
    {
        builder.OpenElement(7, "div");
        // With MouseOver the menu handles hover itself and stays open while the pointer crosses from
        // the button to the items. For any other activation event the wrapper div opens the menu on
        // hover and closes it when the pointer leaves.
        if (ActivationEvent != MouseEvent.MouseOver)
        {
            builder.AddAttribute(8, "onpointerenter", EventCallback.Factory.Create<PointerEventArgs>(this, context.OpenAsync));
            builder.AddAttribute(9, "onpointerleave", EventCallback.Factory.Create<PointerEventArgs>(this, context.CloseAsync));
        }
        builder.OpenComponent<MtButton>(10);
        builder.AddComponentParameter(11, "Size", ButtonSize);
        builder.AddComponentParameter(12, "Variant", ButtonVariant);
        builder.AddComponentParameter(13, "Color", ButtonColor);
        builder.AddComponentParameter(14, "Class", ButtonClass);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(16, MenuText);
            // The small green dot appears only while the server runs, so the state is visible
            // without opening the menu.
            if (McpState.IsRunning)
            {
                content.OpenComponent<MudIcon>(17);
                content.AddComponentParameter(18, "Icon", AldaniaFrameworkIcons.Circle);
                content.AddComponentParameter(19, "Size", Size.Small);
                content.AddComponentParameter(20, "Color", Color.Success);
                content.AddComponentParameter(21, "Class", "ml-1");
                content.AddComponentParameter(22, "Style", "font-size: 10px;");
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Pairs with the unsubscribe in Dispose; until then McpState holds a reference to this
        // handler.
        McpState.StateChanged += OnStateChanged;
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        // The event may be raised outside the renderer's dispatcher, so InvokeAsync moves
        // StateHasChanged onto it rather than calling it directly.
        InvokeAsync(StateHasChanged);
    }

    private async Task HandleToggleServer()
    {
        // Only a request message is published here; IsRunning is not changed by this method.
        if (McpState.IsRunning)
        {
            await MessageBus.PublishAsync(new DisableMcpServerMessage());
        }
        else
        {
            await MessageBus.PublishAsync(new EnableMcpServerMessage());
        }
    }

    private async Task HandleShowInfo()
    {
        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraLarge,
            FullWidth = true,
            CloseOnEscapeKey = true,
        };
        await DialogService.ShowAsync<McpInfoDialog>("MCP Server Info", options);
    }

    public void Dispose()
    {
        // Without removing the handler, McpState would keep this disposed component reachable and
        // keep asking it to re-render.
        McpState.StateChanged -= OnStateChanged;
    }
}
