namespace Aldania.Framework.Components.AppContextDrawer.Commands;

/// <summary>Bus message: opens the drawer's panel with this Id.</summary>
public record ActivatePanel( string PanelId );
