/*
 * Takes the field list and one change callback as parameters; the code-behind does no processing
 * of its own.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Templates;

public partial class TemplateFormBuilder : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public List<TemplateFieldModel> Fields { get; set; } = new();

    [Parameter]
    public EventCallback OnFieldChanged { get; set; }
}
