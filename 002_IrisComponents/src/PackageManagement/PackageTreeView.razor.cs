/*
 * Code-behind for a component that takes a list of assembly data and display flags, and hands the
 * clicked table row's type data to the parent's callback.
 */
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.PackageManagement;

public partial class PackageTreeView : ComponentBase
{
    [Parameter, EditorRequired] public List<AssemblyData> Assemblies { get; set; } = new();
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Hover { get; set; }
    [Parameter] public bool Sorted { get; set; }

    [Parameter] public EventCallback<TypeData> OnTypeDataRowClicked { get; set; }

    private async Task TypeRowSelected(TableRowClickEventArgs<TypeData> args)
    {
        // Skips the call when the parent bound no handler.
        if (OnTypeDataRowClicked.HasDelegate)
        {
            await OnTypeDataRowClicked.InvokeAsync(args.Item);
        }
    }
}
