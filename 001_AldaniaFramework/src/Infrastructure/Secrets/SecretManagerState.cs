/*
 * Tracks which secret managers exist, which one is active and the secrets last listed from it, and
 * raises StateChanged whenever any of these changes. Managers join through RegisterManager. A
 * saved choice is applied with RestoreActiveManager, while SetActiveManagerAsync also writes the
 * choice into SecretManagerSettings and notifies the settings provider. Capabilities are found by
 * interface: listing and searching need ISecretSearcher, writing needs ISecretWriter.
 */
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Secrets;

/// <summary>
/// The registered secret managers, the active one (the first registered until the settings name
/// another) and the secrets last loaded from it.
/// </summary>
public class SecretManagerState( SecretManagerSettings settings, ISettingsProvider settingsProvider )
{
	private readonly List<ISecretManager> _managers = new();

	public event EventHandler? StateChanged;

	public IReadOnlyCollection<Secret> Secrets { get; private set; } = [];
	public ISecretManager? CurrentManager { get; private set; }
	public IReadOnlyCollection<ISecretManager> AvailableManagers => _managers;
	public bool IsAvailable => _managers.Count > 0;
	public bool HasActiveManager => CurrentManager != null;

	/// <summary>
	/// With no argument these test the active manager; when none is active both return false.
	/// </summary>
	public bool CanSearch( ISecretManager? manager = null ) => ( manager ?? CurrentManager ) is ISecretSearcher;
	public bool CanWrite( ISecretManager? manager = null ) => ( manager ?? CurrentManager ) is ISecretWriter;

	public void RegisterManager( ISecretManager manager )
	{
		_managers.Add( manager );
		// Only the first registration becomes active; later ones just join the list.
		CurrentManager ??= manager;
		StateChanged?.Invoke( this, EventArgs.Empty );
	}

	/// <summary>Makes the named manager active; a name no registered manager has changes nothing.</summary>
	public void RestoreActiveManager( string? name )
	{
		// Names match exactly and case-sensitively, and the first manager with that name wins.
		// Choosing the manager that is already active raises no event.
		if ( _managers.FirstOrDefault( m => m.Name == name ) is not { } manager || manager == CurrentManager ) return;
		CurrentManager = manager;
		StateChanged?.Invoke( this, EventArgs.Empty );
	}

	/// <summary>Makes the named manager active and keeps the choice in the settings.</summary>
	public async Task SetActiveManagerAsync( string name )
	{
		RestoreActiveManager( name );
		// Written even when the name matched nothing, so the settings then keep the current
		// manager's name, or null.
		settings.ActiveManagerName = CurrentManager?.Name;
		await settingsProvider.NotifySettingsChangedAsync( settings );
	}

	public void ClearSecrets()
	{
		Secrets = [];
		StateChanged?.Invoke( this, EventArgs.Empty );
	}

	public async Task<SecretOperationResult> RefreshSecretsAsync()
	{
		if ( CurrentManager is not ISecretSearcher searcher )
			return SecretOperationResult.Fail( SecretOperationErrorKind.NotSupported, "This manager does not support listing secrets." );
		// A null term is how the full list is fetched. On failure Secrets keeps its previous
		// contents and no event fires.
		var result = await searcher.SearchSecretsAsync( null );
		if ( result.Success )
		{
			Secrets = result.Value!;
			StateChanged?.Invoke( this, EventArgs.Empty );
		}
		return result;
	}

	public async Task<SecretOperationResult<Secret>> GetSecretAsync( string key ) => CurrentManager is null
		? SecretOperationResult<Secret>.Fail( SecretOperationErrorKind.NotSupported, "No secret manager is active." )
		: await CurrentManager.GetSecretAsync( key );

	/// <summary>
	/// Missing search support and failed searches both give an empty result, the same as a search
	/// with no matches.
	/// </summary>
	public async Task<IEnumerable<Secret>> SearchSecretsAsync( string term ) =>
		CurrentManager is ISecretSearcher searcher && await searcher.SearchSecretsAsync( term ) is { Success: true } result ? result.Value! : [];
}
