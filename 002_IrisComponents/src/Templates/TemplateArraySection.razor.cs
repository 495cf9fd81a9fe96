/*
 * Edits one array-valued template field, either as a list of plain strings shown as chips or as a
 * list of rows of child fields. Each add or remove changes the field model in place and then
 * raises OnFieldChanged so the parent can react. New rows are copies of the first existing row, or
 * of the field's child definitions when no rows exist yet.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Templates;

public partial class TemplateArraySection
{
    [Parameter, EditorRequired] public TemplateFieldModel Field { get; set; } = null!;
    [Parameter] public EventCallback OnFieldChanged { get; set; }

    private bool _expanded;
    private string _newPrimitiveItem = "";

    private static readonly HashSet<string> PrimitiveTypeNames =
        new(StringComparer.OrdinalIgnoreCase) { "string", "int", "bool", "guid" };

    /// <summary>
    /// A field counts as a primitive list once PrimitiveItems exists, or when its first generic
    /// argument is string, int, bool or guid, compared ignoring case.
    /// </summary>
    private bool IsPrimitiveCollection =>
        Field.PrimitiveItems is not null
        || (Field.GenericArguments is { Count: > 0 } && PrimitiveTypeNames.Contains(Field.GenericArguments[0]));

    /// <summary>
    /// The first read creates and stores an empty list, so reading this changes Field.
    /// </summary>
    private List<string> PrimitiveItems => Field.PrimitiveItems ??= [];

    private int ItemCount => IsPrimitiveCollection
        ? PrimitiveItems.Count
        : Field.Items?.Count ?? 0;

    private void ToggleExpanded() => _expanded = !_expanded;

    private async Task RemovePrimitiveItem(MudChip<string> chip)
    {
        if (chip.Value is not null) PrimitiveItems.Remove(chip.Value);
        await NotifyChanged();
    }

    private async Task AddPrimitiveItem()
    {
        // Blank input adds nothing and raises no change. Other input is trimmed before it is
        // added, and then the input box is cleared.
        if (string.IsNullOrWhiteSpace(_newPrimitiveItem)) return;
        PrimitiveItems.Add(_newPrimitiveItem.Trim());
        _newPrimitiveItem = "";
        await NotifyChanged();
    }

    private async Task OnPrimitiveKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Enter") await AddPrimitiveItem();
    }

    private async Task RemoveComplexItem(int index)
    {
        // When Items is null, nothing is removed, but the change is still raised.
        Field.Items?.RemoveAt(index);
        await NotifyChanged();
    }

    private async Task AddComplexItem()
    {
        Field.Items ??= [];

        // Copying row 0 gives each new row the same fields as the existing rows.
        var template = Field.Items.Count > 0
            ? Field.Items[0].Select(CloneField).ToList()
            : Field.Children?.Select(CloneField).ToList() ?? [];

        Field.Items.Add(template);
        await NotifyChanged();
    }

    private async Task NotifyChanged() => await OnFieldChanged.InvokeAsync();

    /// <summary>
    /// Builds new lists with ToList and clones children recursively, so the copy shares no lists
    /// with its source.
    /// </summary>
    private static TemplateFieldModel CloneField(TemplateFieldModel source) => new()
    {
        Name = source.Name,
        TypeName = source.TypeName,
        Kind = source.Kind,
        EnumValues = source.EnumValues?.ToList(),
        GenericArguments = source.GenericArguments?.ToList(),
        Children = source.Children?.Select(CloneField).ToList()
    };
}
