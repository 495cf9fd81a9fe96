/*
 * Holds fixed display settings for a context panel item, with a shared default of compact width,
 * surface color and primary tooltip color.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Aldania.Framework.Components.AppContextDrawer;

internal sealed record ContextPanelItemAppearance(
    bool FullWidth,
    MudBlazor.Color Color,
    MudBlazor.Color TooltipColor)
{
    public static ContextPanelItemAppearance Default { get; } = new(
        FullWidth: false,
        Color: MudBlazor.Color.Surface,
        TooltipColor: MudBlazor.Color.Primary);
}
