using Aldania.Framework.Infrastructure.Settings;
using Aldania.Framework.Infrastructure.Keyboard;
using Iris.Components.Breadcrumbs;
using Iris.Components.CommandPalette;
using Iris.Components.Navigation;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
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
        // Command palette (the framework's, with the navigation commands) and a key binding per page, Alt+1 to Alt+7 by default
        services.AddCommandPalette();
        foreach (var (page, i) in NavigationPaletteCommandProvider.Pages.Select((p, i) => (p, i)))
            services.AddKeyBindingAction(new($"navigate{page.Path}", $"Go to {page.Title}", "Navigation", new(MudBlazor.Utilities.JsKey.Digit1 + i, false, false, true),
                sp => { sp.GetRequiredService<NavigationManager>().NavigateTo(page.Path); return Task.CompletedTask; }));
        // Brokers: the connection form per broker kind (key: kind name without spaces, lower case), and the
        // views of a connection's details page per transport or kind (keys: letters and digits, lower case)
        services.AddSingleton(new Dictionary<string, Type> { ["rabbitmq"] = typeof(RabbitMqConnectionData), ["amazon"] = typeof(AmazonConnectionData) });
        services.AddSingleton(new EndpointsViewRegistry { ["azureservicebus"] = typeof(AzureServiceBusEndpointsView), ["rabbitmq"] = typeof(RabbitMqEndpointsView) });
        services.AddSingleton<ReadViewRegistry>();
        services.AddSingleton<SendViewRegistry>();
        // Messaging: the send options and the sending of them
        services.AddScoped<Messaging.MessageState>();
        services.AddScoped<Messaging.IMessageSendOrchestrator, Messaging.MessageSendOrchestrator>();
        // Layout: its settings section (reset of the Messaging tab layout)
        services.AddSettingsProvider(typeof(Layouts.LayoutSettings).Assembly);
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
