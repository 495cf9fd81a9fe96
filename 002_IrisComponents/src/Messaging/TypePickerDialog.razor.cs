/*
 * Shows a MudBlazor dialog for choosing one exported type from the assemblies that IPackageService
 * reports as loaded. The assemblies are fetched once on initialization. The content then lists
 * each assembly as a subheader followed by its types inside a select. The chosen type is kept in
 * _selected; Generate closes the dialog with it as an Ok result, and Cancel closes it with a
 * cancelled result. If no assemblies are available, a hint replaces the select.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Iris.Components.PackageManagement;
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;

namespace Iris.Components.Messaging;

public class TypePickerDialog : ComponentBase
{
    /// <summary>
    /// Supplied as a cascading value by the enclosing dialog; Cancel and Submit both end the dialog
    /// through it.
    /// </summary>
    [CascadingParameter]
    public IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject]
    public IPackageService PackageService { get; set; } = null!;

    /// <summary>
    /// Starts empty, so a render before the fetch completes reaches the count check rather than a
    /// null list.
    /// </summary>
    private List<AssemblyData> _assemblies = new();
    private TypeData? _selected;

    protected override async Task OnInitializedAsync()
    {
        _assemblies = await PackageService.GetLoadedAssembliesAsync();
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private void Submit()
    {
        // The null-forgiving operator relies on Generate being disabled while nothing is selected,
        // so Submit only runs once a type has been chosen.
        MudDialog.Close(DialogResult.Ok(_selected!));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudStack>(2);
            title.AddComponentParameter(3, "Row", true);
            title.AddComponentParameter(4, "AlignItems", AlignItems.Center);
            title.AddComponentParameter(5, "Spacing", 2);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudIcon>(7);
                stack.AddComponentParameter(8, "Icon", IrisIcons.ImportPackage);
                stack.CloseComponent();
                stack.OpenComponent<MudText>(10);
                stack.AddComponentParameter(11, "Typo", Typo.h6);
                stack.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Import Type from Package")));
                stack.CloseComponent();
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(14, "DialogContent", (RenderFragment)(content =>
        {
            // With no assemblies the dialog shows only a hint. The Generate button still renders,
            // disabled because nothing can be chosen.
            if (_assemblies.Count == 0)
            {
                content.OpenComponent<MudText>(15);
                content.AddComponentParameter(16, "Typo", Typo.body2);
                content.AddComponentParameter(17, "Class", "mud-text-secondary pa-4");
                content.AddAttribute(18, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(19, "No packages loaded. Upload a package first from the Packages page.")));
                content.CloseComponent();
                return;
            }

            content.OpenComponent<MudSelect<TypeData>>(20);
            content.AddComponentParameter(21, "Label", "Message Type");
            content.AddComponentParameter(22, "Variant", Variant.Outlined);
            content.AddComponentParameter(23, "Dense", true);
            content.AddComponentParameter(24, "Class", "mt-2");
            // Displays the selection by its fully qualified name, or an empty string for null, so
            // types that share a short name in different assemblies can be told apart.
            content.AddComponentParameter(25, "ToStringFunc", new Func<TypeData, string>(t => t?.FullyQualifiedName ?? ""));
            content.AddComponentParameter(26, "Value", _selected);
            // Storing the pick through an event callback bound to this component re-renders it,
            // which re-evaluates Generate's Disabled flag.
            content.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<TypeData>(this, value => { _selected = value; }));
            content.AddAttribute(28, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var assembly in _assemblies)
                {
                    // MudBlazor has no select group: a list subheader names the assembly above its types.
                    select.OpenComponent<MudListSubheader>(29);
                    select.AddAttribute(31, "ChildContent", (RenderFragment)(label => label.AddContent(30, assembly.Name + " (" + assembly.Version + ")")));
                    select.CloseComponent();
                    // An assembly whose ExportedTypes is null still gets its subheader but no
                    // items.
                    foreach (var type in assembly.ExportedTypes ?? new List<TypeData>())
                    {
                        select.OpenComponent<MudSelectItem<TypeData>>(32);
                        select.AddComponentParameter(33, "Value", type);
                        // Items show only the short Name; the fully qualified name appears once an
                        // item is selected.
                        select.AddAttribute(34, "ChildContent", (RenderFragment)(item => item.AddContent(35, type.Name)));
                        select.CloseComponent();
                    }
                }
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(36, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(37);
            actions.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(39, "ChildContent", (RenderFragment)(text => text.AddContent(40, "Cancel")));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(42);
            actions.AddComponentParameter(43, "Color", Color.Primary);
            actions.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddComponentParameter(45, "Disabled", _selected == null);
            actions.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "Generate")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
