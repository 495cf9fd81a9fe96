/*
 * Lists the template functions compatible with TypeName and reports a chosen one to the parent as
 * a call expression.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Templates;

/// <summary>
/// Menu component for selecting template functions/expressions compatible with a type.
/// </summary>
public partial class ExpressionPicker : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public string TypeName { get; set; } = null!;

    [Parameter]
    public EventCallback<string> OnExpressionSelected { get; set; }

    private IReadOnlyDictionary<string, TemplateFunction> _compatibleFunctions = new Dictionary<string, TemplateFunction>();

    /// <summary>
    /// This is recomputed on each parameter update, so the list follows changes to TypeName.
    /// </summary>
    protected override void OnParametersSet()
    {
        _compatibleFunctions = TemplateFunctions.GetCompatibleFunctions(TypeName);
    }

    private async Task SelectExpression(string name)
    {
        // Empty parentheses are appended, so picking name X sends "X()".
        await OnExpressionSelected.InvokeAsync($"{name}()");
    }
}
