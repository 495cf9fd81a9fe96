/*
 * Renders a type's properties as a dense list inside an outlined paper. Each row shows a TypeIcon,
 * the property name and, pushed to the right, a chip with the type name. Class-kind properties
 * with children get one indented nested list of child rows. Enum-kind properties get a caption
 * listing their values. Child rows are drawn with the row helper only, so nesting stops at one
 * level.
 */
using System.Collections.Generic;
using Iris.Contracts.Assemblies.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.PackageManagement;

public class TypePropertyList: ComponentBase
{
    [Parameter]
    public TypeData? Data { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Outlined", true);
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Class", "pa-4 m-2");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudList<PropertyData>>(0);
            paper.AddComponentParameter(1, "Dense", true);
            paper.AddComponentParameter(2, "ChildContent", (RenderFragment)(list =>
            {
                // A null Data or null Properties falls back to an empty list, so the paper and an
                // empty list still render.
                foreach (var prop in Data?.Properties ?? new List<PropertyData>())
                {
                    list.OpenComponent<MudListItem<PropertyData>>(0);
                    // C# gives each foreach iteration a fresh prop, so every deferred fragment
                    // renders its own property rather than the last one.
                    list.AddComponentParameter(1, "ChildContent", (RenderFragment)(item => RenderProperty(item, prop)));
                    list.CloseComponent();
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderProperty(RenderTreeBuilder builder, PropertyData prop)
    {
        RenderPropertyRow(builder, prop);

        // A property with children but another Kind shows only its row; Children must be non-null
        // and non-empty as well.
        if (prop.Children is { Count: > 0 } && prop.Kind == TypeKind.Class)
        {
            // Sequence numbers 10 and 20 differ from the row's 0, so these optional blocks keep
            // stable identities when they appear or disappear.
            builder.OpenComponent<MudList<PropertyData>>(10);
            builder.AddComponentParameter(11, "Dense", true);
            builder.AddComponentParameter(12, "Class", "ml-6");
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var child in prop.Children)
                {
                    list.OpenComponent<MudListItem<PropertyData>>(0);
                    list.AddComponentParameter(1, "ChildContent", (RenderFragment)(item => RenderPropertyRow(item, child)));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        if (prop.Kind == TypeKind.Enum && prop.EnumValues is { Count: > 0 })
        {
            builder.OpenComponent<MudText>(20);
            builder.AddComponentParameter(21, "Typo", Typo.caption);
            builder.AddComponentParameter(22, "Class", "ml-10 mt-1");
            builder.AddComponentParameter(23, "Style", "color: var(--mud-palette-text-secondary);");
            builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(0, "Values: ");
                // For EnumValues "Red" and "Green" the caption reads "Values: Red, Green".
                text.AddContent(1, string.Join(", ", prop.EnumValues));
            }));
            builder.CloseComponent();
        }
    }

    private static void RenderPropertyRow(RenderTreeBuilder builder, PropertyData property)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<TypeIcon>(0);
            // TypeName feeds both the icon here and the chip below, with Kind letting the icon
            // tell classes, enums and others apart.
            stack.AddComponentParameter(1, "Type", property.TypeName);
            stack.AddComponentParameter(2, "Kind", property.Kind);
            stack.CloseComponent();

            stack.OpenComponent<MudText>(3);
            stack.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, property.Name)));
            stack.CloseComponent();

            // MudSpacer takes up the free space in the row, pushing the chip to the right edge.
            stack.OpenComponent<MudSpacer>(5);
            stack.CloseComponent();

            stack.OpenComponent<MudChip<PropertyData>>(6);
            stack.AddComponentParameter(7, "Variant", Variant.Text);
            stack.AddComponentParameter(8, "Size", Size.Small);
            stack.AddComponentParameter(9, "Color", Color.Info);
            stack.AddComponentParameter(10, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, property.TypeName)));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
