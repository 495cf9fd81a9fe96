using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Aldania.Framework.Components.FeatureFlags;

/// <summary>
/// Like AuthorizeViewCore: shows ChildContent while every flag of GetFeatureFlagData() is on in the
/// cascaded state, otherwise NotEnabled.
/// </summary>
public abstract class FeatureFlagCore : ComponentBase
{
	[Parameter]
	public RenderFragment? ChildContent { get; set; }

	[Parameter]
	public RenderFragment? NotEnabled { get; set; }

	[CascadingParameter]
	private Task<FeatureFlagState>? FeatureFlagState { get; set; }

	private bool? _enabled;

	protected abstract string[] GetFeatureFlagData();

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		if ( _enabled is { } enabled ) builder.AddContent( 0, enabled ? ChildContent : NotEnabled );
	}

	protected override async Task OnParametersSetAsync()
	{
		var flags = FeatureFlagState is null ? [] : ( await FeatureFlagState ).FeatureFlags;
		_enabled = GetFeatureFlagData().All( flags.Contains );
	}
}
