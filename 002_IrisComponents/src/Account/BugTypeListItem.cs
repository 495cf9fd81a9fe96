/*
 * Renders one bug type as a horizontal row: an icon and color chosen from its severity, then its
 * name, then its description in secondary text. The severity dialog uses it as the content of each
 * select option.
 */
using Iris.Contracts.Admin;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Account;

public class BugTypeListItem : ComponentBase
{
    [Parameter] public BugType BugType { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Maps severity to an icon and color. For example, Severity 1 gives the warning triangle
        // in Warning color. Any value outside 0–2, such as 3, falls to the radioactive icon in
        // Tertiary.
        var (icon, color) = BugType.Severity switch
        {
            0 => ("bi bi-info-circle mb-2", Color.Info),
            1 => ("bi bi-exclamation-triangle mb-2", Color.Warning),
            2 => ("bi bi-exclamation-octagon mb-2", Color.Error),
            _ => ("bi bi-radioactive mb-2", Color.Tertiary)
        };

        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.AddComponentParameter(2, "Color", color);
        builder.CloseComponent();

        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.subtitle1);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, BugType.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(8, "Class", "mud-text-secondary");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, BugType.Description)));
        builder.CloseComponent();
    }
}
