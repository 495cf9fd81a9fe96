/*
 * Flat data shape for a dynamic tab: identity, zone placement, badge, active flag, and a component
 * type stored as a string with optional parameters.
 */
namespace Iris.Components.Shared.DynamicTabs;

public class SerializedDynamicTabModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string AreaIdentifier { get; set; }
    public int AreaIndex { get; set; }
    public int? BadgeCount { get; set; }
    public bool IsActive { get; set; }
    public string ComponentType { get; set; } = default!;
    public Dictionary<string, object>? Parameters { get; set; }
}
