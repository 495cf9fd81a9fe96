/*
 * Backs a Blazor page that builds a template as a list of field models. The fields are loaded from
 * an existing template named by the route id, replaced by importing a type from a picker dialog,
 * or extended one at a time through a field dialog. The initial load, ImportType and AddField each
 * end with UpdateJsonPreview, which regenerates the JSON text shown on the page and copied by
 * CopyJson. Save serializes the fields, updates the loaded template or creates a new one, then
 * returns to the templates list.
 */
using Iris.Components.Messaging;
using Iris.Components.PackageManagement;
using Iris.Components.Theme;
using Iris.Contracts.Assemblies;
using Iris.Contracts.Assemblies.Models;
using Iris.Contracts.Templates.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Templates;

public partial class TemplateEditor : IrisPageBase
{
    [Parameter] public string? TemplateIdParam { get; set; }
    [Inject] public TemplatesState TemplatesState { get; set; } = default!;
    [Inject] public IDialogService DialogService { get; set; } = default!;
    [Inject] public ISampleJsonGenerator SampleGenerator { get; set; } = default!;
    [Inject] public IPackageService PackageService { get; set; } = default!;
    [Inject] public IJsApiService JsApi { get; set; } = default!;

    public override string Identifier => "Template Editor";

    private List<TemplateFieldModel> _fields = new();
    private string _templateName = "Untitled";
    private TypeData? _importedType;
    private Template? _existingTemplate;
    private string _jsonPreview = "{\n\n}";

    protected override async Task OnInitializedAsync()
    {
        // When the id is "new" or isn't a GUID, _existingTemplate stays null, so Save later
        // creates a template rather than updating one.
        if (TemplateIdParam is not null && TemplateIdParam != "new" && Guid.TryParse(TemplateIdParam, out var id))
        {
            var templates = await TemplatesState.GetTemplatesAsync();
            // If no template has this id, the editor keeps the default name and empty fields, and
            // Save creates a new template.
            _existingTemplate = templates.FirstOrDefault(t => t.TemplateId == id);
            if (_existingTemplate is not null)
            {
                _templateName = _existingTemplate.Name;
                _fields = TemplateFieldModel.FromJson(_existingTemplate.Json);
                UpdateJsonPreview();
            }
        }
    }

    private async Task ImportType()
    {
        var dialog = await DialogService.ShowAsync<TypePickerDialog>(string.Empty, new DialogOptions
        {
            MaxWidth = MaxWidth.Medium,
            FullWidth = true
        });
        var result = await dialog.Result;
        if (result is { Canceled: false, Data: TypeData typeData })
        {
            _importedType = typeData;
            // Importing replaces the current fields rather than appending to them; a type with
            // null Properties leaves the list empty.
            _fields = typeData.Properties?.Select(TemplateFieldModel.FromPropertyData).ToList() ?? new();
            // The type's name is used only while the name is still the default, so a name the user
            // already typed is kept.
            if (_templateName is null or "Untitled")
                _templateName = typeData.Name;
            UpdateJsonPreview();
        }
    }

    private async Task AddField()
    {
        var dialog = await DialogService.ShowAsync<AddFieldDialog>("Add Field", new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            FullWidth = true
        });
        var result = await dialog.Result;
        if (result is { Canceled: false, Data: TemplateFieldModel field })
        {
            _fields.Add(field);
            UpdateJsonPreview();
        }
    }

    private void DetachType()
    {
        // This only drops the link to the imported type; the fields copied from it stay in the
        // list.
        _importedType = null;
    }

    private void UpdateJsonPreview()
    {
        // An empty list shows the same placeholder as the initial value instead of serialized
        // output.
        _jsonPreview = _fields.Count > 0 ? TemplateFieldModel.ToJson(_fields) : "{\n\n}";
        StateHasChanged();
    }

    private async Task CopyJson()
    {
        await JsApi.CopyToClipboardAsync(_jsonPreview);
    }

    private async Task Save()
    {
        // Unlike the preview, an empty field list is still passed to ToJson here.
        var json = TemplateFieldModel.ToJson(_fields);
        if (_existingTemplate is not null)
        {
            _existingTemplate.Name = _templateName;
            _existingTemplate.Json = json;
            await TemplatesState.UpdateTemplateAsync(_existingTemplate);
        }
        else
        {
            // Keeping the new instance in _existingTemplate means any later Save from this
            // component updates it instead of creating a duplicate.
            _existingTemplate = new Template { Name = _templateName, Json = json };
            await TemplatesState.CreateTemplateAsync(_existingTemplate);
        }
        NavigationManager.NavigateTo("/Templates");
    }
}
