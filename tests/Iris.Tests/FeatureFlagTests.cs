/*
 * Checks that a FeatureFlagView follows a flag declared on a settings class. The settings section
 * lists the flag under its group and edits it, but the view and the settings file change only
 * after NotifySettingsChangedAsync. The constructor registers settings types from this test
 * assembly, so BetaFlags is found, and points storage at a file unique to the test.
 */
using Aldania.Framework.Components.FeatureFlags;
using Aldania.Framework.Infrastructure.FeatureFlags;
using Aldania.Framework.Infrastructure.Settings;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

public class BetaFlags : FeatureFlagsSettingsBase
{
    /// <summary>
    /// The attribute gives the flag its label and the "Preview" group that the section shows as a
    /// header.
    /// </summary>
    [Setting("Beta view", Group = "Preview")] public bool Beta { get; set; }
}

public class FeatureFlagTests : AppTestContext
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json");

    public FeatureFlagTests()
    {
        Services.AddSettingsProvider(typeof(BetaFlags).Assembly);
        Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = _file);
    }

    [Fact]
    public async Task View_follows_its_flag_once_the_toggled_section_is_saved()
    {
        var settings = Services.GetRequiredService<ISettingsProvider>();
        var flags = settings.GetSettings<BetaFlags>()!;
        // Both the view and the section sit inside CascadingFeatureFlagState, so they share one
        // flag state.
        var cut = Render<CascadingFeatureFlagState>(p => p.AddChildContent(b =>
        {
            b.OpenComponent<FeatureFlagView>(0);
            // The Feature parameter names the flag property, "Beta".
            b.AddComponentParameter(1, "Feature", "Beta");
            b.AddComponentParameter(2, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(0, "<b>beta on</b>")));
            b.AddComponentParameter(3, "NotEnabled", (RenderFragment)(c => c.AddMarkupContent(0, "<b>beta off</b>")));
            b.CloseComponent();
            b.OpenComponent<FeatureFlagSettingsSection>(4);
            b.AddComponentParameter(5, "Settings", flags);
            b.CloseComponent();
        }));
        Assert.Equal("beta off", cut.Find("b").TextContent);
        Assert.Contains("Preview", cut.Find(".mf-settings-group-header").TextContent);

        cut.Find("input[type=checkbox]").Change(true);
        // The checkbox changes the settings object and marks it dirty, yet the view still shows
        // "beta off" until the change is announced.
        Assert.True(flags.Beta && flags.IsDirty);
        await cut.InvokeAsync(() => settings.NotifySettingsChangedAsync(flags));
        cut.WaitForAssertion(() => Assert.Equal("beta on", cut.Find("b").TextContent));
        // The announced change was also written to the settings file.
        Assert.Contains("\"Beta\":true", File.ReadAllText(_file));
    }
}
