/*
 * Renders a clipboard copy button whose text is copied by a browser script module and whose look
 * follows the outcome of the last copy. After the first render, the component imports the module
 * and registers its wrapper span id, the current Text and a .NET reference. Later parameter
 * changes register again only when Text differs from what was last sent. The script reports each
 * attempt through OnCopyResult, which sets the state to Copied or Failed and returns it to Idle
 * after ResetDelay. The computed properties map that one state to class, icon, tooltip, label and
 * color, and DisposeAsync unregisters the span and releases both interop references.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using Variant = MudBlazor.Variant;

namespace Aldania.Framework.Components.Buttons;

public class MtCopyButton : MudComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Static asset path of the script module that the interop calls below load and call
    /// registerClipboard and unregisterClipboard on.
    /// </summary>
    private const string JsModulePath = "./_content/Aldania.Framework/aldania.js";

    /// <summary>
    /// Outcome of the latest copy; every Current* property and WrapperClass switch on it, with Idle
    /// as the fallback arm.
    /// </summary>
    private enum CopyState
    {
        Idle,
        Copied,
        Failed
    }

    /// <summary>
    /// Created once per instance with a fixed prefix and used both as the span id and as the key
    /// passed to registerClipboard and unregisterClipboard.
    /// </summary>
    private readonly string _elementId = Aldania.Framework.Utilities.Identifier.Create("mt-cb-");
    private CopyState _state;
    /// <summary>
    /// Timer for the return to Idle; it is replaced on each copy result, so only the newest
    /// result's delay can reset the state.
    /// </summary>
    private CancellationTokenSource? _resetCts;

    private IJSObjectReference? _jsModule;
    private DotNetObjectReference<MtCopyButton>? _dotNetRef;
    /// <summary>
    /// Text last sent to the script, compared in OnParametersSetAsync so that an unchanged Text
    /// causes no further interop call.
    /// </summary>
    private string? _registeredText;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;
    
    [Parameter]
    public Aldania.Framework.Enums.CopyButtonVariant CopyVariant { get; set; }
    
    [Parameter] public string Text { get; set; } = string.Empty;

    [Parameter] public string CopyTooltip { get; set; } = "Copy";
    [Parameter] public string CopiedTooltip { get; set; } = "Copied";
    [Parameter] public string ErrorTooltip { get; set; } = "Copy failed";

    /// <summary>
    /// How long Copied or Failed stays visible before OnCopyResult returns to Idle; at the 1500 ms
    /// default, a success at t=0 shows the check icon until about t=1500 ms.
    /// </summary>
    [Parameter] public TimeSpan ResetDelay { get; set; } = TimeSpan.FromMilliseconds(1500);
    
    /// <summary>
    /// Button color
    /// </summary>
    [Parameter]
    public MudBlazor.Color Color { get; set; }
    
    [Parameter] public Size Size { get; set; } = Size.Medium;
    
    /// <summary>
    /// Tooltip location preference
    /// </summary>
    [Parameter] public Placement TooltipPlacement { get; set; } = Placement.End;

    [Parameter]
    public Variant Variant { get; set; }
    
    [Parameter]
    public bool Disabled { get; set; }
    
    private string WrapperClass => _state switch
    {
        CopyState.Copied => "mt-copy-button mt-copy-button--copied",
        CopyState.Failed => "mt-copy-button mt-copy-button--failed",
        _ => "mt-copy-button"
    };

    private string CurrentIcon => _state switch
    {
        CopyState.Copied => AldaniaFrameworkIcons.Check,
        CopyState.Failed => AldaniaFrameworkIcons.Error,
        _ => AldaniaFrameworkIcons.ContentCopy
    };

    private string CurrentTooltip => _state switch
    {
        CopyState.Copied => CopiedTooltip,
        CopyState.Failed => ErrorTooltip,
        _ => CopyTooltip
    };

    /// <summary>
    /// Same mapping as CurrentTooltip, used as the visible button text in the Text variant, so
    /// CopyTooltip also serves as the idle label.
    /// </summary>
    private string CurrentLabel => _state switch
    {
        CopyState.Copied => CopiedTooltip,
        CopyState.Failed => ErrorTooltip,
        _ => CopyTooltip
    };

    /// <summary>
    /// Only the Text variant uses this; Idle has no end icon, so the label stands alone.
    /// </summary>
    private string? CurrentEndIcon => _state switch
    {
        CopyState.Copied => AldaniaFrameworkIcons.Check,
        CopyState.Failed => AldaniaFrameworkIcons.Error,
        _ => null
    };

    /// <summary>
    /// Success and Error replace the caller's Color only while a result is shown; Idle uses Color.
    /// </summary>
    private MudBlazor.Color CurrentColor => _state switch
    {
        CopyState.Copied => MudBlazor.Color.Success,
        CopyState.Failed => MudBlazor.Color.Error,
        _ => Color
    };

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "span");
        __builder.AddAttribute(1, "id", _elementId);
        __builder.AddAttribute(2, "class", WrapperClass);
        // Rendered as "True" or "False" through bool.ToString().
        __builder.AddAttribute(3, "data-copied", (_state == CopyState.Copied).ToString());
        // The overload with no value adds a bool attribute set to true, so the attribute appears
        // without a value.
        __builder.AddAttribute(4, "data-mt-clipboard");
        // Any CopyVariant other than Text takes the icon-button branch.
        if (CopyVariant == Aldania.Framework.Enums.CopyButtonVariant.Text)
        {
            __builder.OpenComponent<MtButton>(6);
            __builder.AddComponentParameter(7, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.CurrentLabel));
            __builder.AddComponentParameter(8, "EndIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.CurrentEndIcon));
            __builder.AddComponentParameter(9, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(this.CurrentColor));
            __builder.AddComponentParameter(10, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(this.Size));
            __builder.AddComponentParameter(11, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(this.Variant));
            // A null or empty Text disables the button whatever Disabled says, since there is
            // nothing to copy.
            __builder.AddComponentParameter(12, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.Disabled || string.IsNullOrEmpty(this.Text)));
            __builder.AddComponentParameter(13, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Class));
            __builder.AddComponentParameter(14, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Style));
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<MtIconButton>(15);
            __builder.AddComponentParameter(16, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.CurrentIcon));
            __builder.AddComponentParameter(17, "Tooltip", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.CurrentTooltip));
            __builder.AddComponentParameter(18, "TooltipPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Placement>(this.TooltipPlacement));
            __builder.AddComponentParameter(19, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(this.CurrentColor));
            __builder.AddComponentParameter(20, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(this.Size));
            __builder.AddComponentParameter(21, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(this.Variant));
            __builder.AddComponentParameter(22, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.Disabled || string.IsNullOrEmpty(this.Text)));
            __builder.AddComponentParameter(23, "Class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Class));
            __builder.AddComponentParameter(24, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Style));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Interop runs only after rendering, so the .NET reference and the module import happen
        // once here, when the span with _elementId is already in the page.
        if (firstRender)
        {
            _dotNetRef = DotNetObjectReference.Create(this);
            _jsModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", JsModulePath);
            await RegisterTextAsync();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Until the first render completes, _jsModule is null, so early parameter sets skip
        // registration and the first-render path registers instead.
        if (_jsModule is not null && Text != _registeredText)
        {
            await RegisterTextAsync();
        }
    }

    private async Task RegisterTextAsync()
    {
        if (_jsModule is null) return;
        // Recorded before the awaited call, so a parameter set that arrives during the call with
        // the same Text does not register again.
        _registeredText = Text;
        await _jsModule.InvokeVoidAsync("registerClipboard", _elementId, Text ?? string.Empty, _dotNetRef);
    }

    [JSInvokable]
    public async Task OnCopyResult(bool success)
    {
        // Cancelling the previous timer makes its pending Task.Delay throw, so that earlier call
        // returns without resetting; with two successes 1000 ms apart and the default delay, Idle
        // comes about 2500 ms after the first.
        _resetCts?.Cancel();
        _resetCts?.Dispose();
        _resetCts = new CancellationTokenSource();
        var token = _resetCts.Token;

        // Re-render at once so the result shows before the delay starts.
        _state = success ? CopyState.Copied : CopyState.Failed;
        StateHasChanged();

        try
        {
            await Task.Delay(ResetDelay, token);
        }
        catch (TaskCanceledException)
        {
            // Cancelled by a newer result or by disposal; whoever now owns _resetCts decides
            // whether Idle follows.
            return;
        }

        _state = CopyState.Idle;
        StateHasChanged();
    }

    public async ValueTask DisposeAsync()
    {
        // Stops any pending reset so OnCopyResult does not set state or re-render after disposal.
        _resetCts?.Cancel();
        _resetCts?.Dispose();
        _resetCts = null;

        if (_jsModule is not null)
        {
            // JSDisconnectedException means the browser connection is already gone, so
            // unregistering is impossible and the error is ignored.
            try
            {
                await _jsModule.InvokeVoidAsync("unregisterClipboard", _elementId);
                await _jsModule.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
        }

        // Released last, after the script has been told to unregister the element.
        _dotNetRef?.Dispose();
    }
}
