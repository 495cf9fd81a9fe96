// Stands in for the plugin registry, an outside server: serves its index (plugin-registry/index.json) and the
// plugin files it lists (built from tests/SamplePlugin), both kept in this assembly, at /plugin-registry/ of the
// app's own address, where PluginSettings.RegistryUrl points by default.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Iris.Stubs;

public static class PluginRegistryStandIn
{
    public static IEndpointRouteBuilder MapPluginRegistryStandIn(this IEndpointRouteBuilder app)
    {
        app.MapGet("/plugin-registry/{file}", (string file) =>
            typeof(PluginRegistryStandIn).Assembly.GetManifestResourceStream("plugin-registry/" + file) is { } content
                ? Results.Stream(content, file.EndsWith(".json") ? "application/json" : "application/vnd.microsoft.portable-executable")
                : Results.NotFound());
        return app;
    }
}
