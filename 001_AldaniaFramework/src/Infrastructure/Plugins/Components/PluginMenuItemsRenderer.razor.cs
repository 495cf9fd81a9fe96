/*
 * Captures the PluginMenu built by a DynamicComponent once it exists after a render, then
 * re-renders with it. An item click awaits the item's OnClick with the PluginContext parameter,
 * then re-reads the menu and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

public partial class PluginMenuItemsRenderer : ComponentBase
{
	private DynamicComponent? _dynamicComponent;
	private PluginMenu? _menu;
	private bool _initialized;

    [Parameter]
	[EditorRequired]
	public Type MenuType { get; set; } = default!;

    [Parameter]
    [EditorRequired]
    public PluginContext PluginContext { get; set; } = default!;

    [Parameter] public string ItemClass { get; set; } = "rounded";

    protected override void OnAfterRender(bool firstRender)
	{
		if (!_initialized)
		{
			// Instance stays null until the DynamicComponent has rendered, so this check is
			// retried after each render until it succeeds.
			if (_dynamicComponent?.Instance is PluginMenu menu)
			{
				_menu = menu;
				_initialized = true;
				StateHasChanged();
			}
		}
	}

	private async Task HandleItemClick(PluginMenuItem item)
	{
		await item.OnClick(PluginContext);

		if (_dynamicComponent?.Instance is PluginMenu menu)
		{
			_menu = menu;
			StateHasChanged();
		}
	}
}
