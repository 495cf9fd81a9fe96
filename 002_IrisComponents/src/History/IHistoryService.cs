using Iris.Contracts.Audit.Models;

namespace Iris.Components.History;

/// <summary>The Iris server's history of the user's actions, newest first.</summary>
public interface IHistoryService
{
    Task<List<AuditRecord>> GetUserHistoryAsync(int page, int pageSize);
}
