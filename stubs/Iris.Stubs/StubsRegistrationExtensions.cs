using Microsoft.Extensions.DependencyInjection;

namespace Iris.Stubs;

/// <summary>Registers the stand-ins (see the README's "Stand-ins" section).</summary>
public static class StubsRegistrationExtensions
{
    public static IServiceCollection AddIrisStubs(this IServiceCollection services)
    {
        // Packages: the shell's open-file dialog
        services.AddScoped<Aldania.Framework.Infrastructure.Files.IFileOpenService, FileOpenServiceStub>();
        return services;
    }
}
