using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Aldania.Framework.Components.CommandPalette;

/// <summary>
/// A single command surfaced by the command palette.
/// </summary>
/// <param name="Id">Stable identifier; passed back when the command is invoked.</param>
/// <param name="Title">Primary label shown in the palette.</param>
/// <param name="Description">Optional secondary text shown beneath the title.</param>
/// <param name="Icon">Icon rendered alongside the row.</param>
/// <param name="Keywords">Extra tokens considered by the search; useful for aliases and synonyms.</param>
/// <param name="InvokeAsync">Callback executed when the command is invoked.</param>
/// <param name="Group">Optional group heading rendered above this command.</param>
public sealed record PaletteCommand(
    string Id,
    string Title,
    string Description,
    string Icon,
    IReadOnlyList<string> Keywords,
    Func<CancellationToken, Task> InvokeAsync,
    string? Group = null);
