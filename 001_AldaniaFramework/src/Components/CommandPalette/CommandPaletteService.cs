namespace Aldania.Framework.Components.CommandPalette;

/// <summary>A source of palette commands; register one with AddCommandProvider.</summary>
public interface ICommandProvider
{
    Task<IEnumerable<PaletteCommand>> GetCommandsAsync(string query, CancellationToken cancellationToken);
}

/// <summary>
/// Asks every provider for its commands and keeps those matching the query, grouped by Group in
/// the order the groups first appear. Tracks whether the palette is open in this circuit.
/// </summary>
public class CommandPaletteService(IEnumerable<ICommandProvider> providers)
{
    public bool IsOpen { get; private set; }

    public void MarkOpened() => IsOpen = true;

    public void MarkClosed() => IsOpen = false;

    public async Task<CommandPaletteResult> GetCommandsAsync(string query, CancellationToken cancellationToken)
    {
        List<PaletteCommand> commands = [];
        bool errors = false;
        foreach (var provider in providers)
        {
            try { commands.AddRange((await provider.GetCommandsAsync(query, cancellationToken)).Where(c => Matches(c, query))); }
            catch (Exception) { errors = true; }
        }
        return new(commands.GroupBy(c => c.Group).SelectMany(g => g).ToList(), errors);
    }

    /// <summary>Every word of the query is found (ignoring case) in the title, description or a keyword.</summary>
    private static bool Matches(PaletteCommand command, string query) =>
        query.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(word =>
            command.Keywords.Append(command.Title).Append(command.Description).Any(text => text?.Contains(word, StringComparison.OrdinalIgnoreCase) == true));
}
