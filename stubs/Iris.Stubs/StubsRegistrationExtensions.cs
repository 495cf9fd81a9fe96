using Iris.Components.Brokers;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Stubs;

/// <summary>Registers the stand-ins (see the README's "Stand-ins" section).</summary>
public static class StubsRegistrationExtensions
{
    public static IServiceCollection AddIrisStubs(this IServiceCollection services)
    {
        // Desktop shell: opening a link, showing a folder (the plugins folder)
        services.AddScoped<DesktopShellReports>();
        services.AddScoped<Aldania.Framework.Infrastructure.ILinkOpenService>(sp => sp.GetRequiredService<DesktopShellReports>());
        services.AddScoped<Aldania.Framework.Infrastructure.Files.IShowFileService>(sp => sp.GetRequiredService<DesktopShellReports>());
        // Iris server: bug reports.
        services.AddSingleton<AdminServiceStandIn>();
        services.AddSingleton<Iris.Components.Admin.IAdminService>(sp => sp.GetRequiredService<AdminServiceStandIn>());
        // Packages: the Iris server's package store and the shell's open-file dialog
        services.AddSingleton<Iris.Components.PackageManagement.IPackageService, PackageServiceStub>();
        services.AddScoped<Aldania.Framework.Infrastructure.Files.IFileOpenService, FileOpenServiceStub>();
        // Iris server: brokers
        services.AddSingleton<IrisServer>();
        services.AddScoped<IBrokerService, StandInBrokerService>();
        // Iris server: messages
        services.AddScoped<Iris.Components.Messaging.IMessageService, StandInMessageService>();
        // Iris server: history of sends, templates
        services.AddSingleton<Iris.Components.History.IHistoryService, StandInHistoryService>();
        services.AddSingleton<Iris.Components.Templates.ITemplateService, StandInTemplateService>();
        // Desktop shell: the desktop runtime and the save-file dialog (the native menu is registered by the start, with its items)
        services.AddSingleton<Aldania.Framework.Infrastructure.Environment.IRuntimeEnvironment, DesktopShellRuntime>();
        services.AddScoped<Aldania.Framework.Infrastructure.Files.IFileSaveService, FileSaveServiceStub>();
        return services;
    }
}
