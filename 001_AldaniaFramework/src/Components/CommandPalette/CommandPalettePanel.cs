/*
 * Renders the palette's searchable command list and drives it from the keyboard and mouse. Each
 * change to the search text reloads matching commands from the shared CommandPaletteService,
 * resets the highlight to the first row, and rebuilds the ARIA attributes that tie the input to
 * the highlighted row. Arrow, Home and End keys move the highlight. Enter or a click runs a
 * command and then raises OnInvoked with its Id, while Escape raises OnCancel; the enclosing
 * dialog turns those into its result. The panel reports itself opened to the service on init and
 * closed on dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Components.Kbd;

namespace Aldania.Framework.Components.CommandPalette;

public class CommandPalettePanel : ComponentBase, IDisposable
{
    [Inject]
    private IScrollManager ScrollManager { get; set; } = null!;

    [Inject]
    private CommandPaletteService Palette { get; set; } = null!;

    [Parameter]
    public EventCallback OnCancel { get; set; }

    [Parameter]
    public EventCallback<string> OnInvoked { get; set; }

    private MudTextField<string> _searchField = null!;
    /// <summary>
    /// Text last reported by the search field; LoadAsync compares against it to detect results that
    /// arrive after the text has moved on.
    /// </summary>
    private string _query = string.Empty;
    private List<PaletteCommand> _results = new();
    /// <summary>
    /// Index into _results of the highlighted row, or -1 when the list is empty; LoadAsync sets it
    /// to 0 or -1 and the key handlers keep it within range.
    /// </summary>
    private int _selectedIndex = -1;
    /// <summary>
    /// One-shot flag read and cleared by ShouldRender, letting a handler skip the single render
    /// Blazor triggers after its event.
    /// </summary>
    private bool _skipNextRender;
    /// <summary>
    /// Copied from the last accepted load's HasProviderErrors and shown as a warning below the
    /// list.
    /// </summary>
    private bool _hasErrors;

    // `_inputAttributes` feeds `MudTextField.UserAttributes`, which reach the <input> (combobox role,
    // aria-controls, aria-activedescendant for SR users).
    private Dictionary<string, object?> _inputAttributes = new();

    /// <summary>
    /// Produces the DOM id of the highlighted row, matching the cmd-{idx} ids given to the options
    /// in BuildRenderTree; index 2 gives cmd-2. Empty when no valid row is selected, which
    /// UpdateInputAttributes and ScrollToSelectedAsync both treat as nothing to point at.
    /// </summary>
    private string SelectedDescendantId =>
        _results.Count > 0 && _selectedIndex >= 0 && _selectedIndex < _results.Count
            ? $"cmd-{_selectedIndex}"
            : string.Empty;

    protected override async Task OnInitializedAsync()
    {
        // MarkOpened here and MarkClosed in Dispose bracket the panel's lifetime on the shared
        // service; CommandPaletteHost reads Palette.IsOpen before showing another dialog.
        Palette.MarkOpened();
        await LoadAsync();
        // Built after the first load so aria-activedescendant already points at the initial
        // selection.
        UpdateInputAttributes();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus is moved only once; later renders leave focus wherever the user put it.
        if (!firstRender)
            return;

        // MudDialog renders the panel, then runs its own focus trap. A microtask
        // FocusAsync() lands before the trap installs and is dropped.
        await Task.Delay(50);
        if (_searchField is not null)
            await _searchField.FocusAsync();
    }

    private async Task LoadAsync()
    {
        // Snapshot the query before awaiting, since typing can change _query while the service
        // call is pending: typing g then gi can make the g load return after _query became gi, and
        // that result is dropped.
        var query = _query;
        var result = await Palette.GetCommandsAsync(query, CancellationToken.None);
        // A load that finishes after the query has changed again is stale; the newer load fills the list.
        if (query != _query)
            return;
        // Copied into a List so the key handlers and the render loop can index it and read Count.
        _results = result.Commands.ToList();
        _hasErrors = result.HasProviderErrors;
        // Every accepted load resets the highlight: the first row when there are results,
        // otherwise -1 so Enter and scrolling do nothing.
        _selectedIndex = _results.Count == 0 ? -1 : 0;
    }

    private async Task OnQueryChangedAsync()
    {
        await LoadAsync();
        // Rebuilt after the load because the selection index it reads may have changed.
        UpdateInputAttributes();
    }

    private void UpdateInputAttributes()
    {
        // A fresh dictionary on each call means an aria-activedescendant from an earlier selection
        // never lingers once the list becomes empty.
        _inputAttributes = new Dictionary<string, object?>
        {
            ["role"] = "combobox",
            ["aria-controls"] = "mf-cmd-palette-list",
            ["aria-expanded"] = "true",
            ["aria-autocomplete"] = "list",
        };
        if (!string.IsNullOrEmpty(SelectedDescendantId))
            _inputAttributes["aria-activedescendant"] = SelectedDescendantId;
    }

    private async Task OnKeyDownAsync(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                // Navigation keys act only on a non-empty list; with no results the index stays at
                // -1.
                if (_results.Count > 0)
                {
                    // Wraps past the end: with 3 results, index 2 becomes (2+1)%3 = 0.
                    _selectedIndex = (_selectedIndex + 1) % _results.Count;
                    UpdateInputAttributes();
                    // Renders the moved highlight and the updated aria attributes; the scroll then
                    // brings row cmd-N into view.
                    StateHasChanged();
                    await ScrollToSelectedAsync();
                }
                break;
            case "ArrowUp":
                if (_results.Count > 0)
                {
                    // Adding Count before the modulo keeps the result non-negative: with 3
                    // results, index 0 becomes (0-1+3)%3 = 2.
                    _selectedIndex = (_selectedIndex - 1 + _results.Count) % _results.Count;
                    UpdateInputAttributes();
                    StateHasChanged();
                    await ScrollToSelectedAsync();
                }
                break;
            case "Home":
                if (_results.Count > 0)
                {
                    _selectedIndex = 0;
                    UpdateInputAttributes();
                    StateHasChanged();
                    await ScrollToSelectedAsync();
                }
                break;
            case "End":
                if (_results.Count > 0)
                {
                    _selectedIndex = _results.Count - 1;
                    UpdateInputAttributes();
                    StateHasChanged();
                    await ScrollToSelectedAsync();
                }
                break;
            case "Enter":
                // Bounds are rechecked so Enter on an empty list, or with index -1, does nothing.
                if (_results.Count > 0 && _selectedIndex >= 0 && _selectedIndex < _results.Count)
                    await InvokeCommandAsync(_results[_selectedIndex]);
                break;
            case "Escape":
                // CommandPaletteDialog wires OnCancel to close the dialog with a cancel result.
                await OnCancel.InvokeAsync();
                break;
            default:
                // Typing lands in the search field via MudTextField's
                // @bind-Value. Suppress a re-render for the key event itself;
                // the value binding re-renders once the filter resolves.
                _skipNextRender = true;
                break;
        }
    }

    /// <summary>
    /// Called from each row's mouseenter, so hovering moves the highlight as the arrow keys do.
    /// When the index does change, the event callback re-renders afterwards on its own.
    /// </summary>
    private void Select(int idx)
    {
        // No-op when hovering the already-selected row or when idx is out of range —
        // the mouse-enter handler can fire repeatedly during pointer jitter and
        // never needs a full re-render in those cases.
        if (idx < 0 || idx >= _results.Count || idx == _selectedIndex)
        {
            _skipNextRender = true;
            return;
        }

        _selectedIndex = idx;
        // No scroll here, since the pointer is already over the row.
        UpdateInputAttributes();
    }

    protected override bool ShouldRender()
    {
        // The flag suppresses exactly one render and is then cleared, so the next state change
        // renders normally.
        if (!_skipNextRender)
            return true;

        _skipNextRender = false;
        return false;
    }

    private async Task InvokeCommandAsync(PaletteCommand cmd)
    {
        try
        {
            // The command runs while the palette is still open; OnInvoked, which closes the
            // dialog, follows it.
            await cmd.InvokeAsync(CancellationToken.None);
        }
        finally
        {
            // Placed in finally so the dialog still closes with the command's Id when the command
            // throws; the exception then continues to the caller after OnInvoked completes.
            await OnInvoked.InvokeAsync(cmd.Id);
        }
    }

    private async Task ScrollToSelectedAsync()
    {
        // Builds a CSS id selector such as #cmd-4 for the scroll manager; nothing is scrolled when
        // no row is selected.
        if (!string.IsNullOrEmpty(SelectedDescendantId))
            await ScrollManager.ScrollIntoViewAsync("#" + SelectedDescendantId, ScrollBehavior.Auto);
    }

    /// <summary>
    /// Selected and plain rows both keep the base class, so the modifier only adds highlight
    /// styling.
    /// </summary>
    private string RowClass(int idx) => idx == _selectedIndex
        ? "mf-cmd-palette-row mf-cmd-palette-row--selected"
        : "mf-cmd-palette-row";

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "mf-cmd-palette-content pa-2");
        // Key handling sits on the wrapper so keydown from the text field reaches OnKeyDownAsync;
        // stopping propagation keeps these keys from bubbling beyond the panel.
        __builder.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync));
        __builder.AddEventStopPropagationAttribute(3, "onkeydown", true);
        __builder.AddAttribute(4, "b-zr22ba988w");
        {
            __builder.OpenComponent<MudTextField<string>>(5);
            // Immediate makes the field report its value on each keystroke instead of on blur, so
            // the list filters while typing.
            __builder.AddComponentParameter(6, "Immediate", true);
            __builder.AddComponentParameter(7, "Placeholder", "Type a command…");
            __builder.AddComponentParameter(8, "Variant", Variant.Outlined);
            __builder.AddComponentParameter(9, "Margin", Margin.Dense);
            __builder.AddComponentParameter(10, "Clearable", true);
            __builder.AddComponentParameter(11, "Adornment", Adornment.Start);
            __builder.AddComponentParameter(12, "AdornmentIcon", AldaniaFrameworkIcons.Search);
            // UpdateInputAttributes replaces this dictionary, so each render hands the field the
            // latest combobox state.
            __builder.AddComponentParameter(13, "UserAttributes", _inputAttributes);
            __builder.AddComponentParameter(14, "Value", _query);
            __builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, (string __value) =>
            {
                // Store the new text before reloading, since LoadAsync reads _query both before
                // and after its await.
                _query = __value;
                return OnQueryChangedAsync();
            }));
            // Captured so OnAfterRenderAsync can focus the field.
            __builder.AddComponentReferenceCapture(16, __value => _searchField = (MudTextField<string>)__value);
            __builder.CloseComponent();
        }
        // The empty state echoes the query inside a status region, so screen readers announce that
        // nothing matched.
        if (_results.Count == 0)
        {
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "mf-cmd-palette-empty pa-4");
            __builder.AddAttribute(19, "role", "status");
            __builder.AddAttribute(20, "b-zr22ba988w");
            __builder.AddMarkupContent(21, "\n            No commands match '");
            __builder.AddContent(22, _query);
            __builder.AddMarkupContent(23, "'\n        ");
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "role", "listbox");
            // This id matches the aria-controls value set on the input.
            __builder.AddAttribute(26, "id", "mf-cmd-palette-list");
            __builder.AddAttribute(27, "class", "mf-cmd-palette-list mt-2");
            __builder.AddAttribute(28, "b-zr22ba988w");
            // Tracks the last heading drawn; a heading appears only when a non-null group differs
            // from it. Groups A, null, A draw one heading because the null row leaves it at A,
            // while A, B, A draw three.
            string? currentGroup = null;
            for (int i = 0; i < _results.Count; i++)
            {
                // Copy of the loop variable so each row's handlers capture their own index;
                // lambdas capturing i would all see its final value.
                int idx = i;
                var cmd = _results[idx];
                if (cmd.Group != null && cmd.Group != currentGroup)
                {
                    currentGroup = cmd.Group;
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "mf-cmd-palette-group");
                    __builder.AddAttribute(31, "role", "presentation");
                    __builder.AddAttribute(32, "b-zr22ba988w");
                    __builder.AddContent(33, cmd.Group);
                    __builder.CloseElement();
                }
                __builder.OpenElement(34, "div");
                __builder.AddAttribute(35, "role", "option");
                // Same id format as SelectedDescendantId, which both aria-activedescendant and the
                // scroll selector rely on.
                __builder.AddAttribute(36, "id", $"cmd-{idx}");
                __builder.AddAttribute(37, "data-command-id", cmd.Id);
                __builder.AddAttribute(38, "class", RowClass(idx));
                __builder.AddAttribute(39, "aria-selected", idx == _selectedIndex ? "true" : "false");
                __builder.AddAttribute(40, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs __e) => Select(idx)));
                // A click runs this row's command directly, whichever row is highlighted.
                __builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs __e) => InvokeCommandAsync(cmd)));
                __builder.AddAttribute(42, "b-zr22ba988w");
                {
                    __builder.OpenComponent<MudStack>(43);
                    __builder.AddComponentParameter(44, "Row", true);
                    __builder.AddComponentParameter(45, "AlignItems", AlignItems.Center);
                    __builder.AddComponentParameter(46, "Spacing", 3);
                    __builder.AddComponentParameter(47, "Class", "mud-width-full");
                    __builder.AddAttribute(48, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        __builder2.OpenComponent<MudIcon>(49);
                        __builder2.AddComponentParameter(50, "Icon", cmd.Icon);
                        __builder2.AddComponentParameter(51, "Class", "mf-cmd-palette-row__icon");
                        __builder2.CloseComponent();
                        {
                            __builder2.AddMarkupContent(52, "\n                        ");
                            __builder2.OpenComponent<MudStack>(53);
                            __builder2.AddComponentParameter(54, "Spacing", 0);
                            __builder2.AddComponentParameter(55, "Class", "mf-cmd-palette-row__text");
                            __builder2.AddAttribute(56, "ChildContent", (RenderFragment)(__builder3 =>
                            {
                                __builder3.OpenComponent<MudText>(57);
                                __builder3.AddComponentParameter(58, "Typo", Typo.body1);
                                __builder3.AddComponentParameter(59, "Class", "mf-cmd-palette-row__title");
                                __builder3.AddAttribute(60, "ChildContent", (RenderFragment)(__builder4 =>
                                {
                                    __builder4.AddContent(61, cmd.Title);
                                }));
                                __builder3.CloseComponent();
                                // Rows with a null, empty or whitespace description show only the
                                // title.
                                if (!string.IsNullOrWhiteSpace(cmd.Description))
                                {
                                    __builder3.OpenComponent<MudText>(62);
                                    __builder3.AddComponentParameter(63, "Typo", Typo.caption);
                                    __builder3.AddComponentParameter(64, "Class", "mf-cmd-palette-row__desc");
                                    __builder3.AddAttribute(65, "ChildContent", (RenderFragment)(__builder4 =>
                                    {
                                        __builder4.AddContent(66, cmd.Description);
                                    }));
                                    __builder3.CloseComponent();
                                }
                            }));
                            __builder2.CloseComponent();
                        }
                    }));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        // Shown alongside whatever commands did load, not in place of them.
        if (_hasErrors)
        {
            __builder.AddMarkupContent(67, "<div class=\"mf-cmd-palette-warning mt-2\" role=\"status\" b-zr22ba988w>\n            Some commands unavailable\n        </div>");
        }
        // Static hints for keys OnKeyDownAsync handles; Home and End are not listed.
        __builder.OpenComponent<KeyboardShortcutHints>(68);
        __builder.AddAttribute(69, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<ShortcutHint>(70);
            __builder2.AddAttribute(71, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MtKbd>(72);
                __builder3.AddComponentParameter(73, "Key", "↑");
                __builder3.AddComponentParameter(74, "PlatformAware", false);
                __builder3.CloseComponent();
                __builder3.OpenComponent<MtKbd>(75);
                __builder3.AddComponentParameter(76, "Key", "↓");
                __builder3.AddComponentParameter(77, "PlatformAware", false);
                __builder3.CloseComponent();
                __builder3.AddContent(78, " navigate");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(79, "\n        ");
            __builder2.OpenComponent<ShortcutHint>(80);
            __builder2.AddAttribute(81, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MtKbd>(82);
                __builder3.AddComponentParameter(83, "Key", "↵");
                __builder3.AddComponentParameter(84, "PlatformAware", false);
                __builder3.CloseComponent();
                __builder3.AddContent(85, " select");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(86, "\n        ");
            __builder2.OpenComponent<ShortcutHint>(87);
            __builder2.AddAttribute(88, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MtKbd>(89);
                __builder3.AddComponentParameter(90, "Key", "esc");
                __builder3.AddComponentParameter(91, "PlatformAware", false);
                __builder3.CloseComponent();
                __builder3.AddContent(92, " close");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    /// <summary>
    /// Runs when the dialog removes the panel, however it closed (Escape, backdrop click or an
    /// invoked command), pairing with MarkOpened in OnInitializedAsync.
    /// </summary>
    public void Dispose() => Palette.MarkClosed();
}
