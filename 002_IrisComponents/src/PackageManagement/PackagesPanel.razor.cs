/*
 * Panel component that fetches the loaded assemblies once when it initializes and shows a loading
 * state until the call returns. It also navigates within the app to the full /Packages page.
 */
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.PackageManagement;

public partial class PackagesPanel : ComponentBase
{
    [Inject] private IPackageService PackageService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    private List<AssemblyData>? _packages;
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        _packages = await PackageService.GetLoadedAssembliesAsync();
        _loading = false;
    }

    private void OpenPackagesPage()
    {
        NavigationManager.NavigateTo("/Packages", forceLoad: false);
    }
}
