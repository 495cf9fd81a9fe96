/*
 * Declares the service contract for submitting a bug report that carries a bug category.
 */
using Iris.Contracts.Admin;

namespace Iris.Components.Admin;

public interface IAdminService
{
    Task<bool> SubmitBugReportAsync(BugType bugType, string message);
}
