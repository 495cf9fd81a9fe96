using MudBlazor;

namespace Aldania.Framework.Components.Input;

/// <summary>MudTextField under the framework's name.</summary>
public class MtTextField<T> : MudTextField<T>
{
}
