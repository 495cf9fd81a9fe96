/*
 * Holds the send options of the messaging page and raises StateChanged after every change made
 * through its setters. Repeat counts the extra sends, so a message goes out Repeat + 1 times in
 * total, and the two text properties summarise the options for display.
 */
namespace Iris.Components.Messaging;

/// <summary>The send options of the Messaging page: repeat, delay, framework envelope and its additional properties.</summary>
public class MessageState
{
    private readonly List<DictionaryViewModel> _additionalProperties = new();

    public event Action? StateChanged;

    public string? SelectedFramework { get; private set; }
    public IEnumerable<DictionaryViewModel> AdditionalProperties => _additionalProperties;
    /// <summary>How many times the message is sent again after the first send.</summary>
    public int Repeat { get; private set; }
    /// <summary>Seconds between two sends.</summary>
    public int Delay { get; private set; }
    /// <summary>
    /// A constant 30 that callers read; SetDelay itself stores whatever it is given.
    /// </summary>
    public int MaxDelay => 30;
    public bool Sending { get; private set; }
    /// <summary>
    /// The only setter that bypasses Change, so setting it raises no StateChanged.
    /// </summary>
    public bool SendIrisHeader { get; set; } = true;

    /// <summary>
    /// E.g. Repeat 2 gives "3 messages". With Repeat 0 both texts are null, since a delay only
    /// applies between sends.
    /// </summary>
    public string? RepeatText => Repeat > 0 ? $"{Repeat + 1} messages" : null;
    public string? DelayText => Repeat > 0 && Delay > 0 ? $"{Delay}s apart" : null;

    public void SetFramework(string? framework) => Change(() => SelectedFramework = framework);
    public void AddAdditionalProperty(DictionaryViewModel property) => Change(() => _additionalProperties.Add(property));
    public void RemoveAdditionalProperty(DictionaryViewModel property) => Change(() => _additionalProperties.Remove(property));
    public void SetRepeat(int repeat) => Change(() => Repeat = repeat);
    public void SetDelay(int delay) => Change(() => Delay = delay);
    public void SetSending(bool sending) => Change(() => Sending = sending);

    private void Change(Action change)
    {
        change();
        StateChanged?.Invoke();
    }
}

/// <summary>
/// A key and value row with an optional description, used for the additional properties.
/// </summary>
public class DictionaryViewModel
{
    public string Key { get; set; } = "";
    public string Value { get; set; } = "";
    public string? Description { get; set; }
}
