using Aldania.Framework;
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
        services.AddAldaniaFramework();
        services.AddIrisComponents();
        services.AddIrisStubs();
        return services;
    }
}
