/*
 * Holds one command-palette entry as a record whose asynchronous action receives a cancellation
 * token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Iris.Components.CommandPalette;

/// <summary>
/// Group is null when omitted.
/// </summary>
public sealed record PaletteCommand(
    string Id,
    string Title,
    string Description,
    string Icon,
    IReadOnlyList<string> Keywords,
    Func<CancellationToken, Task> InvokeAsync,
    string? Group = null);
