/*
 * Captures the PluginMenu built by a DynamicComponent once it exists after a render, then
 * re-renders with it. An item click awaits the item's OnClick with the injected PluginContext,
 * then re-reads the menu and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

public partial class PluginMenuHost : ComponentBase
{
	private DynamicComponent? _dynamicComponent;
	private PluginMenu? _menu;
	private bool _initialized;

    [Parameter]
	[EditorRequired]
	public Type MenuType { get; set; } = default!;

    [Parameter] public string ItemClass { get; set; } = "rounded";
    
	[Inject] private PluginContext PluginContext { get; set; } = default!;

    protected override void OnAfterRender(bool firstRender)
	{
		// The flag stops this from looping, because StateHasChanged triggers another render and so
		// another call here; it fires only once.
		if (!_initialized)
		{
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
