using Aldania.Framework.Infrastructure.Secrets;
using Iris.App;
using Iris.App.Components;
using Iris.Stubs;

var builder = WebApplication.CreateBuilder(args);
// Serves the libraries' wwwroot (_content/...) from the build output in any environment, not only Development.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();
builder.Services.AddIrisApp();

var app = builder.Build();
// The secret managers go to the state before the start's initialization loads the settings.
app.Services.UseSecretManager();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapPluginRegistryStandIn();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Iris.Components.Shared.FlexRow).Assembly, typeof(Aldania.Framework.Utilities.Css).Assembly);

app.Run();
