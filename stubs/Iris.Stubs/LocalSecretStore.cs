// Stands in for an outside secret store (a vault server): it keeps the secrets added to it in a
// JSON file under the user's application-data folder (Iris/secrets.json), on this machine only.
using System.Text.Json;
using Aldania.Framework.Infrastructure.Secrets;

namespace Iris.Stubs;

/// <summary>
/// Every operation rereads the whole JSON file, and a missing file reads as no secrets;
/// SetSecretAsync rewrites the file whole under a lock on the instance, and a blank search term
/// returns every secret.
/// </summary>
public class LocalSecretStore(string? filePath = null) : ISecretManager, ISecretSearcher, ISecretWriter
{
    private readonly string _path = filePath ??
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Iris", "secrets.json");

    public string Name => "Local Secret Store";

    public Task<SecretOperationResult> TestConnectionAsync()
    {
        try
        {
            Read();
            return Task.FromResult(SecretOperationResult.Ok());
        }
        catch (Exception e)
        {
            return Task.FromResult(SecretOperationResult.Fail(SecretOperationErrorKind.ConnectionFailed, e.Message));
        }
    }

    public Task<SecretOperationResult<Secret>> GetSecretAsync(string key) => Task.FromResult(Read().TryGetValue(key, out var value)
        ? SecretOperationResult<Secret>.Ok(new Secret(key, value)) : SecretOperationResult<Secret>.Fail(SecretOperationErrorKind.NotFound));

    public Task<SecretOperationResult<IReadOnlyCollection<Secret>>> SearchSecretsAsync(string? term) => Task.FromResult(
        SecretOperationResult<IReadOnlyCollection<Secret>>.Ok(Read()
            .Where(s => string.IsNullOrWhiteSpace(term) || s.Key.Contains(term.Trim(), StringComparison.OrdinalIgnoreCase))
            .Select(s => new Secret(s.Key, s.Value)).ToList()));

    public Task<SecretOperationResult> SetSecretAsync(string key, string value)
    {
        lock (this)
        {
            var secrets = Read();
            secrets[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path, JsonSerializer.Serialize(secrets));
        }
        return Task.FromResult(SecretOperationResult.Ok());
    }

    private SortedDictionary<string, string> Read()
    {
        lock (this) return File.Exists(_path) ? JsonSerializer.Deserialize<SortedDictionary<string, string>>(File.ReadAllText(_path))! : new();
    }
}
