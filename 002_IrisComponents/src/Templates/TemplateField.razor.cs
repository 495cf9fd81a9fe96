/*
 * Edits one template field in place: each handler writes a literal value or an expression into the
 * shared Field model, then raises OnFieldChanged with no arguments, so the parent learns of
 * changes only through the mutated model.
 */
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Templates;

public partial class TemplateField : ComponentBase
{
    /// <summary>
    /// Ordinal and case-sensitive, holding both C# keywords and CLR names, so "int" and "Int32"
    /// match but "INT" does not.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> NumericTypes = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
    {
        "int", "long", "decimal", "double", "float",
        "Int32", "Int64", "Decimal", "Double", "Single"
    };

    [Parameter]
    [EditorRequired]
    public TemplateFieldModel Field { get; set; } = null!;

    [Parameter]
    public EventCallback OnFieldChanged { get; set; }

    private static bool IsNumeric(string typeName) => NumericTypes.Contains(typeName);

    private async Task SetExpression(string expression)
    {
        Field.Expression = expression;
        // Drops the literal so the field never holds an expression alongside a stale value.
        Field.Value = null;
        await NotifyChanged();
    }

    private async Task ClearExpression(MudBlazor.MudChip<string> chip)
    {
        Field.Expression = null;
        await NotifyChanged();
    }

    private async Task OnTextChanged(string value)
    {
        Field.Value = value;
        await NotifyChanged();
    }

    private async Task OnNumericChanged(double value)
    {
        // Stored as a double whatever the declared type, so an int field holds 3.0 rather than 3.
        Field.Value = value;
        await NotifyChanged();
    }

    private async Task OnBoolChanged(bool value)
    {
        Field.Value = value;
        await NotifyChanged();
    }

    private async Task OnEnumChanged(string value)
    {
        Field.Value = value;
        await NotifyChanged();
    }

    private async Task NotifyChanged()
    {
        await OnFieldChanged.InvokeAsync();
    }

    /// <summary>
    /// Maps a stored value onto the numeric editor; strings are read as the template JSON writes
    /// them (invariant culture), unparsable strings and null show as 0.0, e.g. "3.5" gives 3.5.
    /// </summary>
    private static double ToDouble(object? value) => value switch
    {
        double d => d,
        float f => f,
        decimal m => (double)m,
        int i => i,
        long l => l,
        string s when double.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, out var parsed) => parsed,
        _ => 0.0
    };
}
