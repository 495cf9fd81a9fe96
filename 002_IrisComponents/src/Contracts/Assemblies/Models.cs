namespace Iris.Contracts.Assemblies.Models;

/// <summary>An uploaded package: its name, version and public types.</summary>
public class AssemblyData
{
    public string Name { get; set; } = "";
    public string Version { get; set; } = "";
    public List<TypeData>? ExportedTypes { get; set; }
}

public class TypeData
{
    public string Name { get; set; } = "";
    public string FullyQualifiedName { get; set; } = "";
    public List<PropertyData>? Properties { get; set; }
}

/// <summary>A property; Children hold a nested class's properties (for an Array, its item's).</summary>
public class PropertyData
{
    public string Name { get; set; } = "";
    public string TypeName { get; set; } = "";
    public TypeKind Kind { get; set; }
    public List<PropertyData>? Children { get; set; }
    public List<string>? EnumValues { get; set; }
    public List<string>? GenericArguments { get; set; }
}

/// <summary>Regular: a single value (string, number, date...); Class: a nested object.</summary>
public enum TypeKind { Regular, Class, Array, Enum }
