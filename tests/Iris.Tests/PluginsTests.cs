/*
 * Tests the plugin lifecycle on a desktop runtime: import from disk or from a URL, disable and
 * enable, removal, the guard component and the registry listing. Each test gets its own temporary
 * folder holding the settings file and the plugins directory, and Restart builds a second
 * container over the same settings file to read back saved state. The sample plugin is loaded by
 * PluginLoader and registered in PluginState. ServedPlugin answers all HTTP downloads, and
 * FixedRegistry provides the registry entries.
 */
using System.Net;
using Aldania.Framework.Infrastructure.Environment;
using Aldania.Framework.Infrastructure.Initialization;
using Aldania.Framework.Infrastructure.Plugins;
using Aldania.Framework.Infrastructure.Plugins.Components;
using Aldania.Framework.Infrastructure.Settings;
using Bunit;
using Iris.App;
using Iris.App.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Tests;

/// <summary>
/// Reports the desktop platform and a non-production environment to the code under test.
/// </summary>
public class DesktopRuntime : IRuntimeEnvironment
{
    public Platform Platform => Platform.Desktop;
    public bool IsProduction() => false;
}

public class FixedRegistry(params RegistryPluginEntry[] entries) : IPluginRegistryService
{
    /// <summary>
    /// Returns the same entries on every fetch, without any network access.
    /// </summary>
    public Task<PluginRegistry?> FetchRegistryAsync() => Task.FromResult<PluginRegistry?>(new PluginRegistry { Plugins = [.. entries] });
}

