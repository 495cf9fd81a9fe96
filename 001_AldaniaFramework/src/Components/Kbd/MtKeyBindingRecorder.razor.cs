/*
 * Captures a single key press as a KeyBinding. While mounted, it sets the binding service's
 * IsRecording flag and clears it on dispose. After the first render it focuses its own element so
 * that key presses reach OnKeyDownAsync. Each key-down is filtered: modifiers pressed alone are
 * ignored, Escape raises Cancelled, codes outside JsKey show a message, and keys other than F1–F12
 * pressed without a modifier are rejected. Anything else is sent through BindingRecorded and
 * clears the message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor.Utilities;
using Aldania.Framework.Infrastructure.Keyboard;

namespace Aldania.Framework.Components.Kbd;

public partial class MtKeyBindingRecorder : ComponentBase, IDisposable {
    [Inject]
    private IKeyBindingService Bindings { get; set; } = null!;

    [Parameter]
    public EventCallback<KeyBinding> BindingRecorded { get; set; }

    [Parameter]
    public EventCallback Cancelled { get; set; }

    private ElementReference _recorder;
    private string? _message;

    /// <summary>
    /// MudBlazor's hotkeys listen on the document, so the bound hotkeys stay quiet while this
    /// recorder is shown.
    /// </summary>
    protected override void OnInitialized() => Bindings.IsRecording = true;

    public void Dispose() => Bindings.IsRecording = false;

    protected override async Task OnAfterRenderAsync( bool firstRender ) {
        if ( firstRender ) {
            await _recorder.FocusAsync();
        }
    }

    private async Task OnKeyDownAsync( KeyboardEventArgs args ) {
        // A modifier pressed on its own is skipped, and its held state is read from the flags of
        // the next non-modifier key's event.
        if ( ModifierCodes.Contains( args.Code ) ) {
            return;
        }

        if ( args.Code == "Escape" ) {
            await Cancelled.InvokeAsync();

            return;
        }

        if ( !Enum.TryParse<JsKey>( args.Code, ignoreCase: false, out JsKey key ) ) {
            _message = "Unsupported key";

            return;
        }

        // Ctrl and Meta both set the binding's Ctrl flag, so Cmd+S and Ctrl+S record the same
        // binding.
        KeyBinding binding = new KeyBinding( key, args.CtrlKey || args.MetaKey, args.ShiftKey, args.AltKey );

        if ( !binding.Ctrl && !binding.Shift && !binding.Alt && !StandaloneKeys.Contains( key ) ) {
            _message = "Add Ctrl, Shift or Alt to use this key";

            return;
        }

        _message = null;

        await BindingRecorded.InvokeAsync( binding );
    }

    private static readonly HashSet<string> ModifierCodes = new( StringComparer.Ordinal ) {
        "ShiftLeft",
        "ShiftRight",
        "ControlLeft",
        "ControlRight",
        "AltLeft",
        "AltRight",
        "MetaLeft",
        "MetaRight",
    };

    private static readonly HashSet<JsKey> StandaloneKeys = [
        JsKey.F1,
        JsKey.F2,
        JsKey.F3,
        JsKey.F4,
        JsKey.F5,
        JsKey.F6,
        JsKey.F7,
        JsKey.F8,
        JsKey.F9,
        JsKey.F10,
        JsKey.F11,
        JsKey.F12,
    ];
}
