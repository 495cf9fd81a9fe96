/*
 * Tests the secret manager dialog, the secret-filling text field and the saved choice of active
 * manager. SecretsTests replaces the registered manager with a local store in a temporary folder
 * of its own and drives the dialog through MudBlazor providers. SecretManagerRestoreTests builds
 * two containers over one settings file and shows that the manager chosen in the first is active
 * in the second once it has been initialized.
 */
using Aldania.Framework.Components.Secrets;
using Aldania.Framework.Infrastructure.Initialization;
using Aldania.Framework.Infrastructure.Secrets;
using Aldania.Framework.Infrastructure.Settings;
using AngleSharp.Dom;
using Bunit;
using Iris.App;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MudBlazor;

namespace Iris.Tests;

public class SecretsTests : AppTestContext
{
    /// <summary>
    /// Dialog steps finish asynchronously, and five seconds bounds each retried wait.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public SecretsTests()
    {
        // The program's store, kept in a file of this test's own, handed to the state as Program.cs does.
        Services.RemoveAll<ISecretManager>();
        // Added after the RemoveAll, so this store is the only ISecretManager registered here.
        Services.AddSecretManager(new LocalSecretStore(Path.Combine(_dir, "secrets.json")));
        Services.Configure<SettingsRegistrationOptions>(o => o.FilePath = Path.Combine(_dir, "settings.json"));
        Services.UseSecretManager();
    }

    private IRenderedComponent<IComponent> OpenDialog()
    {
        // Popover and dialog providers are rendered next to the launcher because the dialog and
        // its menus render into them.
        var cut = Render(b =>
        {
            b.OpenComponent<MudPopoverProvider>(0); b.CloseComponent();
            b.OpenComponent<MudDialogProvider>(1); b.CloseComponent();
            b.OpenComponent<SecretManagerLauncher>(2); b.CloseComponent();
        });
        Click(cut, "Open Secret Manager");
        return cut;
    }

    private static IElement Button(IRenderedComponent<IComponent> cut, string text) =>
        cut.FindAll("button").First(b => b.TextContent.Trim().EndsWith(text));

    /// <summary>
    /// The click is retried within the wait, because a button may appear only after an earlier step
    /// has finished.
    /// </summary>
    private static void Click(IRenderedComponent<IComponent> cut, string text) => cut.WaitForAssertion(() => Button(cut, text).Click(), Wait);

    [Fact]
    public void Added_secret_is_listed_masked_found_by_search_and_fetched_by_key()
    {
        var cut = OpenDialog();
        Click(cut, "Add Secret");
        // The key input is found by its example placeholder and the value input by its password
        // type.
        cut.Find("input[placeholder^='e.g.']").Change("db-password");
        cut.Find("input[type=password]").Change("s3cret!");
        Click(cut, "Save");

        // The list reloads after saving, and its status line must count one secret.
        cut.WaitForAssertion(() => Assert.Contains("Loaded 1 secret(s)", cut.Markup), Wait);
        Assert.Contains("Key: db-password", cut.Markup);
        Assert.Contains("Value: *******", cut.Markup);
        // The list shows only the masked value; the plain text never reaches the markup.
        Assert.DoesNotContain("s3cret!", cut.Markup);

        cut.Find("input[placeholder='Search secrets...']").Input("nothing");
        Assert.Contains("No secrets match your search.", cut.Markup);
        // Search ignores case: "DB" finds "db-password".
        cut.Find("input[placeholder='Search secrets...']").Input("DB");
        Assert.Contains("Key: db-password", cut.Markup);

        Click(cut, "Get Secret");
        cut.Find("input[placeholder='Enter the secret key']").Change("db-password");
        Click(cut, "Get");
        cut.WaitForAssertion(() => Assert.Contains("Secret 'db-password' retrieved successfully.", cut.Markup), Wait);
        // The last protected field holds the fetched value, shown as a password input until
        // revealed.
        var value = cut.FindComponents<Aldania.Framework.Components.Input.ProtectedTextField>().Last();
        Assert.Equal(("password", "s3cret!"), (value.Find("input").GetAttribute("type"), value.Find("input").GetAttribute("value")));
        // The adornment button switches the input to plain text.
        value.Find(".mud-input-adornment button").Click();
        Assert.Equal("text", value.Find("input").GetAttribute("type"));
    }

