using Aldania.Framework;
using Aldania.Framework.Infrastructure.Secrets;
using Iris.Components;
using Iris.Stubs;
using MudBlazor.Services;

namespace Iris.App;

/// <summary>
/// The one place where the program's services are registered; the start and the tests both call it.
/// </summary>
public static class IrisAppServices
{
    public static IServiceCollection AddIrisApp(this IServiceCollection services)
    {
        services.AddMudServices();
        // Secrets: the stand-in store, before the settings (Program.cs hands it to the state with UseSecretManager)
        services.AddSecretManager<LocalSecretStore>();
        services.AddAldaniaFramework();
        services.AddIrisComponents();
        services.AddIrisStubs();
        // Native menu: the program's items, shown by the desktop shell, and the commands their ids stand for
        services.AddScoped<Iris.Components.NativeMenu.INativeMenuService>(_ => new DesktopNativeMenu(IrisNativeMenu.Menus(), IrisNativeMenu.ConnectionItem));
        services.AddScoped<Iris.Components.NativeMenu.INativeMenuCommandDispatcher, IrisNativeMenu>();
        services.AddSingleton<Aldania.Framework.Infrastructure.MessageBus.IConsumerFilter, IrisNativeMenu.WindowFilter>();
        return services;
    }
}
