using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Infrastructure.MessageBus;

/// <summary>
/// Base class for Razor components that need to consume messages from the message bus.
/// Automatically subscribes on init and unsubscribes on dispose.
/// </summary>
/// <typeparam name="TMessage">The type of message to consume.</typeparam>
/// <remarks>
/// Subscriptions from ComponentConsumer do not participate in the handler timeout mechanism.
/// Consume() runs synchronously on the UI thread without fire-and-forget or timeout tracking.
/// This is safe for simple UI updates but avoid long-running operations.
/// </remarks>
public abstract class ComponentConsumer<TMessage> : ComponentBase, IConsumer<TMessage>, IDisposable, IAsyncDisposable
    where TMessage : class
{
    /// <summary>
    /// The message bus instance, injected by Blazor DI.
    /// </summary>
    [Inject]
    protected IMessageBus MessageBus { get; set; } = null!;

    private bool _disposed;

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // If Subscribe throws partway, Unsubscribe removes any partial registration before the
        // exception propagates.
        try
        {
            MessageBus.Subscribe<TMessage>(this);
        }
        catch
        {
            MessageBus.Unsubscribe<TMessage>(this);
            throw;
        }
    }

    /// <summary>
    /// Handles the message on the UI thread.
    /// </summary>
    /// <param name="message">The message to consume.</param>
    public Task Consume(TMessage message) => InvokeAsync(() => Consume(message, CancellationToken.None));

    /// <summary>
    /// Performs the actual message handling. Runs on the UI thread.
    /// </summary>
    /// <param name="message">The message to consume.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    protected abstract Task Consume(TMessage message, CancellationToken cancellationToken);

    /// <inheritdoc />
    public void Dispose()
    {
        // The flag makes Unsubscribe run once even when both Dispose and DisposeAsync are called.
        if (_disposed) return;
        _disposed = true;
        MessageBus.Unsubscribe<TMessage>(this);
        GC.SuppressFinalize(this);
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        if (_disposed) return;
        _disposed = true;
        // Unsubscribing first means derived cleanup runs after this instance has left the bus.
        MessageBus.Unsubscribe<TMessage>(this);
        await DisposeAsyncCore();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Override to perform additional async cleanup when the component is disposed.
    /// </summary>
    protected virtual ValueTask DisposeAsyncCore() => ValueTask.CompletedTask;
}
