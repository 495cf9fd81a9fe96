/*
 * Renders a loading panel: a centered container holding a row of six wing shapes around two dark
 * circles, an indeterminate progress bar and a caption. On initialization a loop starts that is
 * not awaited. It steps a wave highlight around the wings by writing into the shared Animations
 * list and re-rendering after each change. Each wing reads its entry to pick both its animation
 * and its opacity. Disposing the component cancels the token that ends the loop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using MudBlazor;

namespace Iris.Components.Shared.Loaders;

public class QuickIrisWingLoader : ComponentBase, IDisposable
{
    /// <summary>
    /// Index of the wing the loop is currently lighting; it runs 0 to 5 and is reset to 0 once it
    /// reaches 6.
    /// </summary>
    private int _counter;
    /// <summary>
    /// Created in OnInitializedAsync and cancelled in Dispose to stop the animation loop.
    /// </summary>
    private CancellationTokenSource? _cts;
    [Parameter] public string? LoadingText { get; set; }
    /// <summary>
    /// Per-wing animation state, indexed by the index argument passed to RenderWing; the loop
    /// switches entries between Wave and False.
    /// </summary>
    private List<Animation> Animations { get; } = [Animation.False, Animation.False, Animation.False, Animation.False, Animation.False, Animation.False, Animation.False]; 

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "Class", "d-flex glassmorphic-bg");
        builder.AddComponentParameter(2, "Style", "justify-content:center;align-items:center;flex-direction:column;text-align:center;min-height:75vh;");
        builder.AddComponentParameter(3, "MaxWidth", MaxWidth.Small);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderContainerContent);
        builder.CloseComponent();
    }

    private void RenderContainerContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "mud-width-full");
        builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(3, "Justify", Justify.Center);
        builder.AddComponentParameter(4, "Spacing", 1);
        builder.AddComponentParameter(5, "Row", true);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)RenderWings);
        builder.CloseComponent();

        builder.OpenComponent<MudProgressLinear>(7);
        builder.AddComponentParameter(8, "Color", Color.Primary);
        builder.AddComponentParameter(9, "Indeterminate", true);
        builder.AddComponentParameter(10, "Class", "w-100 my-4");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(11);
        builder.AddComponentParameter(12, "Class", "text-muted");
        // Falls back to the default caption when LoadingText is null.
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, LoadingText ?? "Loading Iris...")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The left stack draws indices 2, 1, 0 top to bottom and the right stack draws 3, 4, 5, so
    /// stepping the index from 0 to 5 moves the highlight up the left side, across the top and down
    /// the right.
    /// </summary>
    private void RenderWings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 0);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(left =>
        {
            RenderWing(left, 0, 2, "margin-top:-4em;z-index:30;transform:rotate(-10deg);margin-left:2em;", "110px", true, "#3498db");
            RenderWing(left, 1, 1, "margin-top:-4em;margin-left:1.5em;z-index:20;", null, true, "#00bc8c");
            RenderWing(left, 2, 0, "margin-top: -2em;margin-left:2em;z-index:10; transform: rotate(-40deg);", "50px", true, "#fd7e14");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(middle =>
        {
            RenderCore(middle, 0, "z-index:50;box-shadow: 0 0 0.7em 0.7em var(--iris-accent);margin-left:0.35em;", "30px");
            RenderCore(middle, 1, "z-index:50;box-shadow: 0 0 0.5em 0.5em var(--bs-primary);margin-bottom:0.5em;", "40px");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(5);
        builder.AddComponentParameter(6, "Spacing", 0);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(right =>
        {
            RenderWing(right, 0, 3, "margin-top: -4em; z-index: 30; transform: rotate(10deg); ", "110px", false, "#0d6efd");
            RenderWing(right, 1, 4, "margin-top:-4em;margin-left:0.5em;z-index:20;", null, false, "#6610f2");
            RenderWing(right, 2, 5, "margin-top: -2em;margin-left:0em; z-index: 10; transform: rotate(40deg);", "50px", false, "#e83e8c");
        }));
        builder.CloseComponent();
    }

    private void RenderWing(RenderTreeBuilder builder, int sequence, int index, string style, string? height, bool reverse, string shadowColor)
    {
        // The region gives each wing its own sequence-number space, so the fixed numbers 0 to 7
        // below do not clash between wings in the same parent fragment.
        builder.OpenRegion(sequence);
        builder.OpenComponent<IrisWing>(0);
        // Idle wings are dimmed; any wing set to Wave is drawn at full opacity.
        builder.AddComponentParameter(1, "Class", Animations[index] == Animation.False ? "opacity-25" : "opacity-100");
        builder.AddComponentParameter(2, "Animation", Animations[index]);
        builder.AddComponentParameter(3, "Style", style);
        // Wings given no height leave IrisWing's Height parameter unset.
        if (height is not null)
        {
            builder.AddComponentParameter(4, "Height", height);
        }
        builder.AddComponentParameter(5, "Width", "65px");
        // Only the left-hand wings pass Reverse.
        if (reverse)
        {
            builder.AddComponentParameter(6, "Reverse", true);
        }
        builder.AddComponentParameter(7, "ShadowColor", shadowColor);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderCore(RenderTreeBuilder builder, int sequence, string style, string size)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSkeleton>(0);
        builder.AddComponentParameter(1, "Animation", Animation.False);
        builder.AddComponentParameter(2, "Class", "bg-black");
        builder.AddComponentParameter(3, "Style", style);
        builder.AddComponentParameter(4, "SkeletonType", SkeletonType.Circle);
        builder.AddComponentParameter(5, "Height", size);
        builder.AddComponentParameter(6, "Width", size);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        _cts = new CancellationTokenSource();
        // Not awaited, so initialization completes while the loop keeps running until the token is
        // cancelled.
        LoopAnimations(_cts.Token);
        await base.OnInitializedAsync();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Relies on OnInitializedAsync having already created _cts.
            _cts!.Cancel();
        }
    }
    
    private async void LoopAnimations(CancellationToken token)
    {
        while (true)
        {
            // Cancellation makes a pending Task.Delay throw TaskCanceledException, which is caught
            // below; the next pass then sees the cancelled token and leaves the loop.
            try
            {
                if (token.IsCancellationRequested) break;
                
                // Wraps around after the last wing, index 5.
                if (_counter >= 6)
                {
                    _counter = 0;
                    StateHasChanged();
                }
                StateHasChanged();
                Animations[_counter] = Animation.Wave;
                StateHasChanged();
                await Task.Delay(100, token);

                // Lights the next wing before dimming the current one, so two wings overlap for 25
                // ms; from index 5 the next wing is 0. Example: with _counter at 2, wing 2 lights,
                // after 100 ms wing 3 lights, after 25 ms wing 2 goes dark and _counter becomes 3.
                Animations[_counter >= 5 ? 0 : _counter + 1] = Animation.Wave;
                StateHasChanged();
                await Task.Delay(25, token);

                Animations[_counter] = Animation.False;
                StateHasChanged();
                _counter++;
            }
            catch (TaskCanceledException) {}
        }
    }
}
