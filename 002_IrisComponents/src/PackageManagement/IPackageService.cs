using Iris.Contracts.Assemblies.Models;
using Iris.Contracts.Results;

namespace Iris.Components.PackageManagement;

/// <summary>The Iris server's package store: uploaded assemblies and the types read from them.</summary>
public interface IPackageService
{
    Task<List<AssemblyData>> GetLoadedAssembliesAsync();
    Task<Result<AssemblyData>> UploadAssemblyAsync(string filePath);
}
