/*
 * Builds a MudBlazor breadcrumb trail from the current URL path. It rebuilds the trail on every
 * NavigationManager location change and raises OnChange so subscribers can re-render.
 * AddBreadcrumbService registers one instance per scope.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Components.Breadcrumbs;

public class BreadcrumbService
{
    private readonly NavigationManager _navigationManager;
    public event Action OnChange;

    public List<BreadcrumbItem> Breadcrumbs { get; private set; } = new();

    public BreadcrumbService(NavigationManager navigationManager)
    {
        _navigationManager = navigationManager;
        _navigationManager.LocationChanged += HandleLocationChanged;
        // Runs the handler once at construction so Breadcrumbs matches the current URI before any
        // navigation happens.
        HandleLocationChanged(this, new LocationChangedEventArgs(_navigationManager.Uri, false));
    }

    private static readonly char[] separator = new char[] { '/' };
    private void HandleLocationChanged(object sender, LocationChangedEventArgs e)
    {
        var uri = new Uri(e.Location);
        var segments = uri.AbsolutePath.Split(separator, StringSplitOptions.RemoveEmptyEntries);

        Breadcrumbs = new List<BreadcrumbItem> { new BreadcrumbItem("Home", "/", segments.Length == 0) };
        
        // Each crumb links to the path up to its own segment, and only the last one is disabled.
        // For /a/b this gives Home (/), a (/a) and b (/a/b, disabled).
        Breadcrumbs.AddRange(segments.Select((segment, index) => new BreadcrumbItem(
            segment,
            "/" + string.Join("/", segments.Take(index + 1)),
            index == segments.Length - 1)
        ));

        OnChange?.Invoke();
    }
}

public static class BreadcrumbServiceExtensions
{
    public static IServiceCollection AddBreadcrumbService(this IServiceCollection services)
    {
        services.AddScoped<BreadcrumbService>();
        return services;
    }
}
