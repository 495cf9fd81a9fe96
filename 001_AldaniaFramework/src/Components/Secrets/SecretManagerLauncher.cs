/*
 * Renders one outlined button with a key icon. Clicking it asks the MudBlazor dialog service to
 * open SecretManagerDialog, titled "Secret Manager", with no header, medium maximum width and full
 * width.
 */
using Aldania.Framework.Components.Buttons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Aldania.Framework.Components.Secrets;

/// <summary>The Secret Manager settings section's button that opens the Secret Manager dialog.</summary>
public class SecretManagerLauncher : ComponentBase
{
	[Inject] private IDialogService DialogService { get; set; } = null!;

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenComponent<MtButton>( 0 );
		builder.AddComponentParameter( 1, "Variant", Variant.Outlined );
		builder.AddComponentParameter( 2, "StartIcon", AldaniaFrameworkIcons.Key );
		builder.AddComponentParameter( 3, "Text", "Open Secret Manager" );
		// The dialog reference the call returns is discarded, so nothing here reacts to how the
		// dialog closes.
		builder.AddComponentParameter( 4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, () =>
			DialogService.ShowAsync<SecretManagerDialog>( "Secret Manager", new DialogOptions { NoHeader = true, MaxWidth = MaxWidth.Medium, FullWidth = true } ) ) );
		builder.CloseComponent();
	}
}
