using Aldania.Framework.Infrastructure.MessageBus;
using Microsoft.AspNetCore.Components;

namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// A plugin's menu: the host renders it hidden and shows its Items in the plugin's submenu.
/// </summary>
public abstract class PluginMenu : ComponentBase
{
	public virtual string? Title => null;
	public virtual string? Icon => null;
	public virtual string? MenuListClass => null;
	public virtual string? ItemClass => null;
	public abstract IEnumerable<PluginMenuItem> Items { get; }
}

public class PluginMenuItem
{
	public string Text { get; init; } = "";
	public string? Icon { get; init; }
	public bool Disabled { get; init; }
	public Func<PluginContext, Task> OnClick { get; init; } = _ => Task.CompletedTask;
}

/// <summary>What a plugin's menu item gets to work with: the user's services and the message bus.</summary>
public class PluginContext( IServiceProvider services, IMessageBus messageBus )
{
	public IServiceProvider Services => services;
	public IMessageBus MessageBus => messageBus;
}
