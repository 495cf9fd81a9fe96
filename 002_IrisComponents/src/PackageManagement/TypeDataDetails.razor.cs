/*
 * Turns a type's properties into a JSON string, recomputed from the Data parameter each time the
 * private property is read.
 */
using System.Text.Json;
using Iris.Components.Theme;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Iris.Components.PackageManagement;

public partial class TypeDataDetails : ComponentBase
{
    [Parameter] public TypeData? Data { get; set; }
    private string _json => ConvertPropertiesToJson(Data);

    private string ConvertPropertiesToJson(TypeData? d)
    {
        // Null Data or null Properties gives an empty string instead of serializing.
        if (d?.Properties == null)
        {
            return "";
        }
        return JsonSerializer.Serialize(d.Properties);
    }
}
