using Iris.Components.Breadcrumbs;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Components.Brokers;
using Iris.Components.Brokers.ConnectionDetails;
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
        services.AddFluentUIComponents();
        // Text snackbars, so IrisSnackbar's countdown bar shows in its severity colour.
        services.Configure<MudBlazor.SnackbarConfiguration>(c => c.SnackbarVariant = MudBlazor.Variant.Text);
        // Packages
        services.AddSingleton<Iris.Contracts.Assemblies.ISampleJsonGenerator, PackageManagement.SampleJsonGenerator>();
        // Brokers: the connection form per broker kind (key: kind name without spaces, lower case), and the
        // views of a connection's details page per transport or kind (keys: letters and digits, lower case)
        services.AddSingleton(new Dictionary<string, Type> { ["rabbitmq"] = typeof(RabbitMqConnectionData) });
        services.AddSingleton(new EndpointsViewRegistry { ["azureservicebus"] = typeof(AzureServiceBusEndpointsView), ["rabbitmq"] = typeof(RabbitMqEndpointsView) });
        services.AddSingleton<ReadViewRegistry>();
        services.AddSingleton<SendViewRegistry>();
        // MCP server: served under the app's name
        services.Configure<Aldania.Framework.Infrastructure.Mcp.Server.McpServerOptions>(o => o.ServerName = "Iris");
        // Templates (one state behind both names) and history
        services.AddScoped<Templates.TemplatesState>();
        services.AddScoped<Templates.ITemplatesState>(sp => sp.GetRequiredService<Templates.TemplatesState>());
        services.AddSingleton<Templates.ITemplateResolver, Templates.TemplateResolver>();
        services.AddScoped<History.HistoryState>();
        return services;
    }
}
