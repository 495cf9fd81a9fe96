using Aldania.Framework.Components.CommandPalette;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Navigation;

/// <summary>One palette command per routed page: running it navigates there.</summary>
public class NavigationPaletteCommandProvider(NavigationManager navigation) : ICommandProvider
{
    /// <summary>The routed pages with the nav menu's icons (Templates has no nav link).</summary>
    public static readonly (string Title, string Path, string Icon)[] Pages =
    [
        ("Home", "/", IrisIcons.Home), ("Messaging", "/Messaging", IrisIcons.Send), ("Endpoints", "/Endpoints", IrisIcons.Endpoints),
        ("Packages", "/Packages", IrisIcons.Packages), ("History", "/History", IrisIcons.History), ("Connections", "/Connections", IrisIcons.Connections),
        ("Templates", "/Templates", IrisIcons.Templates),
    ];

    public Task<IEnumerable<PaletteCommand>> GetCommandsAsync(string query, CancellationToken cancellationToken) =>
        Task.FromResult(Pages.Select(p => new PaletteCommand($"navigate{p.Path}", p.Title, $"Go to {p.Title}", p.Icon, [p.Path],
            _ => { navigation.NavigateTo(p.Path); return Task.CompletedTask; }, "Navigation")));
}
