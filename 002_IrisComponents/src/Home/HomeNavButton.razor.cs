/*
 * Shows a home icon button whose tooltip is suppressed and whose icon is highlighted while the
 * current address is the base path. IsActive is recomputed from NavigationManager on each render
 * and click. OnInitialized subscribes to LocationChanged so every navigation re-renders the
 * button, and Dispose removes that handler so the manager stops calling a discarded component.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Home;

public class HomeNavButton : ComponentBase, IDisposable
{
	[Inject]
	private NavigationManager Nav { get; set; } = null!;

	/// <summary>
	/// An empty base-relative path after trimming slashes means the app root, e.g. "/" trims to ""
	/// while "about" does not.
	/// </summary>
	private bool IsActive => Nav.ToBaseRelativePath(Nav.Uri).TrimStart('/').Length == 0;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudTooltip>(0);
		builder.AddComponentParameter(1, "Text", "Home");
		builder.AddComponentParameter(2, "Color", Color.Primary);
		builder.AddComponentParameter(3, "Disabled", IsActive);
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<MudIconButton>(5);
			content.AddComponentParameter(6, "Color", IsActive ? Color.Primary : Color.Default);
			content.AddComponentParameter(7, "Icon", IrisIcons.Home);
			content.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
			content.CloseComponent();
		}));
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		Nav.LocationChanged += OnLocationChanged;
	}

	private void OnLocationChanged(object sender, LocationChangedEventArgs e)
	{
		// LocationChanged may be raised outside the renderer's context, so the re-render goes
		// through InvokeAsync.
		InvokeAsync(StateHasChanged);
	}

	private void HandleClick()
	{
		if (IsActive)
		{
			return;
		}

		Nav.NavigateTo("/");
	}

	public void Dispose()
	{
		Nav.LocationChanged -= OnLocationChanged;
	}
}
