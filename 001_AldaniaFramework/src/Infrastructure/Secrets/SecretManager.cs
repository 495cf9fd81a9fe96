namespace Aldania.Framework.Infrastructure.Secrets;

/// <summary>A store of secrets (a vault): tested, and read by key.</summary>
public interface ISecretManager
{
	string Name { get; }
	Task<SecretOperationResult> TestConnectionAsync();
	Task<SecretOperationResult<Secret>> GetSecretAsync( string key );
}

/// <summary>A store that can list its secrets; a blank term lists them all.</summary>
public interface ISecretSearcher
{
	Task<SecretOperationResult<IReadOnlyCollection<Secret>>> SearchSecretsAsync( string? term );
}

/// <summary>A store that can keep a new secret.</summary>
public interface ISecretWriter
{
	Task<SecretOperationResult> SetSecretAsync( string key, string value );
}

public record Secret( string Key, string? Value, string? Name = null, string? Description = null, string? Category = null, string[]? Tags = null );

public enum SecretOperationErrorKind { NotFound, AccessDenied, ConnectionFailed, NotSupported, InvalidKey }

public record SecretOperationResult( bool Success, string? ErrorMessage = null, SecretOperationErrorKind? ErrorKind = null )
{
	public static SecretOperationResult Ok() => new( true );
	public static SecretOperationResult Fail( SecretOperationErrorKind kind, string message ) => new( false, message, kind );
}

public record SecretOperationResult<T>( bool Success, T? Value, string? ErrorMessage = null, SecretOperationErrorKind? ErrorKind = null ) : SecretOperationResult( Success, ErrorMessage, ErrorKind )
{
	public static SecretOperationResult<T> Ok( T value ) => new( true, value );
	public static new SecretOperationResult<T> Fail( SecretOperationErrorKind kind, string? message = null ) => new( false, default, message, kind );
}
