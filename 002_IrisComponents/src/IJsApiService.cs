/*
 * Puts browser calls behind an interface. Copying calls navigator.clipboard.writeText through JS
 * interop and waits for it to finish.
 */
using Microsoft.JSInterop;

namespace Iris.Components;

/// <summary>Browser calls the pages make.</summary>
public interface IJsApiService
{
    Task CopyToClipboardAsync(string text);
}

public class JsApiService(IJSRuntime js) : IJsApiService
{
    public async Task CopyToClipboardAsync(string text) => await js.InvokeVoidAsync("navigator.clipboard.writeText", text);
}
