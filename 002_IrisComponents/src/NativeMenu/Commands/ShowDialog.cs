/*
 * Immutable request carrying a MudBlazor dialog component type and title, with options and
 * parameters defaulting to null.
 */
using MudBlazor;

namespace Iris.Components.NativeMenu.Commands;

public record ShowDialog(Type Dialog, string Title, DialogOptions? Options = null, DialogParameters? Parameters = null);
