// Stands in for the Iris server's history endpoint (IHistoryService): pages of the records that IrisServer keeps, newest first.
using Iris.Components.History;
using Iris.Contracts.Audit.Models;

namespace Iris.Stubs;

public class StandInHistoryService(IrisServer server) : IHistoryService
{
    public Task<List<AuditRecord>> GetUserHistoryAsync(int page, int pageSize)
    {
        lock (server) return Task.FromResult(server.History.Skip((page - 1) * pageSize).Take(pageSize).ToList());
    }
}
