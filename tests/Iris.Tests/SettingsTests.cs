/*
 * Tests for the settings system. DemoSettings is found in this assembly and loaded from a JSON
 * file in a new temp folder. It is then edited through the settings dialog and panel. One test
 * starts two service providers on the same file path, so a saved change must survive a restart.
 * The dialog tests show that edits apply live, Cancel restores the earlier values, Done writes the
 * file, and closing goes back or home.
 */
using Aldania.Framework.Components.Settings;
using Aldania.Framework.Infrastructure.Initialization;
using Bunit;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings;
using Aldania.Framework.Infrastructure.Settings.Events;
using Iris.App;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

public enum Tone { Calm, Loud }

/// <summary>
/// Five settings of different kinds: a bool, a ranged int, a double, an enum in a group and a
/// string with a description. The dialog test expects exactly five items in this section.
/// </summary>
public class DemoSettings : SettingsBase
{
    public override string DisplayName => "Demo";
    [Setting("Dark mode")] public bool Dark { get; set; }
    /// <summary>
    /// The default of 3 is what the panel test expects RevertChanges to restore.
    /// </summary>
    [Setting("Retries", Min = 0, Max = 10)] public int Retries { get; set; } = 3;
    [Setting("Zoom")] public double Zoom { get; set; } = 1;
    [Setting("Tone", Group = "Sound")] public Tone Tone { get; set; }
    /// <summary>
    /// The search tests type this description in lower case and expect exactly one match.
    /// </summary>
    [Setting("Name", Description = "Shown in the title")] public string Name { get; set; } = "";
}

/// <summary>
/// Adds the SettingsId of each SettingsModelChanged to the list it was given, so a test can check
/// which settings were announced.
/// </summary>
public class SettingsSeen(List<string> seen) : IConsumer<SettingsModelChanged>
{
    public Task Consume(SettingsModelChanged message) { seen.Add(message.Settings.SettingsId); return Task.CompletedTask; }
}

public class SettingsTests
{
    /// <summary>
    /// Each call builds a separate container on the given file path, so two calls on one path act
    /// like two runs that share one file.
    /// </summary>
    private static IServiceProvider Start(string file) => new ServiceCollection().AddIrisApp()
        .AddSettingsProvider(typeof(DemoSettings).Assembly)
        .Configure<SettingsRegistrationOptions>(o => o.FilePath = file).BuildServiceProvider();

    [Fact]
    public async Task Changed_settings_are_kept_in_the_file_and_loaded_by_the_next_start()
    {
        // A new GUID folder means the file does not exist yet, so the first start begins from the
        // defaults.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json");
        var first = Start(file);
        await first.GetRequiredService<IAsyncInitializationHost>().InitializeAsync();
        var provider = first.GetRequiredService<ISettingsProvider>();
        var demo = provider.GetSettings<DemoSettings>()!;
        (demo.Retries, demo.Tone, demo.Name) = (7, Tone.Loud, "prod");
        await provider.NotifySettingsChangedAsync(demo);

        var second = Start(file);
        var seen = new List<string>();
        // Subscribing before InitializeAsync lets the consumer record any SettingsModelChanged
        // published while the second start loads the settings.
        second.GetRequiredService<IMessageBus>().Subscribe(new SettingsSeen(seen));
        await second.GetRequiredService<IAsyncInitializationHost>().InitializeAsync();
        var loaded = second.GetRequiredService<ISettingsProvider>().GetSettings<DemoSettings>()!;
        // Zoom was never changed, so it comes back as its default 1, while the three edited values
        // are read from the file.
        Assert.Equal((7, Tone.Loud, "prod", 1d), (loaded.Retries, loaded.Tone, loaded.Name, loaded.Zoom));
        Assert.Contains("DemoSettings", seen);
    }
}

public class SettingsDialogTests : AppTestContext
{
    /// <summary>
    /// Each test instance gets its own path, so a file only exists once that test presses Done.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json");

