using Bunit;
using Iris.App;

namespace Iris.Tests;

/// <summary>A bunit context whose services come from the program's own registration method.</summary>
public abstract class AppTestContext : BunitContext, IAsyncLifetime
{
    protected AppTestContext()
    {
        Services.AddIrisApp();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    public Task InitializeAsync() => Task.CompletedTask;

    // MudBlazor's services dispose only asynchronously; xunit calls this before Dispose.
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();
}
