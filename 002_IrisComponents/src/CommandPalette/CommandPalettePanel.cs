/*
 * Renders the searchable command list shown inside the palette dialog and handles all keyboard and
 * mouse interaction with it. On creation it marks the shared CommandPaletteService opened and
 * loads commands for the empty query. Each change to the search text reloads from the service, and
 * any answer for a query that has since changed is discarded. The selected row is tracked by index
 * and mirrored into ARIA combobox attributes on the input, which are rebuilt after each load and
 * each selection move. Running a command by Enter or click awaits it and then reports its id
 * through OnInvoked; Escape raises OnCancel, and Dispose marks the service closed.
 */
using Aldania.Framework.Components.CommandPalette;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.CommandPalette;

public class CommandPalettePanel : ComponentBase, IDisposable
{
    [Inject] private CommandPaletteService Palette { get; set; } = null!;
    [Parameter] public EventCallback OnCancel { get; set; }
    [Parameter] public EventCallback<string> OnInvoked { get; set; }

    /// <summary>
    /// Captured from the rendered MudTextField and used only to focus it after the first render.
    /// </summary>
    private MudTextField<string>? _searchField;
    private string _query = string.Empty;
    /// <summary>
    /// _results and _selectedIndex change together. LoadAsync sets the index to 0 for a non-empty
    /// list and to -1 for an empty one, and navigation keeps it within 0 to Count-1.
    /// </summary>
    private List<PaletteCommand> _results = [];
    private int _selectedIndex;
    private bool _hasErrors;
    /// <summary>
    /// Attributes forwarded to the input element. UpdateInputAttributes replaces this dictionary as
    /// a whole rather than editing it in place.
    /// </summary>
    private Dictionary<string, object> _inputAttributes = [];

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "iris-cmd-palette-content pa-2");
        // Key handling sits on the wrapper rather than the text field, so arrows, Home, End, Enter
        // and Escape work while typing. Stopping propagation keeps these key presses from reaching
        // handlers on ancestor elements.
        __builder.AddAttribute(2, "onkeydown", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<KeyboardEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync)));
        Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 3, "onkeydown", true);
        __builder.AddAttribute(4, "b-x24x2cqt3o");
        __builder.OpenComponent<MudTextField<string>>(5);
        __builder.AddComponentParameter(6, "Immediate", true);
        __builder.AddComponentParameter(7, "Placeholder", "Type a command…");
        __builder.AddComponentParameter(8, "Variant", Variant.Outlined);
        __builder.AddComponentParameter(9, "Margin", Margin.Dense);
        __builder.AddComponentParameter(10, "Clearable", true);
        __builder.AddComponentParameter(11, "Adornment", Adornment.Start);
        __builder.AddComponentParameter(12, "AdornmentIcon", Icons.Material.Filled.Search);
        // MudTextField hands UserAttributes to its <input>.
        __builder.AddComponentParameter(13, "UserAttributes", _inputAttributes);
        __builder.AddComponentParameter(14, "Value", _query);
        // With Immediate set, this fires on each keystroke. The new text is stored first because
        // LoadAsync reads _query both to run the query and to detect a stale answer.
        __builder.AddComponentParameter(15, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, (string __value) => { _query = __value; return OnQueryChangedAsync(); }));
        __builder.AddComponentReferenceCapture(16, __value => _searchField = (MudTextField<string>)__value);
        __builder.CloseComponent();
        // Shown whenever the list is empty. That includes an empty query for which the service
        // returns nothing, in which case the message reads No commands match ''.
        if (_results.Count == 0)
        {
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "iris-cmd-palette-empty pa-4");
            __builder.AddAttribute(19, "role", "status");
            __builder.AddAttribute(20, "b-x24x2cqt3o");
            __builder.AddMarkupContent(21, "\r\n            No commands match '");
            __builder.AddContent(22, _query);
            __builder.AddMarkupContent(23, "'\r\n        ");
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "role", "listbox");
            __builder.AddAttribute(26, "id", "iris-cmd-palette-list");
            __builder.AddAttribute(27, "class", "iris-cmd-palette-list mt-2");
            __builder.AddAttribute(28, "b-x24x2cqt3o");
            // A group header is written only when a command's non-null group differs from the last
            // header written. Commands without a group neither get a header nor reset it, so
            // groups A, null, A produce one A header above all three rows. Groups A, B, A produce
            // two A headers, so headers are only contiguous if the service orders commands by
            // group.
            string currentGroup = null;
            for (int i = 0; i < _results.Count; i++)
            {
                // Copied on each iteration because the lambdas below capture it. The loop variable
                // i is one variable shared by all iterations, so a handler reading it later would
                // see Count.
                int idx = i;
                var cmd = _results[idx];
                if (cmd.Group is not null && cmd.Group != currentGroup)
                {
                    currentGroup = cmd.Group;
                    __builder.OpenElement(29, "div");
                    __builder.AddAttribute(30, "class", "iris-cmd-palette-group");
                    __builder.AddAttribute(31, "role", "presentation");
                    __builder.AddAttribute(32, "b-x24x2cqt3o");
                    __builder.AddContent(33, cmd.Group);
                    __builder.CloseElement();
                }
                __builder.OpenElement(34, "div");
                __builder.AddAttribute(35, "role", "option");
                // The cmd- prefix must match SelectedDescendantId, which points
                // aria-activedescendant at this element.
                __builder.AddAttribute(36, "id", "cmd-" + cmd.Id);
                __builder.AddAttribute(37, "data-command-id", cmd.Id);
                __builder.AddAttribute(38, "class", RowClass(idx));
                __builder.AddAttribute(39, "aria-selected", idx == _selectedIndex ? "true" : "false");
                // Hovering moves the selection, so the next Enter runs the hovered row; clicking
                // runs the row directly.
                __builder.AddAttribute(40, "onmouseover", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(idx)));
                __builder.AddAttribute(41, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, () => InvokeCommandAsync(cmd)));
                __builder.AddAttribute(42, "b-x24x2cqt3o");
                __builder.OpenComponent<MudStack>(43);
                __builder.AddComponentParameter(44, "Row", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(45, "AlignItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AlignItems?>(AlignItems.Center));
                __builder.AddComponentParameter(46, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(3));
                __builder.AddComponentParameter(47, "Class", "mud-width-full");
                __builder.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<MudIcon>(49);
                    __builder2.AddComponentParameter(50, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(cmd.Icon));
                    __builder2.AddComponentParameter(51, "Class", "iris-cmd-palette-row__icon");
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(52, "\r\n                        ");
                    __builder2.OpenComponent<MudStack>(53);
                    __builder2.AddComponentParameter(54, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                    __builder2.AddComponentParameter(55, "Class", "iris-cmd-palette-row__text");
                    __builder2.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<MudText>(57);
                        __builder3.AddComponentParameter(58, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body1));
                        __builder3.AddComponentParameter(59, "Class", "iris-cmd-palette-row__title");
                        __builder3.AddAttribute(60, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(61, cmd.Title);
                        }
                        ));
                        __builder3.CloseComponent();
                        // The description line is left out for null, empty or whitespace text, so
                        // such rows render only the title.
                        if (!string.IsNullOrWhiteSpace(cmd.Description))
                        {
                            __builder3.OpenComponent<MudText>(62);
                            __builder3.AddComponentParameter(63, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.caption));
                            __builder3.AddComponentParameter(64, "Class", "iris-cmd-palette-row__desc");
                            __builder3.AddAttribute(65, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                            {
                                __builder4.AddContent(66, cmd.Description);
                            }
                            ));
                            __builder3.CloseComponent();
                        }
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        // Set from the service's HasProviderErrors for the latest accepted load. The commands that
        // did load are still listed above the warning.
        if (_hasErrors)
        {
            __builder.AddMarkupContent(67, "<div class=\"iris-cmd-palette-warning mt-2\" role=\"status\" b-x24x2cqt3o>\r\n            Some commands unavailable\r\n        </div>");
        }
        __builder.AddMarkupContent(68, "<div class=\"iris-cmd-palette-footer mt-2\" b-x24x2cqt3o><span b-x24x2cqt3o><kbd b-x24x2cqt3o>↑</kbd><kbd b-x24x2cqt3o>↓</kbd> navigate</span>\r\n        <span b-x24x2cqt3o><kbd b-x24x2cqt3o>↵</kbd> select</span>\r\n        <span b-x24x2cqt3o><kbd b-x24x2cqt3o>esc</kbd> close</span></div>");
        __builder.CloseElement();
    }

    /// <summary>
    /// Empty when nothing is selected, as with the -1 index after an empty load, so
    /// UpdateInputAttributes then leaves aria-activedescendant off.
    /// </summary>
    private string SelectedDescendantId =>
        _results.Count > 0 && _selectedIndex >= 0 && _selectedIndex < _results.Count
            ? "cmd-" + _results[_selectedIndex].Id
            : string.Empty;

    protected override async Task OnInitializedAsync()
    {
        // Paired with MarkClosed in Dispose, so the service's open state spans this panel's
        // lifetime.
        Palette.MarkOpened();
        await LoadAsync();
        // Runs after the load, so aria-activedescendant already names the first result.
        UpdateInputAttributes();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus is moved only once, so later renders never pull focus back to the input.
        if (!firstRender) return;
        // One-frame settle for MudDialog entrance before focusing.
        await Task.Delay(50);
        if (_searchField is not null)
            await _searchField.FocusAsync();
    }

    private async Task LoadAsync()
    {
        var query = _query;
        // No cancellation is passed, so an outdated request runs to completion and is then
        // filtered out by the check below. For example, if "a" is still loading when the text
        // becomes "ab", the "a" answer is dropped.
        var result = await Palette.GetCommandsAsync(query, CancellationToken.None);
        // A slower load for an earlier query must not replace the results of the current one.
        if (query != _query) return;
        // Each service command is copied into a PaletteCommand with the same id, title,
        // description, icon, keywords, invoke delegate and group.
        _results = result.Commands.Select(c => new PaletteCommand(c.Id, c.Title, c.Description, c.Icon, c.Keywords, c.InvokeAsync, c.Group)).ToList();
        _hasErrors = result.HasProviderErrors;
        // Every accepted load resets the selection to the top, so each change to the query
        // reselects the first match.
        _selectedIndex = _results.Count == 0 ? -1 : 0;
    }

    private async Task OnQueryChangedAsync()
    {
        await LoadAsync();
        // Also runs when LoadAsync dropped a stale answer; the attributes then describe the
        // unchanged results.
        UpdateInputAttributes();
    }

    private void UpdateInputAttributes()
    {
        // Combobox semantics for the input. aria-controls uses the same id as the listbox element,
        // and aria-expanded is always true while the panel exists.
        var attrs = new Dictionary<string, object>
        {
            ["role"] = "combobox",
            ["aria-controls"] = "iris-cmd-palette-list",
            ["aria-expanded"] = "true",
            ["aria-autocomplete"] = "list",
        };
        if (!string.IsNullOrEmpty(SelectedDescendantId))
            attrs["aria-activedescendant"] = SelectedDescendantId;
        _inputAttributes = attrs;
    }

    private async Task OnKeyDownAsync(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                if (_results.Count > 0)
                {
                    // Wraps past the end: with 3 results, index 2 becomes (2 + 1) % 3 = 0.
                    _selectedIndex = (_selectedIndex + 1) % _results.Count;
                    UpdateInputAttributes();
                    StateHasChanged();
                }
                break;
            case "ArrowUp":
                if (_results.Count > 0)
                {
                    // Adding Count before the modulo keeps the dividend non-negative, because C# %
                    // keeps the dividend's sign. With 3 results, index 0 becomes (0 - 1 + 3) % 3 =
                    // 2 rather than -1.
                    _selectedIndex = (_selectedIndex - 1 + _results.Count) % _results.Count;
                    UpdateInputAttributes();
                    StateHasChanged();
                }
                break;
            case "Home":
                if (_results.Count > 0)
                {
                    _selectedIndex = 0;
                    UpdateInputAttributes();
                    StateHasChanged();
                }
                break;
            case "End":
                if (_results.Count > 0)
                {
                    _selectedIndex = _results.Count - 1;
                    UpdateInputAttributes();
                    StateHasChanged();
                }
                break;
            case "Enter":
                // The bounds check also covers the -1 index left by an empty load, so Enter then
                // does nothing.
                if (_results.Count > 0 && _selectedIndex >= 0 && _selectedIndex < _results.Count)
                    await InvokeCommandAsync(_results[_selectedIndex]);
                break;
            case "Escape":
                // The panel does not close itself; the owner decides, and the dialog wrapper
                // closes with a cancel result.
                await OnCancel.InvokeAsync();
                break;
        }
    }

    private void Select(int idx)
    {
        // Ignores indexes outside the current list, because a reload can replace _results between
        // a render and the event that uses its indexes.
        if (idx < 0 || idx >= _results.Count) return;
        _selectedIndex = idx;
        UpdateInputAttributes();
        StateHasChanged();
    }

    private async Task InvokeCommandAsync(PaletteCommand cmd)
    {
        // The command runs before the owner is told. The finally block reports the id even when
        // the command throws, and the exception still propagates out of this method once OnInvoked
        // has completed.
        try
        {
            await cmd.InvokeAsync(CancellationToken.None);
        }
        finally
        {
            await OnInvoked.InvokeAsync(cmd.Id);
        }
    }

    private string RowClass(int idx) =>
        idx == _selectedIndex
            ? "iris-cmd-palette-row iris-cmd-palette-row--selected"
            : "iris-cmd-palette-row";

    /// <summary>
    /// Ends the open state begun by MarkOpened in OnInitializedAsync.
    /// </summary>
    public void Dispose() => Palette.MarkClosed();
}