    [Fact]
    public async Task Empty_key_is_refused_with_the_required_message()
    {
        var cut = OpenDialog();
        Click(cut, "Add Secret");
        cut.Find("input[type=password]").Change("s3cret!");
        cut.Find("input[placeholder^='e.g.']").Change("k");
        // Typed and then cleared, so the field has been touched and shows its required message.
        cut.Find("input[placeholder^='e.g.']").Change("");

        cut.WaitForAssertion(() => Assert.Contains("Required", cut.Markup), Wait);
        Assert.True(Button(cut, "Save").HasAttribute("disabled"));
        // An empty search returning nothing shows that no secret was stored.
        Assert.Empty(await Services.GetRequiredService<SecretManagerState>().SearchSecretsAsync(""));
    }

    [Fact]
    public async Task SecretFillableText_takes_the_value_of_the_picked_secret()
    {
        // Written straight to the store through its writer interface, before anything is rendered.
        await ((ISecretWriter)Services.GetRequiredService<ISecretManager>()).SetSecretAsync("api-key", "abc123");
        string? filled = null;
        var popovers = Render<MudPopoverProvider>();
        var cut = Render<SecretFillableText>(p => p.Add(t => t.ValueChanged, v => filled = v));

        cut.Find(".mud-input-adornment button").Click();
        // Clicking the adornment opens the picker in a popover, so the picker is found under the
        // popover provider.
        var picker = popovers.FindComponent<MudAutocomplete<Secret>>();
        // The search function and the selection are called directly on the dispatcher instead of
        // typing into the picker.
        var found = await cut.InvokeAsync(() => picker.Instance.SearchFunc!("api", CancellationToken.None));
        await cut.InvokeAsync(() => picker.Instance.SelectOptionAsync(found.Single()));

        Assert.Equal("abc123", filled);
        // The field itself keeps the picked value masked as a password.
        Assert.Equal(("password", "abc123"), (cut.Find("input").GetAttribute("type"), cut.Find("input").GetAttribute("value")));
    }
}

public class SecretManagerRestoreTests
{
    /// <summary>
    /// A second manager under a distinct name to switch to; it never finds a secret.
    /// </summary>
    private sealed class OtherVault : ISecretManager
    {
        public string Name => "Other vault";
        public Task<SecretOperationResult> TestConnectionAsync() => Task.FromResult(SecretOperationResult.Ok());
        public Task<SecretOperationResult<Secret>> GetSecretAsync(string key) => Task.FromResult(SecretOperationResult<Secret>.Fail(SecretOperationErrorKind.NotFound));
    }

    private static IServiceProvider Start(string file)
    {
        // Each call builds a new container over the same settings file, with the app's managers
        // plus OtherVault.
        var services = new ServiceCollection().AddIrisApp().AddSecretManager(new OtherVault())
            .Configure<SettingsRegistrationOptions>(o => o.FilePath = file).BuildServiceProvider();
        services.UseSecretManager();
        return services;
    }

    [Fact]
    public async Task Chosen_manager_is_restored_at_the_next_start()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json");
        var first = Start(file);
        // With no saved choice, the local store is the active manager.
        Assert.Equal("Local Secret Store", first.GetRequiredService<SecretManagerState>().CurrentManager!.Name);
        await first.GetRequiredService<SecretManagerState>().SetActiveManagerAsync("Other vault");

        var second = Start(file);
        // The saved choice is applied during initialization, so initialization runs before
        // CurrentManager is read.
        await second.GetRequiredService<IAsyncInitializationHost>().InitializeAsync();
        Assert.Equal("Other vault", second.GetRequiredService<SecretManagerState>().CurrentManager!.Name);
    }
}
