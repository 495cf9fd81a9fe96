/*
 * Wraps plugin-supplied content in an ErrorBoundary. It renders one of three MudBlazor fallback
 * panels, built by hand with RenderTreeBuilder, instead of the content when needed. Each render
 * looks up the plugin by manifest id in the injected PluginState. A missing plugin shows the
 * deleted panel. A global plugin switch that is off, or a plugin that is not enabled, shows the
 * disabled panel. Otherwise ChildContent renders. The component subscribes to
 * PluginState.StateChanged on initialization and unsubscribes in Dispose. Every state change
 * re-renders and resets the boundary, so an earlier failure does not stay on screen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Aldania.Framework.Components.Buttons;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

/// <summary>
/// Wraps plugin component content in an error boundary to prevent plugin crashes
/// from taking down the host application. Also handles disabled and deleted states.
/// </summary>
public class PluginGuard : ComponentBase, IDisposable
{
    /// <summary>
    /// Manifest.Id drives every PluginState lookup, and Manifest.Name and Version appear in the
    /// panels. The properties below dereference it without a null check, so it must be set.
    /// </summary>
    [Parameter, EditorRequired]
    public PluginInfo PluginInfo { get; set; } = default!;

    /// <summary>
    /// Only Title is read, for the "Component:" line of the error panel.
    /// </summary>
    [Parameter, EditorRequired]
    public PluginComponentMetadata Metadata { get; set; } = default!;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// When true, the error panel also shows the exception message and stack trace; when false it
    /// shows only the plugin, version and component summary.
    /// </summary>
    [Parameter]
    public bool ShowErrorDetails { get; set; }

    /// <summary>
    /// Holds the current plugin list and global switch. The deleted and disabled checks read it on
    /// every render rather than relying on the PluginInfo parameter.
    /// </summary>
    [Inject]
    private PluginState PluginState { get; set; } = default!;

    /// <summary>
    /// Set by the reference capture in BuildRenderTree once the boundary has rendered. It is null
    /// before that, which is why every Recover call is guarded.
    /// </summary>
    private ErrorBoundary? _errorBoundary;

    private bool IsPluginDeleted
    {
        get
        {
            // Deleted means the id no longer resolves to a plugin in PluginState.
            return PluginState.GetPlugin(PluginInfo.Manifest.Id) == null;
        }
    }

    private bool IsPluginDisabled
    {
        get
        {
            if (!PluginState.PluginsActive)
            {
                return true; // All plugins disabled when PluginsActive is false
            }
            // RenderPluginContent tests IsPluginDeleted first, so a missing plugin normally shows
            // the deleted panel. The null test here stops this property from dereferencing null on
            // its own.
            var plugin = PluginState.GetPlugin(PluginInfo.Manifest.Id);
            return plugin == null || !plugin.IsEnabled;
        }
    }

    /// <summary>
    /// ChildContent is RenderPluginContent, so the deleted and disabled checks and the plugin's own
    /// content all render inside the boundary. An exception from any of them switches it to
    /// ErrorContent. Sequence numbers throughout are fixed literals so the diff keeps matching
    /// frames between renders; keep new ones constant and distinct.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ErrorBoundary>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPluginContent);
        // The boundary passes the caught exception to this function. It returns a fragment that
        // builds the error panel with RenderPluginError.
        builder.AddAttribute(60, "ErrorContent", (RenderFragment<Exception>)(error => errorBuilder => RenderPluginError(errorBuilder, error)));
        // Runs after the boundary component exists, giving later code a handle for calling
        // Recover.
        builder.AddComponentReferenceCapture(139, reference => _errorBoundary = (ErrorBoundary)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Order matters: deleted, then disabled, then real content. Each fallback panel returns early
    /// so ChildContent never renders for an unavailable plugin.
    /// </summary>
    private void RenderPluginContent(RenderTreeBuilder builder)
    {
        if (IsPluginDeleted)
        {
            builder.OpenComponent<MudPaper>(2);
            builder.AddComponentParameter(3, "Class", "pa-4");
            builder.AddComponentParameter(4, "Elevation", 1);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(6);
                paper.AddComponentParameter(7, "Spacing", 3);
                paper.AddComponentParameter(8, "AlignItems", AlignItems.Center);
                paper.AddAttribute(9, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudIcon>(10);
                    stack.AddComponentParameter(11, "Icon", AldaniaFrameworkIcons.Delete);
                    stack.AddComponentParameter(12, "Size", Size.Large);
                    stack.AddComponentParameter(13, "Color", Color.Error);
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(15);
                    stack.AddComponentParameter(16, "Typo", Typo.h6);
                    stack.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(18, "Plugin Deleted")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(20);
                    stack.AddComponentParameter(21, "Typo", Typo.body2);
                    stack.AddComponentParameter(22, "Color", Color.Secondary);
                    stack.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                    {
                        // Fixed text goes in as markup, while the plugin name goes through
                        // AddContent so it is encoded as text rather than interpreted as HTML.
                        text.AddMarkupContent(24, "The plugin \"");
                        text.AddContent(25, PluginInfo.Manifest.Name);
                        text.AddMarkupContent(26, "\" has been deleted and is no longer available.");
                    }));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Covers both the global switch and the per-plugin flag. For example, with PluginsActive
        // false, even an enabled plugin lands here.
        if (IsPluginDisabled)
        {
            builder.OpenComponent<MudPaper>(27);
            builder.AddComponentParameter(28, "Class", "pa-4");
            builder.AddComponentParameter(29, "Elevation", 1);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(31);
                paper.AddComponentParameter(32, "Spacing", 3);
                paper.AddComponentParameter(33, "AlignItems", AlignItems.Center);
                paper.AddAttribute(34, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudIcon>(35);
                    stack.AddComponentParameter(36, "Icon", AldaniaFrameworkIcons.Block);
                    stack.AddComponentParameter(37, "Size", Size.Large);
                    stack.AddComponentParameter(38, "Color", Color.Warning);
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(40);
                    stack.AddComponentParameter(41, "Typo", Typo.h6);
                    stack.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, "Plugin Disabled")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(45);
                    stack.AddComponentParameter(46, "Typo", Typo.body2);
                    stack.AddComponentParameter(47, "Color", Color.Secondary);
                    stack.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(49, "The plugin \"");
                        text.AddContent(50, PluginInfo.Manifest.Name);
                        text.AddMarkupContent(51, "\" is currently disabled.");
                    }));
                    stack.CloseComponent();

                    // Only the disabled panel shows the version as a caption; the deleted panel
                    // does not.
                    stack.OpenComponent<MudText>(53);
                    stack.AddComponentParameter(54, "Typo", Typo.caption);
                    stack.AddComponentParameter(55, "Color", Color.Secondary);
                    stack.AddAttribute(56, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(57, "Version ");
                        text.AddContent(58, PluginInfo.Manifest.Version);
                    }));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Reached only when the plugin exists and is active. A null ChildContent adds nothing.
        builder.AddContent(59, ChildContent);
    }

    /// <summary>
    /// Builds the fallback for a rendering failure. It shows a header, a summary of plugin name,
    /// version and component title, a Reload button and, when ShowErrorDetails is on, the exception
    /// text.
    /// </summary>
    private void RenderPluginError(RenderTreeBuilder builder, Exception error)
    {
        builder.OpenComponent<MudPaper>(61);
        builder.AddComponentParameter(62, "Class", "pa-4");
        builder.AddComponentParameter(63, "Elevation", 1);
        builder.AddAttribute(64, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(65);
            paper.AddComponentParameter(66, "Spacing", 3);
            paper.AddAttribute(67, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudStack>(68);
                stack.AddComponentParameter(69, "Row", true);
                stack.AddComponentParameter(70, "Spacing", 2);
                stack.AddComponentParameter(71, "AlignItems", AlignItems.Center);
                stack.AddAttribute(72, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudIcon>(73);
                    header.AddComponentParameter(74, "Icon", AldaniaFrameworkIcons.Error);
                    header.AddComponentParameter(75, "Size", Size.Large);
                    header.AddComponentParameter(76, "Color", Color.Error);
                    header.CloseComponent();

                    header.OpenComponent<MudText>(78);
                    header.AddComponentParameter(79, "Typo", Typo.h6);
                    header.AddComponentParameter(80, "Color", Color.Error);
                    header.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, "Plugin Error")));
                    header.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudText>(84);
                stack.AddComponentParameter(85, "Typo", Typo.body1);
                stack.AddAttribute(86, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(87, "An error occurred while rendering the plugin component.")));
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(89);
                stack.AddComponentParameter(90, "Spacing", 1);
                stack.AddAttribute(91, "ChildContent", (RenderFragment)(details =>
                {
                    details.OpenComponent<MudText>(92);
                    details.AddComponentParameter(93, "Typo", Typo.body2);
                    details.AddAttribute(94, "ChildContent", (RenderFragment)(text =>
                    {
                        // The label contains a strong tag, so it goes in as markup; the name after
                        // it is added as encoded text.
                        text.AddMarkupContent(95, "<strong>Plugin:</strong> ");
                        text.AddContent(96, PluginInfo.Manifest.Name);
                    }));
                    details.CloseComponent();

                    details.OpenComponent<MudText>(98);
                    details.AddComponentParameter(99, "Typo", Typo.body2);
                    details.AddAttribute(100, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(101, "<strong>Version:</strong> ");
                        text.AddContent(102, PluginInfo.Manifest.Version);
                    }));
                    details.CloseComponent();

                    details.OpenComponent<MudText>(104);
                    details.AddComponentParameter(105, "Typo", Typo.body2);
                    details.AddAttribute(106, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(107, "<strong>Component:</strong> ");
                        text.AddContent(108, Metadata.Title);
                    }));
                    details.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MtButton>(110);
                stack.AddComponentParameter(111, "Text", "Reload");
                stack.AddComponentParameter(112, "Variant", Variant.Text);
                stack.AddComponentParameter(113, "StartIcon", AldaniaFrameworkIcons.Refresh);
                // Creating the callback with this as receiver makes this component re-render after
                // RetryRendering runs, so the reset boundary draws its content again.
                stack.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryRendering));
                stack.AddComponentParameter(115, "Class", "mt-3");
                stack.CloseComponent();

                // Without ShowErrorDetails, the message and stack trace stay hidden and only the
                // summary and Reload button appear.
                if (ShowErrorDetails)
                {
                    stack.OpenComponent<MudDivider>(116);
                    stack.AddComponentParameter(117, "Class", "my-3");
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(119);
                    stack.AddComponentParameter(120, "Typo", Typo.subtitle2);
                    stack.AddComponentParameter(121, "Class", "mb-2");
                    stack.AddAttribute(122, "ChildContent", (RenderFragment)(text => text.AddContent(123, "Error Details:")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudPaper>(125);
                    stack.AddComponentParameter(126, "Class", "pa-3");
                    stack.AddComponentParameter(127, "Elevation", 0);
                    // The height cap with overflow keeps a long stack trace scrollable inside the
                    // panel instead of stretching the page.
                    stack.AddComponentParameter(128, "Style", "background-color: var(--mud-palette-dark-darken); max-height: 300px; overflow: auto;");
                    stack.AddAttribute(129, "ChildContent", (RenderFragment)(errorPaper =>
                    {
                        errorPaper.OpenComponent<MudText>(130);
                        errorPaper.AddComponentParameter(131, "Typo", Typo.body2);
                        errorPaper.AddComponentParameter(132, "Color", Color.Error);
                        errorPaper.AddComponentParameter(133, "Class", "mb-2");
                        errorPaper.AddAttribute(134, "ChildContent", (RenderFragment)(text => text.AddContent(135, error.Message)));
                        errorPaper.CloseComponent();

                        // An exception that was created but never thrown has no stack trace, so
                        // the pre block is left out rather than rendered empty.
                        if (!string.IsNullOrWhiteSpace(error.StackTrace))
                        {
                            errorPaper.OpenElement(136, "pre");
                            errorPaper.AddAttribute(137, "style", "margin: 0; font-size: 0.75rem; color: var(--mud-palette-text-secondary); white-space: pre-wrap; word-wrap: break-word;");
                            errorPaper.AddContent(138, error.StackTrace);
                            errorPaper.CloseElement();
                        }
                    }));
                    stack.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Paired with the removal in Dispose, so the handler lives only as long as the component.
        PluginState.StateChanged += OnStateChanged;
    }
    
    /// <summary>
    /// On the first render the boundary reference has just been captured. Resetting it here clears
    /// any error state it holds from that initial pass. Later renders skip this and rely on
    /// OnStateChanged or the Reload button.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        // Recover from errors when component loads/changes
        if (firstRender && _errorBoundary != null)
        {
            _errorBoundary.Recover();
        }
    }

    /// <summary>
    /// PluginState may raise this from any thread. Work is marshalled with InvokeAsync before
    /// touching rendering.
    /// </summary>
    private void OnStateChanged(object? sender, EventArgs e)
    {
        // Invoke on Blazor's synchronization context to avoid Dispatcher errors
        InvokeAsync(() =>
        {
            // Queues a re-render so the deleted and disabled checks run against the new state. The
            // Recover call after it lets a plugin that failed earlier render again, for example
            // after being re-enabled.
            StateHasChanged();
            // Recover from errors when state changes
            if (_errorBoundary != null)
            {
                _errorBoundary.Recover();
            }
        }).ContinueWith(t =>
        {
            // Runs on the thread pool after the marshalled work. A fault is written to standard
            // error instead of being rethrown, so the component that raised the event never sees
            // it.
            if (t.IsFaulted && t.Exception != null)
            {
                // Log error if StateHasChanged fails (e.g., component disposed)
                Console.Error.WriteLine($"Error in OnStateChanged: {t.Exception}");
            }
        }, TaskScheduler.Default);
    }

    /// <summary>
    /// Handler for the Reload button; clears the boundary's error so ChildContent is tried again.
    /// </summary>
    private void RetryRendering()
    {
        _errorBoundary?.Recover();
    }

    public void Dispose()
    {
        // Without this, PluginState would keep a reference to a disposed component and keep
        // calling its handler.
        PluginState.StateChanged -= OnStateChanged;
    }
}
