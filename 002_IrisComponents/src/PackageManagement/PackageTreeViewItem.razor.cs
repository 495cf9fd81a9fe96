/*
 * Holds the parameters and expansion state for a tree item that shows one assembly with an icon,
 * optional nested layout and child content.
 */
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.PackageManagement;

public partial class PackageTreeViewItem : ComponentBase
{
    protected MudTreeViewItem<AssemblyData>? _treeViewItem;
    [Parameter] public AssemblyData? Assembly { get; set; }
    [Parameter] public string Icon { get; set; } = "";
    [Parameter] public bool Nested { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Starts true, so items first render expanded.
    /// </summary>
    protected bool Expanded { get; set; } = true;
}
