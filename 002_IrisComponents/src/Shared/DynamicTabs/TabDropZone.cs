using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Shared.DynamicTabs;

/// <summary>
/// One zone of a TabDropContainer: the strip of tab headers that can be dropped here, and below it
/// the active tab of the zone (a new instance of its ComponentType; a component with an Instance
/// parameter gets the tab model).
/// </summary>
public class TabDropZone : IrisBaseComponent
{
    [Parameter] public string Identifier { get; set; } = "";
    [Parameter] public List<DynamicTabView> Items { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column " + Class);
        builder.AddAttribute(2, "style", Style);
        builder.OpenComponent<MudDropZone<DynamicTabView>>(3);
        builder.AddComponentParameter(4, "Identifier", Identifier);
        builder.AddComponentParameter(5, "Class", "d-flex flex-row flex-wrap gap-2");
        builder.CloseComponent();
        var active = Items?.FirstOrDefault(x => x.AreaIdentifier == Identifier && x.IsActive);
        if (active is not null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "flex-grow-1 overflow-auto mt-2");
            builder.OpenComponent<DynamicComponent>(8);
            builder.AddComponentParameter(9, "Type", active.ComponentType);
            builder.AddComponentParameter(10, "Parameters", active.ComponentType.GetProperty("Instance") is null
                ? null : new Dictionary<string, object> { ["Instance"] = active });
            builder.SetKey(active.Id);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
