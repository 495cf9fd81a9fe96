// Stands in for the Iris server's package store: it keeps each uploaded .dll under the user's
// application-data folder and reads its public types and properties without running it.
using System.Reflection;
using System.Runtime.InteropServices;
using Iris.Components.PackageManagement;
using Iris.Contracts.Assemblies.Models;
using Iris.Contracts.Results;

namespace Iris.Stubs;

public class PackageServiceStub : IPackageService
{
    public static readonly string Folder =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Iris", "Packages");

    public Task<List<AssemblyData>> GetLoadedAssembliesAsync() => Task.FromResult(
        Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.dll").Order().Select(Read).ToList() : new List<AssemblyData>());

    public Task<Result<AssemblyData>> UploadAssemblyAsync(string filePath)
    {
        try
        {
            var data = Read(filePath);
            Directory.CreateDirectory(Folder);
            File.Copy(filePath, Path.Combine(Folder, Path.GetFileName(filePath)), true);
            return Task.FromResult<Result<AssemblyData>>(new Success<AssemblyData>(data, ""));
        }
        catch (Exception)
        {
            // A file that can't be read as an assembly is refused without a text of its own: the
            // program shows its own message for a failed upload.
            return Task.FromResult<Result<AssemblyData>>(new Failure<AssemblyData>(""));
        }
    }

    private static AssemblyData Read(string path)
    {
        var paths = Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll")
            .Concat(Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.dll") : []).Append(path);
        using var context = new MetadataLoadContext(new PathAssemblyResolver(paths));
        var assembly = context.LoadFromAssemblyPath(Path.GetFullPath(path));
        var name = assembly.GetName();
        return new AssemblyData
        {
            Name = name.Name!,
            Version = name.Version?.ToString() ?? "",
            ExportedTypes = assembly.GetExportedTypes().Select(t => new TypeData
                { Name = t.Name, FullyQualifiedName = t.FullName!, Properties = Properties(t, []) }).ToList()
        };
    }

    // path holds the types being expanded, so a type that contains itself stops there.
    private static List<PropertyData> Properties(Type type, HashSet<Type> path) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => Property(p.Name, p.PropertyType, [..path, type])).ToList();

    private static PropertyData Property(string name, Type type, HashSet<Type> path)
    {
        if (type.IsGenericType && type.GetGenericTypeDefinition().FullName == "System.Nullable`1")
            type = type.GetGenericArguments()[0];
        var property = new PropertyData { Name = name, TypeName = TypeName(type), Kind = TypeKind.Regular };
        if (type.IsEnum)
        {
            property.Kind = TypeKind.Enum;
            property.EnumValues = type.GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => f.Name).ToList();
        }
        else if (type.IsArray || type.FullName != "System.String"
                 && type.GetInterfaces().Any(i => i.FullName == "System.Collections.IEnumerable"))
        {
            var items = type.IsArray ? [type.GetElementType()!] : type.GetGenericArguments();
            property.Kind = TypeKind.Array;
            property.GenericArguments = items.Select(TypeName).ToList();
            type = items.LastOrDefault() ?? type;
        }
        else if (IsClass(type))
            property.Kind = TypeKind.Class;
        if (property.Kind != TypeKind.Enum && IsClass(type) && !path.Contains(type))
            property.Children = Properties(type, path);
        return property;
    }

    // Types of the runtime (string, Guid, DateTime, ...) count as single values.
    private static bool IsClass(Type type) =>
        !type.IsPrimitive && !type.IsEnum && type.Namespace?.StartsWith("System") != true;

    private static string TypeName(Type type) => type.IsGenericType
        ? $"{type.Name.Split('`')[0]}<{string.Join(", ", type.GetGenericArguments().Select(TypeName))}>"
        : type.Name;
}
