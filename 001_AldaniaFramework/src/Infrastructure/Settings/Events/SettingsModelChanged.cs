using Aldania.Framework.Infrastructure.MessageBus;

namespace Aldania.Framework.Infrastructure.Settings.Events;

/// <summary>
/// Published when settings were loaded or changed. It is always sent as SettingsModelChanged&lt;T&gt;
/// of the model's own type, which consumers of this base type receive too.
/// </summary>
public class SettingsModelChanged( SettingsBase settings )
{
	public SettingsBase Settings { get; } = settings;

	internal static Task PublishAsync( IMessageBus bus, SettingsBase settings ) =>
		( (SettingsModelChanged) Activator.CreateInstance( typeof( SettingsModelChanged<> ).MakeGenericType( settings.GetType() ), settings )! ).PublishAsync( bus );

	private protected virtual Task PublishAsync( IMessageBus bus ) => bus.PublishAsync( this );
}

public class SettingsModelChanged<T>( T settings ) : SettingsModelChanged( settings ) where T : SettingsBase
{
	public new T Settings => (T) base.Settings;

	private protected override Task PublishAsync( IMessageBus bus ) => bus.PublishAsync( this );
}
