using Microsoft.AspNetCore.Components;

namespace Iris.Components;

/// <summary>
/// A tab that can be dragged between the drop zones: the instances in LayoutState are the tab models,
/// the rendered component is a new instance of ComponentType.
/// </summary>
public abstract class DynamicTabView : ComponentBase
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public virtual string Name { get; set; } = "";
    public virtual string AreaIdentifier { get; set; } = "bottom-dropzone";
    public virtual Type ComponentType { get; set; }
    public int AreaIndex { get; set; }
    public int? BadgeCount { get; set; }
    public bool IsActive { get; set; }
}
