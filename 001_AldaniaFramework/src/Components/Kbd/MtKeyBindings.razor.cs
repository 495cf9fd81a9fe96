/*
 * Works out the modifier combinations under which a key binding fires, and re-renders when key
 * binding settings change. A binding without Ctrl yields a single "none" variant. With Ctrl, it
 * yields "meta" and "ctrl" variants on macOS and only "ctrl" elsewhere. The modifier arrays are
 * cached per accelerator, Shift and Alt combination in a static dictionary shared by every
 * instance.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Utilities;
using Aldania.Framework.Infrastructure.Keyboard;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings.Events;

namespace Aldania.Framework.Components.Kbd;

public partial class MtKeyBindings : ComponentConsumer<SettingsModelChanged> {
	// Component metadata & lifecycle
	[Inject]
	private IPlatformDetector PlatformDetector { get; set; } = null!;

	[Inject]
	private IKeyBindingService Bindings { get; set; } = null!;

	// Binding resolution
	private IReadOnlyList<KeyValuePair<string, IEnumerable<JsKeyModifier>>> ModifierVariantsFor( KeyBinding binding ) {
		if ( !binding.Ctrl ) {
			return [ new KeyValuePair<string, IEnumerable<JsKeyModifier>>( "none", Modifiers( binding, null ) ) ];
		}

		return PlatformDetector.IsMacOS
			? [
				new KeyValuePair<string, IEnumerable<JsKeyModifier>>( "meta", Modifiers( binding, JsKeyModifier.MetaLeft ) ),
				new KeyValuePair<string, IEnumerable<JsKeyModifier>>( "ctrl", Modifiers( binding, JsKeyModifier.ControlLeft ) ),
			]
			: [
				new KeyValuePair<string, IEnumerable<JsKeyModifier>>( "ctrl", Modifiers( binding, JsKeyModifier.ControlLeft ) ),
			];
	}

	private static IEnumerable<JsKeyModifier> Modifiers( KeyBinding binding, JsKeyModifier? accelerator ) {
		// Each combination's array is built once. For example, accelerator ControlLeft with Shift
		// set and Alt clear gives [ControlLeft, ShiftLeft], always in accelerator, Shift, Alt
		// order.
		return ModifierSets.GetOrAdd( (accelerator, binding.Shift, binding.Alt), set => {
			List<JsKeyModifier> modifiers = new List<JsKeyModifier>( 3 );

			if ( set.Accelerator is { } value ) {
				modifiers.Add( value );
			}

			if ( set.Shift ) {
				modifiers.Add( JsKeyModifier.ShiftLeft );
			}

			if ( set.Alt ) {
				modifiers.Add( JsKeyModifier.AltLeft );
			}

			return modifiers.ToArray();
		} );
	}

	/// <summary>
	/// Only KeyBindingSettings changes trigger a re-render; other settings messages complete
	/// without work.
	/// </summary>
	protected override Task Consume( SettingsModelChanged message, CancellationToken cancellationToken ) {
		if ( message.Settings is KeyBindingSettings ) {
			StateHasChanged();
		}

		return Task.CompletedTask;
	}

	private static readonly ConcurrentDictionary<(JsKeyModifier? Accelerator, bool Shift, bool Alt), JsKeyModifier[]> ModifierSets = new();
}