    public SettingsDialogTests()
    {
        Services.AddSettingsProvider(typeof(DemoSettings).Assembly);
        Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = _file);
    }

    private IRenderedComponent<MudDialogProvider> OpenFromTheNavLink()
    {
        // The dialog provider must be rendered first, so the dialog that SettingsRoute opens has a
        // host to appear in.
        var cut = Render<MudDialogProvider>();
        Render<Iris.Components.Settings.SettingsRoute>();
        cut.WaitForElement(".mf-settings-dialog");
        return cut;
    }

    [Fact]
    public void Settings_dialog_searches_Cancel_reverts_and_Done_saves()
    {
        var demo = Services.GetRequiredService<ISettingsProvider>().GetSettings<DemoSettings>()!;
        var cut = OpenFromTheNavLink();
        Assert.Equal(5, cut.FindAll("#section-DemoSettings .mf-setting-item").Count);

        cut.Find(".mf-settings-search input").Input("shown in the title");
        cut.WaitForAssertion(() => Assert.Equal("1", cut.Find(".mf-match-count").TextContent.Trim()), TimeSpan.FromSeconds(2));

        // Dark is the only bool setting, so this is its checkbox; the change reaches the live demo
        // instance before anything is saved.
        cut.Find("#section-DemoSettings input[type=checkbox]").Change(true);
        cut.WaitForAssertion(() => Assert.True(demo.Dark));
        cut.FindAll(".mf-settings-dialog button").Single(b => b.TextContent == "Cancel").Click();
        cut.WaitForAssertion(() => Assert.False(demo.Dark));
        // Cancel put the old value back and wrote nothing.
        Assert.False(File.Exists(_file));

        cut = OpenFromTheNavLink();
        cut.Find("#section-DemoSettings input[type=checkbox]").Change(true);
        cut.WaitForAssertion(() => Assert.True(demo.Dark));
        cut.FindAll(".mf-settings-dialog button").Single(b => b.TextContent == "Done").Click();
        // Done saves the file, and it holds the new value written without spaces.
        cut.WaitForAssertion(() => Assert.Contains("\"Dark\":true", File.ReadAllText(_file)));
    }

    [Fact]
    public void Closing_goes_back_to_the_earlier_page_of_the_app_or_else_home()
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        // With no interop setup for irisHistory.hasEarlierPage, closing lands on the base URI.
        // Once the call returns true, closing calls history.back instead.
        nav.NavigateTo("/Settings");
        var cut = OpenFromTheNavLink();
        cut.FindAll(".mf-settings-dialog button").Single(b => b.TextContent == "Done").Click();
        cut.WaitForAssertion(() => Assert.Equal(nav.BaseUri, nav.Uri));

        JSInterop.Setup<bool>("irisHistory.hasEarlierPage").SetResult(true);
        cut = OpenFromTheNavLink();
        cut.FindAll(".mf-settings-dialog button").Single(b => b.TextContent == "Cancel").Click();
        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("history.back"));
    }

    [Fact]
    public async Task Panel_commits_again_and_reverts_edits_made_after_a_commit()
    {
        var demo = Services.GetRequiredService<ISettingsProvider>().GetSettings<DemoSettings>()!;
        var cut = Render<SettingsPanel>();
        demo.Dark = true;
        // The commit makes Dark = true the new baseline. The later Retries edit counts as a
        // change, and reverting restores 3 but keeps Dark true.
        await cut.InvokeAsync(cut.Instance.CommitChangesAsync);

        demo.Retries = 5;
        Assert.True(cut.Instance.HasAnyChanges());
        cut.Instance.RevertChanges();
        Assert.Equal((true, 3), (demo.Dark, demo.Retries));
    }

    [Fact]
    public void Search_gives_a_section_without_matches_an_empty_match_set()
    {
        var cut = Render<SettingsPanel>();
        cut.Find(".mf-settings-search input").Input("shown in the title");
        cut.WaitForAssertion(() => Assert.Equal("1", cut.Find(".mf-match-count").TextContent.Trim()), TimeSpan.FromSeconds(2));
        // A section with no matching property gets an empty set, not null.
        Assert.Empty(cut.Instance.GetMatchingProperties("PluginSettings")!);
    }
}
