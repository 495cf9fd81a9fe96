/*
 * Shows a MudBlazor linear progress bar that counts down from 100 to 0 over Duration milliseconds,
 * one step every 100 ms. OnInitializedAsync runs the whole loop and re-renders with
 * StateHasChanged at each step. Dispose sets a flag that the loop checks, so the countdown stops
 * after teardown.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
namespace Iris.Components.Shared.Loaders;

#pragma warning disable 1591

public class ProgressCountdown : ComponentBase, IDisposable
{
    /// <summary>
    /// The loop checks this flag only at the top of each step, so disposal is noticed after the
    /// current 100 ms delay finishes.
    /// </summary>
    private bool _disposed;
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudProgressLinear>(0);
        __builder.AddComponentParameter(1, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(Color));
        __builder.AddComponentParameter(2, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<double>(Value));
        __builder.AddComponentParameter(3, "Rounded", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Rounded));
        __builder.AddComponentParameter(4, "Striped", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Striped));
        __builder.CloseComponent();
    }
    [global::Microsoft.AspNetCore.Components.ParameterAttribute]
    public bool Striped { get; set; }

    /// <summary>
    /// Duration is read once, at initialization. Changing it later does not restart or retime a
    /// running countdown.
    /// </summary>
    [Parameter]
    public int Duration { get; set; } = 5000;

    [Parameter]
    public MudBlazor.Color Color { get; set; } = MudBlazor.Color.Primary;

    [Parameter]
    public bool Rounded { get; set; } = true;

    int Value { get; set; } = 100;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await StartCountdownAsync(Duration);
    }

    private async Task StartCountdownAsync(int durationInMilliseconds)
    {
        int interval = 100;
        // Integer division drops the remainder. For example, 5000 gives 50 steps and 250 gives 2,
        // while any value under 100 skips the loop, so the bar goes straight to 0.
        int totalIntervals = durationInMilliseconds / interval;

        for (int i = 0; i < totalIntervals; i++)
        {
            if (_disposed)
                return;

            // With 50 steps, i=0 gives 100, i=25 gives 50 and i=49 gives 2. The loop never reaches
            // 0 on its own, so the value is set to 0 after it.
            Value = 100 - (int)(i / (float)totalIntervals * 100);
            StateHasChanged();
            await Task.Delay(interval);
        }
        Value = 0;
        StateHasChanged();
    }

    public void Dispose()
    {
        _disposed = true;
    }
}
