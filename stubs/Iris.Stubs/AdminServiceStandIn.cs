// Stands in for the Iris server's admin endpoint: it receives the bug reports (kept in memory).
using System.Collections.Concurrent;
using Iris.Components.Admin;
using Iris.Contracts.Admin;

namespace Iris.Stubs;

public class AdminServiceStandIn : IAdminService
{
    public ConcurrentQueue<(BugType BugType, string Message, DateTime Received)> Reports { get; } = new();

    public Task<bool> SubmitBugReportAsync(BugType bugType, string message)
    {
        Reports.Enqueue((bugType, message, DateTime.UtcNow));
        return Task.FromResult(true);
    }
}
