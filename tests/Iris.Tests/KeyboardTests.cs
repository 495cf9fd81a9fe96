/*
 * Tests keyboard shortcuts and the command palette through rendered components and the registered
 * services. The recorder and editor tests send key-down events and read back either the recorded
 * chord or the message shown. The hotkey test changes a binding through the key-binding service
 * and waits for the rendered MudHotkey components to follow it. The palette tests either query the
 * palette service or type into the panel, and they add providers before anything is resolved or
 * rendered.
 */
using Aldania.Framework.Components.CommandPalette;
using Aldania.Framework.Components.Kbd;
using Aldania.Framework.Infrastructure.Keyboard;
using Aldania.Framework.Infrastructure.Settings;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Utilities;

namespace Iris.Tests;

/// <summary>
/// Throws on every query, so the test can check how the palette handles one failing provider among
/// working ones.
/// </summary>
public class FailingCommandProvider : ICommandProvider
{
    public Task<IEnumerable<PaletteCommand>> GetCommandsAsync(string query, CancellationToken cancellationToken) => throw new InvalidOperationException();
}

// Holds the load for the query "h" until Gate is set.
public class GatedCommandProvider : ICommandProvider
{
    /// <summary>
    /// Stays uncompleted until the test calls SetResult, so the "h" load stays pending until then.
    /// </summary>
    public readonly TaskCompletionSource Gate = new();
    public async Task<IEnumerable<PaletteCommand>> GetCommandsAsync(string query, CancellationToken cancellationToken)
    {
        // Every other query, including "hist", completes at once, so the later query finishes
        // before the earlier one.
        if (query == "h") await Gate.Task;
        // Returns no commands either way, so any rows shown must come from the app's own
        // providers.
        return [];
    }
}

public class KeyboardTests : AppTestContext
{
    /// <summary>
    /// The editor test records Digit1 with AltKey and compares the result to this value, so the
    /// last flag stands for Alt.
    /// </summary>
    private static readonly KeyBinding AltOne = new(JsKey.Digit1, false, false, true);

    // The settings file of these tests is a temporary one.
    public KeyboardTests() => Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json"));

    /// <summary>
    /// Meta alone yields a Cmd token, and a letter with no modifier is refused while a function key
    /// is accepted. An unsupported code is refused even with Ctrl held.
    /// </summary>
    [Theory]
    [InlineData("KeyK", false, true, true, "Cmd Shift K")] // Meta counts as Ctrl
    [InlineData("F5", false, false, false, "F5")]
    [InlineData("KeyK", false, false, false, "Add Ctrl, Shift or Alt to use this key")]
    [InlineData("IntlBackslash", true, false, false, "Unsupported key")]
    public void Recorder_turns_a_key_press_into_a_chord_or_says_why_not(string code, bool ctrl, bool meta, bool shift, string expected)
    {
        KeyBinding? recorded = null;
        // The callback fires only for an accepted chord, so if recorded stays null the press was
        // refused.
        var cut = Render<MtKeyBindingRecorder>(p => p.Add(r => r.BindingRecorded, (KeyBinding b) => recorded = b));
        cut.Find(".mf-keybinding-recorder").KeyDown(new KeyboardEventArgs { Code = code, CtrlKey = ctrl, MetaKey = meta, ShiftKey = shift });
        // One check covers both outcomes: the recorder's trimmed text when nothing was recorded,
        // otherwise the tokens joined by spaces. For example, KeyK with Meta and Shift gives "Cmd
        // Shift K".
        Assert.Equal(expected, recorded is null ? cut.Find(".mf-keybinding-recorder").TextContent.Trim() : string.Join(" ", recorded.ToTokens()));
    }