public class PluginsTests : AppTestContext
{
    private static readonly string SampleDll = Path.Combine(AppContext.BaseDirectory, "SamplePlugin.dll");
    /// <summary>
    /// Unique for each test instance, so settings and installed plugins never carry over from one
    /// test to the next.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public PluginsTests()
    {
        Services.AddSingleton<IRuntimeEnvironment, DesktopRuntime>();
        Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(_folder, "settings.json"));
        Services.AddSingleton(new PluginSettings { PluginDirectory = Path.Combine(_folder, "plugins") });
    }

    private PluginState State => Services.GetRequiredService<PluginState>();

    // Answers every request with the sample plugin's bytes, or with an error status.
    private class ServedPlugin(HttpStatusCode status, string mediaType) : HttpMessageHandler
    {
        /// <summary>
        /// Every request gets the sample DLL's bytes, even with an error status, so a failure can
        /// only come from the status.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(status) { Content = new ByteArrayContent(File.ReadAllBytes(SampleDll)) { Headers = { ContentType = new(mediaType) } } });
    }

    private async Task<PluginInfo> RegisterSample()
    {
        // The sample DLL is expected to load, hence the null-forgiving operator.
        var plugin = Services.GetRequiredService<PluginLoader>().LoadPlugin(SampleDll)!;
        await State.RegisterPluginAsync(plugin);
        return plugin;
    }

    /// <summary>
    /// An empty body is enough, because the tests use only the layout's menus and dialogs.
    /// </summary>
    private IRenderedComponent<MainLayout> Layout() => Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(_ => { })));

    [Fact]
    public void Plugin_imported_from_disk_is_kept_in_the_plugins_folder_and_listed_in_the_menu()
    {
        var cut = Layout();
        // Finds the menu whose activator has the text-transform-none class; it opens on pointer
        // enter.
        void OpenMenu() => cut.Find(".mud-menu:has(.text-transform-none)").TriggerEvent("onpointerenter", new PointerEventArgs());
        OpenMenu();
        // The menu opens after its hover delay.
        cut.WaitForAssertion(() => cut.FindAll(".mud-menu-item").Single(i => i.TextContent.Contains("Import Plugin")).Click(), TimeSpan.FromSeconds(2));
        cut.WaitForElement(".mud-dialog input").Input(SampleDll);
        cut.WaitForAssertion(() => cut.FindAll(".mud-dialog button").Single(b => b.TextContent == "OK" && !b.HasAttribute("disabled")).Click());

        // The import finishes asynchronously after OK, so the test waits for the plugin to appear.
        cut.WaitForAssertion(() => Assert.Single(State.Plugins));
        OpenMenu();
        // Reopening the menu shows it rebuilt with the plugin's own item.
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-menu-item"), i => i.TextContent.Contains("Sample Plugin")), TimeSpan.FromSeconds(2));
        // The DLL is copied into a folder named after the assembly inside the plugins directory.
        Assert.True(File.Exists(Path.Combine(_folder, "plugins", "SamplePlugin", "SamplePlugin.dll")));
    }

    [Fact]
    public async Task Disabled_plugin_consumer_gets_no_messages_until_enabled_again()
    {
        var plugin = await RegisterSample();
        // The plugin's menu type is created directly instead of being rendered; its item's text
        // ends with the number of messages its consumer has received.
        var menu = (PluginMenu)Activator.CreateInstance(plugin.MenuComponents.Single())!;
        var context = Services.GetRequiredService<PluginContext>();
        // Clicks the item, which is expected to publish a message, and then returns the item's
        // updated text.
        async Task<string> Ping() { await menu.Items.Single().OnClick(context); return menu.Items.Single().Text; }

        Assert.EndsWith("received: 1)", await Ping());
        await State.DisablePluginAsync("sample-plugin");
        // While the plugin is disabled the count stays at 1, so the click's message is not
        // counted.
        Assert.EndsWith("received: 1)", await Ping());
        await State.EnablePluginAsync("sample-plugin");
        Assert.EndsWith("received: 2)", await Ping());
    }

    private IServiceProvider Restart()
    {
        // A fresh app container that shares only the settings file with the test's services, as at
        // the next program start.
        var services = new ServiceCollection().AddIrisApp()
            .Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(_folder, "settings.json")).BuildServiceProvider();
        // Initialization runs to completion before the caller reads the restored state.
        services.GetRequiredService<IAsyncInitializationHost>().InitializeAsync().Wait();
        return services;
    }

    [Fact]
    public async Task Disabled_and_deleted_states_hold_after_a_restart()
    {
        await RegisterSample();
        await State.DisablePluginAsync("sample-plugin");

        var restarted = Restart().GetRequiredService<PluginState>();
        Assert.False(restarted.GetPlugin("sample-plugin")!.IsEnabled);

        await restarted.RemovePluginAsync("sample-plugin");
        // Removal is kept across a restart too, and the plugin's folder is deleted.
        Assert.Empty(Restart().GetRequiredService<PluginState>().Plugins);
        Assert.False(Directory.Exists(Path.Combine(_folder, "plugins", "SamplePlugin")));
    }

    [Fact]
    public async Task Guard_shows_the_disabled_and_deleted_cards_in_place_of_the_plugin_content()
    {
        var plugin = await RegisterSample();
        // While the plugin is enabled, the guard shows its child content in place.
        var cut = Render<PluginGuard>(p => p.Add(g => g.PluginInfo, plugin).Add(g => g.Metadata, new PluginComponentMetadata { Title = "Panel" })
            .AddChildContent("<p id=\"panel\">panel</p>"));
        Assert.NotNull(cut.Find("#panel"));

        await State.DisablePluginAsync("sample-plugin");
        // The guard reacts to state changes without the test re-rendering it, hence the waits.
        cut.WaitForAssertion(() => Assert.Contains("Plugin Disabled", cut.Markup));
        await State.RemovePluginAsync("sample-plugin");
        cut.WaitForAssertion(() => Assert.Contains("Plugin Deleted", cut.Markup));
    }

    [Fact]
    public async Task Registry_listing_hides_plugins_installed_at_the_same_or_a_newer_version()
    {
        // Against the installed sample, 0.9.0 and 1.0.0 are hidden and 1.1.0 is offered as an
        // upgrade. The other id is offered for install even though it lists only WebAssembly.
        Services.AddScoped<IPluginRegistryService>(_ => new FixedRegistry(
            new() { Id = "sample-plugin", Name = "Sample Old", Version = "0.9.0" },
            new() { Id = "sample-plugin", Name = "Sample Same", Version = "1.0.0" },
            new() { Id = "sample-plugin", Name = "Sample New", Version = "1.1.0" },
            new() { Id = "other", Name = "Other", Version = "2.0.0", Platforms = ["WebAssembly"] }));
        await RegisterSample();
        var cut = Layout();
        // Shown on the layout's dispatcher; the dialog renders within the layout's markup, where
        // the test finds it.
        await cut.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<PluginManagementDialog>("Plugins"));

        // The tab label shows the count before the tab is opened.
        cut.WaitForAssertion(() => Assert.Contains("Available (2)", cut.Markup));
        cut.FindAll(".mud-dialog a.mud-link").Single(a => a.TextContent.Contains("Available")).Click();
        var rows = cut.FindAll(".mud-dialog tbody tr").Select(r => r.TextContent).ToList();
        Assert.Equal(2, rows.Count);
        Assert.Contains(rows, r => r.Contains("Sample New") && r.Contains("Upgrade"));
        Assert.Contains(rows, r => r.Contains("Other") && r.Contains("Install"));
    }

    private async Task<IRenderedComponent<MudDialogProvider>> ImportFromUrl(HttpStatusCode status, string mediaType)
    {
        // Every factory-built HttpClient uses this handler, so the dialog's download gets the
        // served response and never touches the network.
        Services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => new ServedPlugin(status, mediaType)));
        var cut = Render<MudDialogProvider>();
        await cut.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<DefaultPluginUrlLoadDialog>("Import"));
        // The first input takes the name; the failure test checks that no plugins/Sample folder is
        // left behind.
        cut.FindAll(".mud-dialog input")[0].Change("Sample");
        cut.FindAll(".mud-dialog input")[1].Change("http://plugins.test/SamplePlugin.dll");
        cut.FindAll(".mud-dialog button").Single(b => b.TextContent == "Import").Click();
        return cut;
    }

    [Fact]
    public async Task Plugin_dll_served_as_octet_stream_is_imported_from_a_url()
    {
        var cut = await ImportFromUrl(HttpStatusCode.OK, "application/octet-stream");
        // The manifest id comes from the DLL, not from the name typed into the dialog.
        cut.WaitForAssertion(() => Assert.Equal("sample-plugin", Assert.Single(State.Plugins).Manifest.Id));
    }

    [Fact]
    public async Task A_failed_url_import_leaves_no_folder_behind_to_block_a_retry()
    {
        var cut = await ImportFromUrl(HttpStatusCode.NotFound, "text/plain");
        cut.WaitForAssertion(() => Assert.Contains("Failed to download", cut.Find(".mud-dialog .mud-alert").TextContent));
        // The folder named after the typed name must be gone, so a retry under the same name is
        // not blocked.
        Assert.False(Directory.Exists(Path.Combine(_folder, "plugins", "Sample")));
    }

    [Fact]
    public async Task A_failed_upgrade_download_keeps_the_installed_plugin_files()
    {
        Services.AddScoped<IPluginRegistryService>(_ => new FixedRegistry(
            new RegistryPluginEntry { Id = "sample-plugin", Name = "SamplePlugin", Version = "1.1.0", Uri = "http://plugins.test/SamplePlugin.dll" }));
        // Each download is answered with status 500, so the upgrade must fail.
        Services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => new ServedPlugin(HttpStatusCode.InternalServerError, "text/plain")));
        await RegisterSample();
        var cut = Layout();
        await cut.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowAsync<PluginManagementDialog>("Plugins"));
        cut.WaitForAssertion(() => Assert.Contains("Available (1)", cut.Markup));
        cut.FindAll(".mud-dialog a.mud-link").Single(a => a.TextContent.Contains("Available")).Click();

        cut.FindAll(".mud-dialog tbody button").Single(b => b.TextContent.Contains("Upgrade")).Click();

        cut.WaitForAssertion(() => Assert.Contains("Failed to download", Services.GetRequiredService<ISnackbar>().ShownSnackbars.Single().Message));
        // The installed DLL must survive the failed upgrade.
        Assert.True(File.Exists(Path.Combine(_folder, "plugins", "SamplePlugin", "SamplePlugin.dll")));
    }
}
