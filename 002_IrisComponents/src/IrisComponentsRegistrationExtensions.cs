using Iris.Components.Breadcrumbs;
using Iris.Components.Shared;
using Iris.Components.Shared.Time;
using Iris.Components.Theme;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Iris.Components;

/// <summary>The Iris part's one registration method; the start calls it.</summary>
public static class IrisComponentsRegistrationExtensions
{
    public static IServiceCollection AddIrisComponents(this IServiceCollection services)
    {
        // Shell: theme, breadcrumbs, tab layout, browser calls, the splitter's FluentUI services.
        services.AddScoped<IrisAppState>();
        services.AddBreadcrumbService();
        services.AddScoped<LayoutState>();
        services.AddScoped<IJsApiService, JsApiService>();
        services.AddBrowserTimeProvider();
        services.AddFluentUIComponents();
        // Packages
        services.AddSingleton<Iris.Contracts.Assemblies.ISampleJsonGenerator, PackageManagement.SampleJsonGenerator>();
        // MCP server: served under the app's name
        services.Configure<Aldania.Framework.Infrastructure.Mcp.Server.McpServerOptions>(o => o.ServerName = "Iris");
        return services;
    }
}