    [Fact]
    public void Editor_warns_when_the_recorded_chord_is_taken_and_reassign_moves_it()
    {
        var cut = Render<MtKeyBindingsEditor>();
        // Records on the second row; the reassign below moves the chord to Go to Messaging, so
        // this row is Messaging's.
        cut.FindAll(".mf-keybinding-row")[1].QuerySelector(".mf-keybinding-record")!.Click();
        cut.Find(".mf-keybinding-recorder").KeyDown(new KeyboardEventArgs { Code = "Digit1", AltKey = true });
        Assert.Contains("Already used by Go to Home", cut.Find(".mf-keybinding-conflict").TextContent);

        // Reassign takes the chord from Go to Home, leaving it with no binding, and gives Alt+1 to
        // the recorded row.
        cut.Find(".mf-keybinding-reassign").Click();
        var bindings = Services.GetRequiredService<IKeyBindingService>().GetAll().ToDictionary(b => b.DisplayName, b => b.CurrentBinding);
        Assert.Equal((null, AltOne), (bindings["Go to Home"], bindings["Go to Messaging"]));
        // The moved chord must not conflict when checked for its new owner's id.
        Assert.False(Services.GetRequiredService<IKeyBindingService>().TryFindConflict("navigate/Messaging", AltOne, out _));
    }

    [Fact]
    public async Task Hotkeys_follow_a_changed_binding()
    {
        var cut = Render<MtKeyBindings>();
        // Digit5 must be present first, so that its absence afterwards shows the hotkey was
        // replaced rather than joined by a second one.
        Assert.Contains(cut.FindComponents<MudHotkey>(), h => h.Instance.Key == JsKey.Digit5);

        // Set outside the render, so the component must pick up the change by itself, hence the
        // wait below. The first flag is Ctrl, which shows as ControlLeft.
        await Services.GetRequiredService<IKeyBindingService>().SetBindingAsync("navigate/History", new(JsKey.KeyK, true, false, false));
        cut.WaitForAssertion(() => Assert.Contains(cut.FindComponents<MudHotkey>(),
            h => h.Instance.Key == JsKey.KeyK && h.Instance.KeyModifiers.SequenceEqual([JsKeyModifier.ControlLeft])));
        Assert.DoesNotContain(cut.FindComponents<MudHotkey>(), h => h.Instance.Key == JsKey.Digit5);
    }

    [Fact]
    public async Task Palette_filters_the_registered_commands_and_runs_the_chosen_one()
    {
        // Queried through the service without rendering anything; "hist" must match exactly one
        // command.
        var result = await Services.GetRequiredService<CommandPaletteService>().GetCommandsAsync("hist", default);
        await Assert.Single(result.Commands).InvokeAsync(default);
        // Running the command navigates, and the test's NavigationManager records the resulting
        // Uri.
        Assert.Equal("http://localhost/History", Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task A_failing_provider_is_reported_and_the_other_commands_still_come()
    {
        // Added before the service is first resolved, so the failing provider takes part in this
        // query.
        Services.AddCommandProvider<FailingCommandProvider>();
        var result = await Services.GetRequiredService<CommandPaletteService>().GetCommandsAsync("", default);
        Assert.True(result.HasProviderErrors);
        // The exception in one provider must not cut short the list that the other providers
        // return for an empty query.
        Assert.Equal(7, result.Commands.Count);
    }

    [Fact]
    public async Task Palette_shows_the_latest_query_results_when_an_earlier_load_finishes_last()
    {
        var gated = new GatedCommandProvider();
        // Registered as this one instance so the test can complete its Gate later.
        Services.AddScoped<ICommandProvider>(_ => gated);
        var cut = Render<CommandPalettePanel>();
        cut.Find("input").Input("h");
        cut.Find("input").Input("hist");

        // Releases the stale "h" load last, on the renderer's dispatcher; its empty result must
        // not replace the "hist" rows.
        await cut.InvokeAsync(gated.Gate.SetResult);

        Assert.Equal(["History"], cut.FindAll(".mf-cmd-palette-row__title").Select(t => t.TextContent));
    }
}
