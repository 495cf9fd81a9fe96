namespace Iris.Contracts.Results;

/// <summary>Outcome of a server call: a Success carries the value, a Failure only its message.</summary>
public abstract class Result<T>(T? value, string? message)
{
    public T? Value { get; } = value;
    public string? Message { get; } = message;
    public bool Error => this is Failure<T>;
}

public class Success<T>(T value, string message = "") : Result<T>(value, message);

public class Failure<T>(string message) : Result<T>(default, message);
