/*
 * Razor page at /Packages that lists the loaded assemblies and their exported types, and lets the
 * user upload a new assembly. On initialization it fetches the assemblies from the package service
 * and flattens their types into Types. Uploading sends the picked dll to the service, and on
 * success adds the returned assembly to Assemblies. Selecting a type stores it in SelectedType and
 * sets IsOpen.
 */
using Iris.Components.Shared.Snackbar;
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Aldania.Framework.Infrastructure.Files;

namespace Iris.Components.PackageManagement;

[Route("/Packages")]
public partial class Packages : IrisPageBase
{
    public override string Identifier { get; set; } = "Packages";
    [Inject]
    protected IPackageService PackageService { get; set; } = null!;
    [Inject]
    protected IFileOpenService FileOpenService { get; set; } = null!;
    protected List<TypeData>? Types { get; set; }
    protected List<AssemblyData>? Assemblies { get; set; }
    protected bool Loading { get; set; }
    bool Uploading { get; set; }
    bool IsOpen { get; set; }
    TypeData? SelectedType { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The fetch only runs when Assemblies is null or empty, so a list that is already filled
        // skips the service call.
        if (Assemblies is null || Assemblies.Count < 1)
        {
            Loading = true;
            // Re-rendering before the await lets the loading state show while the service call is
            // pending.
            StateHasChanged();
            Assemblies = await PackageService.GetLoadedAssembliesAsync();
            // For example, two assemblies exporting 3 and 4 types give a Types list of 7 entries.
            Types = Assemblies.SelectMany(x => x.ExportedTypes).ToList();
            Loading = false;
            StateHasChanged();
        }
        
        await base.OnInitializedAsync();
    }

    async Task OpenFileAndUpload()
    {
        var pickResult = await FileOpenService.OpenFileAsync("Select Assembly", filters: new FileFilter("Assemblies", "dll"));

        // An empty pick result, such as a cancelled dialog, returns before Uploading is set.
        if (pickResult.Length == 0)
            return;

        Uploading = true;
        StateHasChanged();
        // Only the first picked file is uploaded.
        var result = await PackageService.UploadAssemblyAsync(pickResult[0]);
        Uploading = false;
        StateHasChanged();

        HandleFileUploadResponse(result);
    }

    void HandleFileUploadResponse(Result<AssemblyData> result)
    {
        // A non-null Value counts as success; otherwise the result message is shown as an error,
        // or fallback text if the message is blank.
        if (result.Value is not null)
        {
            Snackbar.AddIrisNotification($"Uploaded package successfully");
            Assemblies?.Add(result.Value);
            StateHasChanged();
            return;
        }

        var message = string.IsNullOrWhiteSpace(result.Message)
            ? "Error uploading package"
            : result.Message;

        Snackbar.AddIrisNotification(message, Severity.Error);
    }

    protected void ShowTypeDataDetails(TypeData data)
    {
        SelectedType = data;
        IsOpen = true;
        StateHasChanged();
    }

}
