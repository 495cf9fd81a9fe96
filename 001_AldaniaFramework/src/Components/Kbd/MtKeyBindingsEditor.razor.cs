/*
 * Edits key bindings one at a time. StartRecording marks which binding is being recorded, and the
 * recorded result is saved unless the service reports a conflict. On a conflict, the id, the other
 * binding's display name (or its id if no binding matches) and the pending binding are held until
 * ReassignAsync applies it or ClearConflict drops it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Aldania.Framework.Components.Buttons;
using Aldania.Framework.Infrastructure.Keyboard;

namespace Aldania.Framework.Components.Kbd;

public partial class MtKeyBindingsEditor : ComponentBase {
	// Component metadata & lifecycle
	[Inject]
	private IKeyBindingService Bindings { get; set; } = null!;

	private string? _recordingId;
	private string? _conflictId;
	private string? _conflictWith;
	private KeyBinding? _pendingBinding;

	// Event handlers
	private void StartRecording( string id ) {
		ClearConflict();
		_recordingId = id;
	}

	private void StopRecording() => _recordingId = null;

	private void ClearConflict() {
		_conflictId = null;
		_conflictWith = null;
		_pendingBinding = null;
	}

	private async Task OnBindingRecordedAsync( string id, KeyBinding binding ) {
		StopRecording();

		// A conflict reported with a null id is treated as no conflict, so the binding is saved.
		if ( Bindings.TryFindConflict( id, binding, out string? conflictingId ) && conflictingId is not null ) {
			_conflictId = id;
			_conflictWith = Bindings.GetAll().FirstOrDefault( b => b.Id == conflictingId )?.DisplayName ?? conflictingId;
			_pendingBinding = binding;

			return;
		}

		await Bindings.SetBindingAsync( id, binding );
	}

	private async Task ReassignAsync( string id ) {
		KeyBinding? pending = _pendingBinding;

		if ( pending is null ) {
			return;
		}

		ClearConflict();
		await Bindings.ReassignAsync( id, pending );
	}
}
