/*
 * Section for one template field whose only local state is an expanded flag that starts false and
 * is flipped by ToggleExpanded.
 */
using Microsoft.AspNetCore.Components;
using Iris.Components.Theme;

namespace Iris.Components.Templates;

public partial class TemplateObjectSection : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public TemplateFieldModel Field { get; set; } = null!;

    [Parameter]
    public EventCallback OnFieldChanged { get; set; }

    private bool _expanded;

    private void ToggleExpanded()
    {
        _expanded = !_expanded;
    }
}
