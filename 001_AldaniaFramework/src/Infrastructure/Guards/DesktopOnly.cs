using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Aldania.Framework.Infrastructure.Environment;
using Aldania.Framework.Infrastructure.Plugins;

namespace Aldania.Framework.Infrastructure.Guards;

/// <summary>
/// Renders content only when running in Desktop mode.
/// </summary>
public class DesktopOnly : ComponentBase
{
    [Inject] private IRuntimeEnvironment Runtime { get; set; } = null!;

    /// <summary>Content to render in Desktop mode.</summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // On any other platform nothing is rendered at all, not even an empty wrapper. The check
        // runs again on every render.
        if (Runtime.Platform == Platform.Desktop)
        {
            __builder.AddContent(0, ChildContent);
        }
    }
}

/// <summary>
/// Renders content only when running in WebAssembly mode (browser).
/// </summary>
public class WebAssemblyOnly : ComponentBase
{
    [Inject] private IRuntimeEnvironment Runtime { get; set; } = null!;

    /// <summary>Content to render in WebAssembly mode.</summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // This mirrors DesktopOnly: the content appears only on the browser platform.
        if (Runtime.Platform == Platform.WebAssembly)
        {
            __builder.AddContent(0, ChildContent);
        }
    }
}
