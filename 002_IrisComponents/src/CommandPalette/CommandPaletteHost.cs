/*
 * Binds keyboard chords that open either the command palette or a keyboard-shortcuts dialog, and
 * embeds the framework's command palette host, which does the actual opening. Ctrl+Comma and
 * Meta+Comma go through OpenPaletteAsync. That method checks the shared CommandPaletteService,
 * skips the request while the service reports the palette open, and otherwise calls the embedded
 * host captured in _host. Ctrl+Shift+Slash and Meta+Shift+Slash show KeyboardShortcutsDialog
 * through the MudBlazor dialog service. Each action has one chord for Control and one for Meta, so
 * both modifiers get the same binding.
 */
using Aldania.Framework.Components.CommandPalette;
using Iris.Components.Help;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Utilities;

namespace Iris.Components.CommandPalette;

public class CommandPaletteHost : ComponentBase
{
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private CommandPaletteService Palette { get; set; } = null!;

    /// <summary>
    /// Each set is passed to one MudHotkey below. The lists name only the left-hand Control, Meta
    /// and Shift keys, and the two Shift sets pair Shift with the main modifier for the Slash
    /// chords.
    /// </summary>
    private static readonly IEnumerable<JsKeyModifier> _ctrlOnly = [JsKeyModifier.ControlLeft];
    private static readonly IEnumerable<JsKeyModifier> _metaOnly = [JsKeyModifier.MetaLeft];
    private static readonly IEnumerable<JsKeyModifier> _ctrlShift = [JsKeyModifier.ControlLeft, JsKeyModifier.ShiftLeft];
    private static readonly IEnumerable<JsKeyModifier> _metaShift = [JsKeyModifier.MetaLeft, JsKeyModifier.ShiftLeft];

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudHotkey>(0);
        __builder.AddComponentParameter(1, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<JsKey>(JsKey.Comma));
        __builder.AddComponentParameter(2, "KeyModifiers", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<JsKeyModifier>>(_ctrlOnly));
        // Both Comma chords call the same method, and so do both Slash chords, so the Control and
        // Meta variants behave the same; the HotkeyEventArgs is ignored.
        __builder.AddComponentParameter(3, "OnHotkeyPressed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<HotkeyEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<HotkeyEventArgs>(this, () => OpenPaletteAsync())));
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n");
        __builder.OpenComponent<MudHotkey>(5);
        __builder.AddComponentParameter(6, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<JsKey>(JsKey.Comma));
        __builder.AddComponentParameter(7, "KeyModifiers", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<JsKeyModifier>>(_metaOnly));
        __builder.AddComponentParameter(8, "OnHotkeyPressed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<HotkeyEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<HotkeyEventArgs>(this, () => OpenPaletteAsync())));
        __builder.CloseComponent();
        __builder.AddMarkupContent(9, "\r\n\r\n");
        __builder.OpenComponent<MudHotkey>(10);
        __builder.AddComponentParameter(11, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<JsKey>(JsKey.Slash));
        __builder.AddComponentParameter(12, "KeyModifiers", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<JsKeyModifier>>(_ctrlShift));
        __builder.AddComponentParameter(13, "OnHotkeyPressed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<HotkeyEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<HotkeyEventArgs>(this, () => OpenKeyboardShortcutsAsync())));
        __builder.CloseComponent();
        __builder.AddMarkupContent(14, "\r\n");
        __builder.OpenComponent<MudHotkey>(15);
        __builder.AddComponentParameter(16, "Key", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<JsKey>(JsKey.Slash));
        __builder.AddComponentParameter(17, "KeyModifiers", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<JsKeyModifier>>(_metaShift));
        __builder.AddComponentParameter(18, "OnHotkeyPressed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<HotkeyEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<HotkeyEventArgs>(this, () => OpenKeyboardShortcutsAsync())));
        __builder.CloseComponent();
        // The framework's host is the one palette: it binds Ctrl/Cmd+P and opens for the chords above.
        __builder.OpenComponent<Aldania.Framework.Components.CommandPalette.CommandPaletteHost>(19);
        // Keeps a reference to the embedded host so OpenPaletteAsync can call into it. The field
        // holds null! until the host has rendered and this capture has run.
        __builder.AddComponentReferenceCapture(20, host => _host = (Aldania.Framework.Components.CommandPalette.CommandPaletteHost)host);
        __builder.CloseComponent();
    }

    private Aldania.Framework.Components.CommandPalette.CommandPaletteHost _host = null!;

    /// <summary>
    /// Palette dialog settings: no title bar, closes on Escape or a backdrop click, pinned to the
    /// top centre and stretched to the full medium maximum width.
    /// </summary>
    private static readonly DialogOptions _paletteOptions = new()
    {
        NoHeader = true,
        CloseOnEscapeKey = true,
        BackdropClick = true,
        Position = DialogPosition.TopCenter,
        MaxWidth = MaxWidth.Medium,
        FullWidth = true,
    };

    /// <summary>
    /// The shortcuts dialog keeps its header, which shows the "Keyboard Shortcuts" title passed to
    /// ShowAsync, and closes on Escape.
    /// </summary>
    private static readonly DialogOptions _shortcutsOptions = new()
    {
        CloseOnEscapeKey = true,
        BackgroundClass = "iris-dialog",
        MaxWidth = MaxWidth.Medium,
    };

    private async Task OpenPaletteAsync()
    {
        // Stops a second palette from stacking when the chord is pressed while one is showing. The
        // open state lives in the shared service, which the panel marks opened and closed over its
        // lifetime.
        if (Palette.IsOpen) return;
        await _host.OpenPaletteAsync();
    }

    private async Task OpenKeyboardShortcutsAsync()
    {
        // Awaits only the showing of the dialog; its result is never read.
        await DialogService.ShowAsync<KeyboardShortcutsDialog>("Keyboard Shortcuts", _shortcutsOptions);
    }
}
