using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Utilities;

namespace Aldania.Framework.Components.CommandPalette;

// Opens the palette as a MudDialog when invoked from the keyboard hotkey or
// programmatically.
public class CommandPaletteHost : ComponentBase
{
    /// <summary>
    /// Pass <c>true</c> when you want to bind the chord yourself. The host
    /// will skip its own MudHotkey but still expose <see cref="OpenPaletteAsync"/>.
    /// </summary>
    [Parameter]
    public bool DisableBuiltInHotkey { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private CommandPaletteService Palette { get; set; } = null!;

    // Background class applied to the palette dialog; callers can override it
    // to own their dialog styling.
    [Parameter]
    public string BackgroundClass { get; set; } = "aldania-dialog";

    /// <summary>
    /// One modifier list per hotkey, so Ctrl+P and Meta+P are bound as two separate chords.
    /// </summary>
    private static readonly IEnumerable<JsKeyModifier> _ctrlOnly = new[] { JsKeyModifier.ControlLeft };
    private static readonly IEnumerable<JsKeyModifier> _metaOnly = new[] { JsKeyModifier.MetaLeft };

    /// <summary>
    /// This is rebuilt on each access, so a changed BackgroundClass applies to the next open.
    /// </summary>
    private DialogOptions PaletteOptions => new DialogOptions
    {
        NoHeader = true,
        CloseOnEscapeKey = true,
        BackdropClick = true,
        Position = DialogPosition.TopCenter,
        MaxWidth = MaxWidth.Small,
        FullWidth = true,
        BackgroundClass = BackgroundClass,
    };

    /// <summary>
    /// Opens the palette. No-op if one is already open, so callers can wire
    /// repeated triggers (palette button click, hotkey, menu item) without
    /// internal coordination.
    /// </summary>
    public async Task OpenPaletteAsync()
    {
        // The panel calls MarkOpened when it initializes and MarkClosed when it is disposed, so
        // this guard covers the dialog's lifetime.
        if (Palette.IsOpen)
            return;

        // The title is empty because NoHeader hides the header. The returned reference goes
        // unused, since the panel closes the dialog through its callbacks.
        await DialogService.ShowAsync(typeof(CommandPaletteDialog), string.Empty, PaletteOptions);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (!DisableBuiltInHotkey)
        {
            __builder.OpenComponent<MudHotkey>(0);
            __builder.AddComponentParameter(1, "Key", JsKey.KeyP);
            __builder.AddComponentParameter(2, "KeyModifiers", _ctrlOnly);
            __builder.AddComponentParameter(3, "OnHotkeyPressed", EventCallback.Factory.Create<HotkeyEventArgs>(this, OpenPaletteAsync));
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\n    ");
            __builder.OpenComponent<MudHotkey>(5);
            __builder.AddComponentParameter(6, "Key", JsKey.KeyP);
            __builder.AddComponentParameter(7, "KeyModifiers", _metaOnly);
            __builder.AddComponentParameter(8, "OnHotkeyPressed", EventCallback.Factory.Create<HotkeyEventArgs>(this, OpenPaletteAsync));
            __builder.CloseComponent();
        }
    }
}
