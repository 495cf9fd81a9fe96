/*
 * Cascades a task for the current feature flag state to all descendant components and replaces it
 * whenever the injected provider raises its change event. Initialization subscribes first, then
 * fetches the initial state task, and Dispose unsubscribes so the provider keeps no reference to a
 * disposed component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Aldania.Framework.Components.FeatureFlags;
public class CascadingFeatureFlagState : ComponentBase, IDisposable
{
    private Task<FeatureFlagState>? _currentFeatureFlagStateTask;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<Task<FeatureFlagState>>>(0);
        builder.AddComponentParameter(1, "Value", _currentFeatureFlagStateTask);
        builder.AddComponentParameter(2, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Inject]
    private FeatureFlagStateProvider FeatureFlagStateProvider { get; set; } = null!;

    protected override void OnInitialized()
    {
        this.FeatureFlagStateProvider.FeatureFlagStateChanged += OnFeatureFlagStateChanged;
        _currentFeatureFlagStateTask = this.FeatureFlagStateProvider.GetFeatureFlagState();
    }

    private void OnFeatureFlagStateChanged(Task<FeatureFlagState> newFeatureFlagStateTask)
    {
        _currentFeatureFlagStateTask = newFeatureFlagStateTask;
        // The event can be raised off the renderer's dispatcher, so the re-render is queued
        // through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        this.FeatureFlagStateProvider.FeatureFlagStateChanged -= OnFeatureFlagStateChanged;
    }
}
