/*
 * Runs a background loop that moves a pulse through six animation slots until the component is
 * disposed. Each pass pulses the current slot, and 2850 ms later the next one. After 75 ms of
 * overlap it clears the current slot and advances, re-rendering after each change. Disposal
 * cancels the token that stops the loop.
 */
using MudBlazor;

namespace Iris.Components.Shared.Loaders;

public partial class AnimatedIrisWingLoader : IDisposable
{
    private int counter = 0;

    private CancellationTokenSource? cts;

    protected override async Task OnInitializedAsync()
    {
        cts = new CancellationTokenSource();

        // The call is not awaited, so initialization finishes while the loop keeps running.
        LoopAnimations(cts.Token);

        await Task.CompletedTask;
    }

    private List<Animation> Animations = new(6)
    {
        Animation.False, Animation.False, Animation.False, Animation.False, Animation.False, Animation.False
    };

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The loop checks the token only at the top of a pass, because the delays do not take
            // it, so it may run up to about 2925 ms more.
            cts!.Cancel();
        }
    }

    private async void LoopAnimations(CancellationToken token)
    {
        while (true)
        {
            if (token.IsCancellationRequested)
                break;

            if (counter >= 6)
            {
                counter = 0;
                StateHasChanged();
            }

            StateHasChanged();

            Animations[counter] = Animation.Pulse;

            StateHasChanged();

            await Task.Delay(2850);

            // The next slot wraps around, so when the counter is 5 it pulses slot 0.
            Animations[counter >= 5 ? 0 : counter + 1] = Animation.Pulse;

            StateHasChanged();

            await Task.Delay(75);

            Animations[counter] = Animation.False;
            StateHasChanged();
            counter = counter + 1;
        }
    }
}
