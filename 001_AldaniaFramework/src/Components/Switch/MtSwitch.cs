using MudBlazor;

namespace Aldania.Framework.Components.Switch;

/// <summary>MudSwitch under the framework's name.</summary>
public class MtSwitch<T> : MudSwitch<T>
{
}
