/*
 * Tab component that re-renders when the injected MessageState raises StateChanged, and supplies
 * its name, drop area and component type through overridden properties.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.Messaging;
public partial class MessageOptions : DynamicTabView, IDisposable
{
    [Inject]
    public MessageState MessageState { get; set; }

    protected override void OnInitialized()
    {
        // Subscribing here is paired with the removal in Dispose, so the state's event stops
        // calling this component once it is disposed.
        MessageState.StateChanged += StateHasChanged;
    }

    public void Dispose()
    {
        MessageState.StateChanged -= StateHasChanged;
    }

    public override string Name { get; set; } = "Messaging";

    public override string AreaIdentifier { get; set; } = "top-dropzone";

    public override Type ComponentType { get; set; } = typeof(MessageOptions);
}
