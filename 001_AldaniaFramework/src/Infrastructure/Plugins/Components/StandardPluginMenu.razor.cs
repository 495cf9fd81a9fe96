/*
 * Renders a plugin menu: a button that opens a MudBlazor menu with one hover submenu per plugin in
 * PluginState, then menu items to view plugins, open the plugin directory, and import plugins from
 * a file or a URL. Each plugin submenu holds the plugin's own menu components, then About,
 * Enable/Disable and Delete items. Clicks go to private handlers that open dialogs through
 * IDialogService or call PluginState, PluginLoader and the file services. The component subscribes
 * to PluginState.StateChanged on initialization and re-renders when it fires, and Dispose removes
 * that handler. A captured reference to the outer MudMenu lets the delete and import handlers
 * close the menu before they show their own dialogs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Aldania.Framework.Components.Buttons;
using Aldania.Framework.Infrastructure.Files;
using Aldania.Framework.Infrastructure.Guards;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

/// <summary>
/// IDisposable is implemented only to detach the StateChanged handler; without Dispose the handler
/// would stay attached to PluginState after the component is removed.
/// </summary>
public class StandardPluginMenu : ComponentBase, IDisposable
{
    /// <summary>
    /// Assigned by the reference capture at the end of the render tree, so it stays null until the
    /// first render completes; CloseMenuAsync checks for that.
    /// </summary>
    private MudMenu? _menu;

    /// <summary>
    /// The integer passed to each builder call is the sequence number Blazor uses to match frames
    /// between renders. Each one is fixed for its position in the tree, and a loop reuses the same
    /// numbers on every pass, so new frames need their own distinct literal numbers rather than
    /// computed ones.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The outer menu takes its activation, placement, density and list class from this
        // component's parameters, so callers decide how and where it opens.
        __builder.OpenComponent<MudMenu>(0);
        __builder.AddComponentParameter(1, "ActivationEvent", ActivationEvent);
        __builder.AddComponentParameter(2, "AnchorOrigin", AnchorOrigin);
        __builder.AddComponentParameter(3, "TransformOrigin", TransformOrigin);
        __builder.AddComponentParameter(4, "Dense", Dense);
        __builder.AddComponentParameter(5, "ListClass", ListClass);
        // The MenuContext passed to the activator supplies the OpenAsync and CloseAsync callbacks
        // that the pointer handlers below bind to.
        __builder.AddAttribute(6, "ActivatorContent", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.MenuContext>)(context => __builder2 =>
        {
            // With MouseOver the menu handles hover itself and stays open while the pointer crosses
            // from the button to the items. For any other activation event the wrapper opens the
            // menu when the pointer enters the button area and closes it when the pointer leaves.
            __builder2.OpenElement(7, "div");
            if (ActivationEvent != MouseEvent.MouseOver)
            {
                __builder2.AddAttribute(8, "onpointerenter", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<PointerEventArgs>(this, context.OpenAsync));
                __builder2.AddAttribute(9, "onpointerleave", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<PointerEventArgs>(this, context.CloseAsync));
            }
            __builder2.OpenComponent<MtButton>(10);
            __builder2.AddComponentParameter(11, "Size", ButtonSize);
            __builder2.AddComponentParameter(12, "Variant", ButtonVariant);
            __builder2.AddComponentParameter(13, "Color", ButtonColor);
            __builder2.AddComponentParameter(14, "Class", ButtonClass);
            __builder2.AddComponentParameter(15, "Text", MenuText);
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            // The plugin sequence is enumerated once per render, and the divider check after the
            // loop reuses this list instead of enumerating PluginState.Plugins a second time.
            var plugins = PluginState.Plugins.ToList();
            foreach (var plugin in plugins)
            {
                // Each plugin gets a nested menu that opens on hover, anchored at the top right of
                // its parent item and growing from its own top left, so it opens beside the item
                // instead of over it.
                __builder2.OpenComponent<MudMenu>(17);
                __builder2.AddComponentParameter(18, "ActivationEvent", MouseEvent.MouseOver);
                __builder2.AddComponentParameter(19, "AnchorOrigin", Origin.TopRight);
                __builder2.AddComponentParameter(20, "TransformOrigin", Origin.TopLeft);
                __builder2.AddComponentParameter(21, "Dense", Dense);
                __builder2.AddComponentParameter(22, "Label", plugin.Manifest?.Name);
                // When the manifest is null, or has no Icon, the generic Extension material icon
                // is shown instead.
                __builder2.AddComponentParameter(23, "StartIcon", plugin.Manifest?.Icon ?? Icons.Material.Filled.Extension);
                __builder2.AddComponentParameter(24, "ListClass", ListClass);
                __builder2.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
                {
                    // Each menu component type the plugin contributes is rendered through
                    // PluginMenuItemsRenderer, which gets the shared PluginContext and the same
                    // ItemClass as the other items.
                    foreach (var menuType in plugin.MenuComponents)
                    {
                        __builder3.OpenComponent<PluginMenuItemsRenderer>(26);
                        __builder3.AddComponentParameter(27, "MenuType", menuType);
                        __builder3.AddComponentParameter(28, "ItemClass", ItemClass);
                        __builder3.AddComponentParameter(29, "PluginContext", PluginContext);
                        __builder3.CloseComponent();
                    }

                    // The divider appears only when the plugin contributed at least one menu type,
                    // so a plugin with none shows just its About, toggle and Delete items with no
                    // leading line.
                    if (plugin.MenuComponents.Any())
                    {
                        __builder3.OpenComponent<MudDivider>(30);
                        __builder3.CloseComponent();
                    }

                    __builder3.OpenComponent<MudMenuItem>(31);
                    __builder3.AddComponentParameter(32, "Class", ItemClass);
                    __builder3.AddComponentParameter(33, "Icon", AldaniaFrameworkIcons.Info);
                    // The lambda captures the foreach variable; since C# gives each iteration its
                    // own copy, every About, toggle and Delete item acts on the plugin it was
                    // rendered for.
                    __builder3.AddComponentParameter(34, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAboutPlugin(plugin)));
                    __builder3.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(36, "\n                        About...\n                    ");
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(37, "\n                    ");
                    __builder3.OpenComponent<MudMenuItem>(38);
                    __builder3.AddComponentParameter(39, "Class", ItemClass);
                    // Icon and label are inverted from the current state: an enabled plugin shows
                    // the Block icon with "Disable", a disabled one shows CheckCircle with
                    // "Enable". They are read at render time, so they change only after a
                    // re-render, such as the one OnStateChanged triggers.
                    __builder3.AddComponentParameter(40, "Icon", plugin.IsEnabled ? AldaniaFrameworkIcons.Block : AldaniaFrameworkIcons.CheckCircle);
                    __builder3.AddComponentParameter(41, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleTogglePlugin(plugin)));
                    __builder3.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(43, plugin.IsEnabled ? "Disable" : "Enable");
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(44, "\n                    ");
                    __builder3.OpenComponent<MudMenuItem>(45);
                    __builder3.AddComponentParameter(46, "Class", ItemClass);
                    __builder3.AddComponentParameter(47, "Icon", AldaniaFrameworkIcons.Delete);
                    __builder3.AddComponentParameter(48, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleDeletePlugin(plugin)));
                    __builder3.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                    {
                        __builder4.AddMarkupContent(50, "\n                        Delete...\n                    ");
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }

            // This divider separates the plugin submenus from the items below and is left out when
            // there are no plugins, so an empty list starts the menu at View Plugins.
            if (plugins.Any())
            {
                __builder2.OpenComponent<MudDivider>(51);
                __builder2.CloseComponent();
            }

            __builder2.OpenComponent<MudMenuItem>(52);
            __builder2.AddComponentParameter(53, "Class", ItemClass);
            __builder2.AddComponentParameter(54, "Icon", AldaniaFrameworkIcons.Apps);
            __builder2.AddComponentParameter(55, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, HandleViewPlugins));
            __builder2.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(57, "\n            View Plugins\n        ");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(58, "\n\n        ");
            __builder2.OpenComponent<DesktopOnly>(59);
            __builder2.AddAttribute(60, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudMenuItem>(61);
                __builder3.AddComponentParameter(62, "Class", ItemClass);
                __builder3.AddComponentParameter(63, "Icon", Icons.Custom.Uncategorized.FolderOpen);
                __builder3.AddComponentParameter(64, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, HandleOpenDirectory));
                // The item is disabled while PluginDirectory is null or empty; HandleOpenDirectory
                // checks again because it reads the value at click time, which can differ from
                // render time.
                __builder3.AddComponentParameter(65, "Disabled", string.IsNullOrEmpty(PluginState.PluginDirectory));
                __builder3.AddAttribute(66, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder4 =>
                {
                    __builder4.AddMarkupContent(67, "\n                Open Directory\n            ");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(68, "\n\n        ");
            __builder2.OpenComponent<MudDivider>(69);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(70, "\n        \n        ");
            __builder2.OpenComponent<MudMenuItem>(71);
            __builder2.AddComponentParameter(72, "Class", ItemClass);
            __builder2.AddComponentParameter(73, "Icon", AldaniaFrameworkIcons.FileUpload);
            __builder2.AddComponentParameter(74, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, HandleImportPlugin));
            __builder2.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(76, "\n            Import Plugin...\n        ");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(77, "\n        ");
            __builder2.OpenComponent<MudMenuItem>(78);
            __builder2.AddComponentParameter(79, "Class", ItemClass);
            __builder2.AddComponentParameter(80, "Icon", AldaniaFrameworkIcons.Link);
            __builder2.AddComponentParameter(81, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, HandleImportPluginFromUrl));
            __builder2.AddAttribute(82, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(83, "\n            Import from URL...\n        ");
            }));
            __builder2.CloseComponent();
        }));
        // Stores the rendered outer MudMenu in _menu so handlers can close it through code.
        __builder.AddComponentReferenceCapture(84, (__value) => { _menu = (MudMenu)__value; });
        __builder.CloseComponent();
    }

    [Inject]
    private IShowFileService ShowFileService { get; set; } = default!;

    [Inject]
    private PluginContext PluginContext { get; set; } = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IFileOpenService FileOpenService { get; set; } = default!;

    [Inject]
    private PluginLoader PluginLoader { get; set; } = default!;

    [Inject]
    private PluginState PluginState { get; set; } = default!;

    [Parameter]
    public string MenuText { get; set; } = "Plugins";

    [Parameter]
    public MouseEvent ActivationEvent { get; set; } = MouseEvent.MouseOver;

    [Parameter]
    public Origin AnchorOrigin { get; set; } = Origin.BottomLeft;

    [Parameter]
    public Origin TransformOrigin { get; set; }

    [Parameter]
    public bool Dense { get; set; } = true;

    [Parameter]
    public string ListClass { get; set; } = "pa-1";

    [Parameter]
    public string ItemClass { get; set; } = "rounded";

    [Parameter]
    public Color ButtonColor { get; set; } = Color.Inherit;

    [Parameter]
    public string ButtonClass { get; set; } = "text-transform-none";

    [Parameter]
    public Size ButtonSize { get; set; }

    [Parameter]
    public Variant ButtonVariant { get; set; }

    protected override void OnInitialized()
    {
        // Balanced by the unsubscription in Dispose; the subscription lets enable, disable, remove
        // and register calls on PluginState show up in this menu.
        PluginState.StateChanged += OnStateChanged;
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        // The event may be raised outside the renderer's synchronization context, and calling
        // StateHasChanged directly from another thread throws, so InvokeAsync runs the re-render
        // on the component's dispatcher.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Does nothing before the first render, when no menu reference has been captured yet.
    /// </summary>
    private async Task CloseMenuAsync()
    {
        if (_menu is not null)
        {
            await _menu.CloseMenuAsync();
        }
    }

    /// <summary>
    /// Opens AboutPluginDialog at medium width, closable with Escape, and passes the plugin under
    /// the "Plugin" parameter key; the title is built from the manifest name.
    /// </summary>
    private async Task HandleAboutPlugin(PluginInfo plugin)
    {
        var options = new DialogOptions 
        { 
            MaxWidth = MaxWidth.Medium, 
            FullWidth = true,
            CloseOnEscapeKey = true
        };
        
        var parameters = new DialogParameters
        {
            { "Plugin", plugin }
        };
        
        await DialogService.ShowAsync<AboutPluginDialog>($"About {plugin.Manifest!.Name}", parameters, options);
    }

    /// <summary>
    /// The branch is chosen by IsEnabled at click time, and the manifest Id identifies the plugin
    /// to PluginState. For example, clicking the item on an enabled plugin calls
    /// DisablePluginAsync.
    /// </summary>
    private async Task HandleTogglePlugin(PluginInfo plugin)
    {
        if (plugin.IsEnabled)
        {
            await PluginState.DisablePluginAsync(plugin.Manifest!.Id);
        }
        else
        {
            await PluginState.EnablePluginAsync(plugin.Manifest!.Id);
        }
    }

    /// <summary>
    /// Nothing is removed until the user confirms in the message box.
    /// </summary>
    private async Task HandleDeletePlugin(PluginInfo plugin)
    {
        await CloseMenuAsync(); // Close menu before showing dialog
        
        var confirmed = await DialogService.ShowMessageBoxAsync(
            "Delete Plugin",
            $"Are you sure you want to delete '{plugin.Manifest!.Name}'? This action cannot be undone.",
            yesText: "Delete",
            cancelText: "Cancel");

        // The message box result is a nullable bool, so both false and null count as cancel and
        // only an explicit Delete removes the plugin.
        if (confirmed == true)
        {
            await PluginState.RemovePluginAsync(plugin.Manifest.Id);
        }
    }

    /// <summary>
    /// Only files matching the *.dll filter are offered, and each file is loaded and registered one
    /// after another, with each registration awaited before the next file is loaded.
    /// </summary>
    private async Task HandleImportPlugin()
    {
        await CloseMenuAsync(); // Close menu before opening file dialog
        
        var files = await FileOpenService.OpenFileAsync(
            "Select Plugin DLL", 
            filters: new[]
            {
                new FileFilter("Plugin DLLs", "*.dll")
            });

        // An empty selection ends here without calling PluginLoader or PluginState.
        if (files.Length == 0)
        {
            return;
        }

        foreach (var file in files)
        {
            // A file for which the loader returns null is skipped, and the remaining selected
            // files are still registered. Importing an installed plugin again replaces it.
            var plugin = PluginLoader.LoadPlugin(file);
            if (plugin != null)
            {
                await PluginState.RegisterOrUpgradePluginAsync(plugin);
            }
        }
    }

    /// <summary>
    /// Opens DefaultPluginUrlLoadDialog at small width and closable with Escape; nothing is loaded
    /// or registered here, and that is left to the dialog.
    /// </summary>
    private async Task HandleImportPluginFromUrl()
    {
        var options = new DialogOptions 
        { 
            MaxWidth = MaxWidth.Small, 
            FullWidth = true,
            CloseOnEscapeKey = true
        };
        
        await DialogService.ShowAsync<DefaultPluginUrlLoadDialog>("Import Plugin from URL", options);
    }

    /// <summary>
    /// Opens PluginManagementDialog at large, full width, closable with Escape, and passes no
    /// parameters.
    /// </summary>
    private async Task HandleViewPlugins()
    {
        var options = new DialogOptions 
        { 
            MaxWidth = MaxWidth.Large, 
            FullWidth = true,
            CloseOnEscapeKey = true
        };
        
        await DialogService.ShowAsync<PluginManagementDialog>("Plugin Management", options);
    }

    /// <summary>
    /// Asks ShowFileService to show the plugin folder; the empty check guards against a directory
    /// that was cleared after the item was rendered enabled.
    /// </summary>
    private async Task HandleOpenDirectory()
    {
        if (!string.IsNullOrEmpty(PluginState.PluginDirectory))
        {
            await ShowFileService.ShowFolderAsync(PluginState.PluginDirectory);
        }
    }
    
    /// <summary>
    /// Removes the StateChanged handler added in OnInitialized so PluginState no longer calls into
    /// this component after it is gone.
    /// </summary>
    public void Dispose()
    {
        PluginState.StateChanged -= OnStateChanged;
    }
}
