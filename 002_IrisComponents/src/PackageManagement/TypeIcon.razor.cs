/*
 * Chooses an icon string for a type: a recognized kind wins, otherwise the type name is matched
 * against fixed names, with a trailing bracket pair meaning array and unknown names falling back
 * to the object icon.
 */
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.PackageManagement;

public partial class TypeIcon : ComponentBase
{
    [Parameter] public string Type { get; set; }
    [Parameter] public TypeKind? Kind { get; set; }
    [Parameter] public Size Size { get; set; }

    private string GetIcon()
    {
        // A null Kind, or any kind other than Enum, Array or Class, falls through to the name
        // lookup.
        if (Kind != null)
        {
            return Kind switch
            {
                TypeKind.Enum => IrisIcons.Types.Enum,
                TypeKind.Array => IrisIcons.Types.Array,
                TypeKind.Class => IrisIcons.Types.Object,
                _ => GetIconByTypeName()
            };
        }

        return GetIconByTypeName();
    }

    private string GetIconByTypeName()
    {
        // Null, empty or whitespace names get the none icon, not the object fallback.
        if (string.IsNullOrWhiteSpace(Type))
        {
            return IrisIcons.Types.None;
        }

        // Checked before the switch so any element type counts, e.g. "Int32[]" yields the array
        // icon rather than the number icon.
        if (Type.EndsWith("[]"))
        {
            return IrisIcons.Types.Array;
        }
        
        // Matching is exact and case-sensitive, so "string" falls to the default object icon.
        return Type switch
        {
            "String" => IrisIcons.Types.String,
            "Number" => IrisIcons.Types.Number,
            "Single" => IrisIcons.Types.Number,
            "Float" => IrisIcons.Types.Number,
            "Double" => IrisIcons.Types.Number,
            "Decimal" => IrisIcons.Types.Number,
            "Int16" => IrisIcons.Types.Number,
            "Int32" => IrisIcons.Types.Number,
            "Int64" => IrisIcons.Types.Number,
            "Date" => IrisIcons.Types.Date,
            "DateOnly" => IrisIcons.Types.Date,
            "DateTime" => IrisIcons.Types.Date,
            "DateTimeOffset" => IrisIcons.Types.Date,
            "Boolean" => IrisIcons.Types.Boolean,
            "Object" => IrisIcons.Types.Object,
            "Array" => IrisIcons.Types.Array,
            "Guid" => IrisIcons.Types.Key,
            _ => IrisIcons.Types.Object
        };
    }
}
