using Microsoft.Extensions.DependencyInjection;

namespace Iris.Components;

/// <summary>The Iris part's one registration method; the start calls it.</summary>
public static class IrisComponentsRegistrationExtensions
{
    public static IServiceCollection AddIrisComponents(this IServiceCollection services)
    {
        // Packages
        services.AddSingleton<Iris.Contracts.Assemblies.ISampleJsonGenerator, PackageManagement.SampleJsonGenerator>();
        return services;
    }
}
