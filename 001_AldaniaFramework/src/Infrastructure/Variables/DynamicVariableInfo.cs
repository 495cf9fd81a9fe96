namespace Aldania.Framework.Infrastructure.Variables;

/// <summary>
/// Registration metadata for a dynamic variable.
/// </summary>
/// <param name="Name">Variable name</param>
/// <param name="Description">Human-readable description</param>
/// <param name="Generator">Function that produces the current value</param>
/// <param name="ExampleOutput">Example output</param>
public record DynamicVariableInfo(
    string Name,
    string Description,
    Func<string> Generator,
    string ExampleOutput
);

/// <summary>
/// Result of resolving a single variable reference.
/// </summary>
/// <param name="Success">Whether the variable was resolved successfully</param>
/// <param name="ResolvedValue">The resolved value, or an error placeholder</param>
/// <param name="ErrorMessage">Error details, null if successful</param>
/// <param name="IsSecret">Whether the resolved value is secret</param>
public record VariableResolutionResult(
    bool Success,
    string ResolvedValue,
    string? ErrorMessage = null,
    bool IsSecret = false
)
{
    /// <summary>
    /// A success always carries a null ErrorMessage. Only success results can be marked secret.
    /// </summary>
    public static VariableResolutionResult Ok(string value, bool isSecret = false) =>
        new(true, value, null, isSecret);

    /// <summary>
    /// IsSecret is always false here, and ResolvedValue holds the caller's placeholder rather than
    /// a resolved value.
    /// </summary>
    public static VariableResolutionResult Fail(string errorPlaceholder, string errorMessage) =>
        new(false, errorPlaceholder, errorMessage);
}
