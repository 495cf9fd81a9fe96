/*
 * A text field whose value can be typed or filled from a secret picked in a popover. The Value
 * parameter is copied into _value on init and whenever it changes from outside, and typed edits
 * and secret picks write _value and raise ValueChanged. The optional SecretManagerState is
 * subscribed to on init so its changes re-render the field, and unsubscribed in Dispose. Without
 * it, search returns an empty list and picks do nothing. A pick fetches the secret's value by key
 * before the field is filled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Infrastructure.Secrets;

namespace Aldania.Framework.Components.Secrets;

public partial class SecretFillableText : MudComponentBase, IDisposable
{
    [Inject] private SecretManagerState? SecretManagerState { get; set; }

    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    // MudComponentBase already captures the unmatched attributes (UserAttributes); a second capture throws.
    private Dictionary<string, object?>? AdditionalAttributes => UserAttributes;

    private string? _value;
    private Secret? _selectedSecret;
    private bool _popoverOpen;

    protected override void OnInitialized()
    {
        _value = Value;
        if (SecretManagerState != null)
        {
            SecretManagerState.StateChanged += OnStateChanged;
        }
    }

    protected override void OnParametersSet()
    {
        // Sync local state when parameter changes from external source
        if (Value != _value)
        {
            _value = Value;
        }
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        // InvokeAsync runs StateHasChanged on the component's dispatcher, as Blazor requires when
        // the event is raised outside it.
        InvokeAsync(StateHasChanged);
    }

    private async Task OnValueChanged(string? newValue)
    {
        _value = newValue;
        await ValueChanged.InvokeAsync(newValue);
    }

    private void TogglePopover()
    {
        _popoverOpen = !_popoverOpen;
    }

    private async Task<IEnumerable<Secret>> SearchSecrets(string? value, CancellationToken token)
    {
        if (SecretManagerState == null)
            return Array.Empty<Secret>();

        // An empty or whitespace query lists every known secret instead of running a search.
        if (string.IsNullOrWhiteSpace(value))
        {
            return SecretManagerState.Secrets;
        }

        return await SecretManagerState.SearchSecretsAsync(value);
    }

    private async Task OnSecretSelected(Secret? secret)
    {
        if (secret == null || SecretManagerState == null) return;

        // Get the actual secret value
        var result = await SecretManagerState.GetSecretAsync(secret.Key);
        // If the fetch fails or yields no value, nothing changes and the popover stays open.
        if (result.Success && result.Value != null)
        {
            _selectedSecret = result.Value;
            _value = result.Value.Value;
            await ValueChanged.InvokeAsync(_value);
            _popoverOpen = false;
            // Requests a re-render so the new text and the closed popover appear.
            StateHasChanged();
        }
    }

    private Dictionary<string, object> GetTextFieldAttributes()
    {
        // Copies into a new dictionary, so callers can change the result without altering
        // UserAttributes; with no attributes the result is empty.
        var attributes = new Dictionary<string, object>();
        
        // Add any additional attributes passed in
        if (AdditionalAttributes != null)
        {
            foreach (var attr in AdditionalAttributes)
            {
                attributes[attr.Key] = attr.Value;
            }
        }

        return attributes;
    }

    public void Dispose()
    {
        if (SecretManagerState != null)
        {
            // Unsubscribing stops the shared state from calling back into a disposed component.
            SecretManagerState.StateChanged -= OnStateChanged;
        }
    }
}
