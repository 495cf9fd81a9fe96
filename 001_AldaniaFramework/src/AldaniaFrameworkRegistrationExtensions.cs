using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework;

/// <summary>The framework part's one registration method; the start calls it.</summary>
public static class AldaniaFrameworkRegistrationExtensions
{
    public static IServiceCollection AddAldaniaFramework(this IServiceCollection services)
    {
        return services;
    }
}
