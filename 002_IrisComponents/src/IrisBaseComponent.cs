using Microsoft.AspNetCore.Components;

namespace Iris.Components;

/// <summary>Base of the Iris components: the Class and Style every one of them passes on.</summary>
public abstract class IrisBaseComponent : ComponentBase
{
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Style { get; set; }
}
