using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Guards;

/// <summary>
/// Guards content until a named JavaScript dependency has loaded.
/// Renders nothing until the dependency is ready, or shows error content on failure.
/// </summary>
/// <example>
/// <code>
/// &lt;JsGuard Name="monaco-editor"&gt;
///     &lt;ChildContent&gt;
///         &lt;MonacoEditor /&gt;
///     &lt;/ChildContent&gt;
///     &lt;ErrorContent Context="ex"&gt;
///         &lt;MudAlert Severity="Severity.Error"&gt;Failed to load editor: @ex.Message&lt;/MudAlert&gt;
///     &lt;/ErrorContent&gt;
/// &lt;/JsGuard&gt;
/// </code>
/// </example>
public class JsGuard : ComponentBase
{
    /// <summary>
    /// This is set by the reference capture only after the ready branch has rendered. Until then
    /// Recover does nothing.
    /// </summary>
    private ErrorBoundary? _errorBoundary;
    private bool _timedOut;

    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private IJsGuardService GuardService { get; set; } = null!;

    /// <summary>
    /// The unique name of the JS dependency to wait for.
    /// </summary>
    [Parameter, EditorRequired]
    public string Name { get; set; } = "";

    /// <summary>
    /// Content to render when the dependency is ready.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Content to render when an error occurs (either timeout or exception).
    /// Receives the exception as context.
    /// </summary>
    [Parameter]
    public RenderFragment<Exception>? ErrorContent { get; set; }

    /// <summary>
    /// Timeout to wait for the dependency. If not specified, uses the service default.
    /// </summary>
    [Parameter]
    public TimeSpan? Timeout { get; set; }

    /// <summary>
    /// There are three states. Ready shows the content inside an ErrorBoundary, timed out shows
    /// error content, and still waiting renders nothing. Sequence numbers are fixed per call site
    /// and must stay unique.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (GuardService.IsReady(Name))
        {
            __builder.OpenComponent<ErrorBoundary>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(2, ChildContent);
            }));
            // Errors thrown by the child content land here. The default retry calls Recover, which
            // re-renders the children without waiting for the dependency again.
            __builder.AddAttribute(3, "ErrorContent", (RenderFragment<Exception>)(ex => errorBuilder =>
            {
                if (ErrorContent is not null)
                {
                    errorBuilder.AddContent(4, ErrorContent(ex));
                }
                else
                {
                    errorBuilder.OpenElement(5, "div");
                    errorBuilder.AddAttribute(6, "class", "js-guard-error mud-border-error");
                    errorBuilder.OpenComponent<MudIconButton>(7);
                    errorBuilder.AddComponentParameter(8, "Icon", AldaniaFrameworkIcons.Refresh);
                    errorBuilder.AddComponentParameter(9, "Size", Size.Small);
                    errorBuilder.AddComponentParameter(10, "Color", Color.Error);
                    errorBuilder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Recover));
                    errorBuilder.AddComponentParameter(12, "Class", "js-guard-error-retry");
                    errorBuilder.CloseComponent();
                    errorBuilder.OpenComponent<MudText>(13);
                    errorBuilder.AddComponentParameter(14, "Typo", Typo.body2);
                    errorBuilder.AddComponentParameter(15, "Color", Color.Error);
                    errorBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(17, "Error loading component");
                    }));
                    errorBuilder.CloseComponent();
                    errorBuilder.CloseElement();
                }
            }));
            __builder.AddComponentReferenceCapture(18, value => _errorBoundary = (ErrorBoundary)value);
            __builder.CloseComponent();
        }
        else if (_timedOut)
        {
            if (ErrorContent is not null)
            {
                // A new exception is built on every render, so ErrorContent receives a fresh
                // instance each time.
                __builder.AddContent(19, ErrorContent(new TimeoutException($"JS guard '{Name}' timed out — dependency may not be available")));
            }
            else
            {
                __builder.OpenElement(20, "div");
                __builder.AddAttribute(21, "class", "js-guard-error mud-border-error");
                __builder.OpenComponent<MudIconButton>(22);
                __builder.AddComponentParameter(23, "Icon", AldaniaFrameworkIcons.Refresh);
                __builder.AddComponentParameter(24, "Size", Size.Small);
                __builder.AddComponentParameter(25, "Color", Color.Error);
                // No ErrorBoundary exists in this state, so retry goes through RetryGuard and
                // waits for the dependency again.
                __builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryGuard));
                __builder.AddComponentParameter(27, "Class", "js-guard-error-retry");
                __builder.CloseComponent();
                __builder.OpenComponent<MudText>(28);
                __builder.AddComponentParameter(29, "Typo", Typo.body2);
                __builder.AddComponentParameter(30, "Color", Color.Error);
                __builder.AddAttribute(31, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(32, "Error loading component");
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the first render starts the wait. A later change of Name does not start a new one.
        if (firstRender && !GuardService.IsReady(Name))
        {
            var ready = await GuardService.WaitForReadyAsync(JS, Name, Timeout);
            _timedOut = !ready;
            // OnAfterRenderAsync does not re-render on its own, so this call is needed to leave
            // the blank waiting state.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Attempts to recover from an error state and re-render the child content.
    /// </summary>
    public void Recover() => _errorBoundary?.Recover();

    private async Task RetryGuard()
    {
        // This is cleared before the awaits so that the re-render at the first yield shows the
        // blank waiting state instead of the old retry button.
        _timedOut = false;
        await GuardService.ResetAsync(JS, Name);
        var ready = await GuardService.WaitForReadyAsync(JS, Name, Timeout);
        _timedOut = !ready;
        StateHasChanged();
    }
}
