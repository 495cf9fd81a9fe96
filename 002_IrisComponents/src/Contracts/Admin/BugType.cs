/*
 * Bug-report severities as a record, plus four ready-made levels from Low (0) to Critical (3).
 */
namespace Iris.Contracts.Admin;

/// <summary>A bug-report severity; Severity 0 info, 1 warning, 2 error, 3 critical.</summary>
public record BugType(string Name, string Description, int Severity)
{
    /// <summary>
    /// String conversion gives only the Name, e.g. "Medium".
    /// </summary>
    public override string ToString() => Name;
}

public static class BugSeverity
{
    public static readonly BugType Low = new("Low", "Cosmetic or minor issue", 0);
    public static readonly BugType Medium = new("Medium", "Something works wrongly, with a workaround", 1);
    public static readonly BugType High = new("High", "A feature does not work", 2);
    public static readonly BugType Critical = new("Critical", "Crash or data loss", 3);
}
