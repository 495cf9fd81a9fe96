using Aldania.Framework.Infrastructure.MessageBus;
using Microsoft.Extensions.DependencyInjection;

namespace Aldania.Framework;

/// <summary>The framework part's one registration method; the start calls it.</summary>
public static class AldaniaFrameworkRegistrationExtensions
{
    public static IServiceCollection AddAldaniaFramework(this IServiceCollection services)
    {
        // Message bus, with the consumers and query handlers of this assembly
        services.AddMessageBus(typeof(IMessageBus).Assembly);
        return services;
    }
}
