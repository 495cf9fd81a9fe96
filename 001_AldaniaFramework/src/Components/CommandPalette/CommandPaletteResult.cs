namespace Aldania.Framework.Components.CommandPalette;

/// <summary>
/// Outcome of a palette query. <see cref="HasProviderErrors"/> is true if any
/// provider threw; the palette should still render the <see cref="Commands"/>
/// that were produced, alongside a subtle error indicator.
/// </summary>
/// <param name="Commands">Commands that matched the query (possibly empty).</param>
/// <param name="HasProviderErrors">True if at least one provider threw while producing results.</param>
public sealed record CommandPaletteResult(
    IReadOnlyList<PaletteCommand> Commands,
    bool HasProviderErrors);
