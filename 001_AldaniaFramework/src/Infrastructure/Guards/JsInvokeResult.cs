using Microsoft.JSInterop;

namespace Aldania.Framework.Infrastructure.Guards;

/// <summary>
/// Result of a void JS invoke with error context.
/// </summary>
public readonly record struct JsInvokeResult(
    JsInvokeStatus Status,
    JSException? Exception = null)
{
    /// <summary>True if the operation succeeded.</summary>
    public bool Success => Status == JsInvokeStatus.Success;
}

/// <summary>
/// Result of a JS invoke with return value and error context.
/// </summary>
public readonly record struct JsInvokeResult<T>(
    JsInvokeStatus Status,
    T? Value = default,
    JSException? Exception = null)
{
    /// <summary>True if the operation succeeded.</summary>
    public bool Success => Status == JsInvokeStatus.Success;
}
