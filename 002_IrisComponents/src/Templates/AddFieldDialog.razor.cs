/*
 * Collects a field name and type in a dialog and, on confirm, hands the opener a regular-kind
 * TemplateFieldModel as an Ok dialog result; cancelling returns no model.
 */
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Templates;

/// <summary>
/// Dialog for adding fields to the template data model.
/// </summary>
public partial class AddFieldDialog : ComponentBase
{
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    private string _fieldName = "";
    private string _selectedType = "string";

    /// <summary>
    /// The type starts as "string", so until it is cleared, only a blank or whitespace-only name
    /// makes this false.
    /// </summary>
    private bool IsValid =>
        !string.IsNullOrWhiteSpace(_fieldName) &&
        !string.IsNullOrWhiteSpace(_selectedType);

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private void AddField()
    {
        var field = new TemplateFieldModel
        {
            Name = _fieldName,
            TypeName = _selectedType,
            Kind = TypeKind.Regular
        };

        MudDialog.Close(DialogResult.Ok(field));
    }
}
