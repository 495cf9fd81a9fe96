/*
 * Declares one tab that registers itself with the cascaded SimpleTabs on initialization and
 * unregisters on disposal; the parent reads its Name, Icon, ChildContent and IsActive to draw the
 * bar and panels.
 */
using System;
using Microsoft.AspNetCore.Components;


namespace Aldania.Framework.Components.SimpleTabs;

public class Tab : ComponentBase, IDisposable
{
    [Parameter] public string Name { get; set; } = "";
    
    [Parameter] public string? Icon { get; set; }
    
    [Parameter] public string Id { get; set; } = Guid.NewGuid().ToString();
    
    [Parameter] public required RenderFragment ChildContent { get; set; }
    
    [CascadingParameter] public SimpleTabs? Parent { get; set; }
    
    /// <summary>
    /// Changed only by SimpleTabs through the internal setter.
    /// </summary>
    public bool IsActive { get; internal set; }
    
    protected override void OnInitialized()
    {
        if (Parent is null)
        {
            throw new InvalidOperationException("Tab must exist within an SimpleTabs");
        }
        
        Parent.AddTab(this);
    }
    
    public void Dispose()
    {
        Parent?.RemoveTab(this);
    }
}
