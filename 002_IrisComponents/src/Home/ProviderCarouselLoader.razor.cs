/*
 * Renders a fixed loading placeholder shaped like a provider card: a round logo skeleton with a
 * "Provider" label and a name bar, an "Address" label with a bar, a divider, and an endpoint icon
 * next to a small round skeleton. BuildRenderTree opens the outer stack and passes RenderBody as
 * its child content. RenderBody does the same for RenderHeader, RenderAddress and RenderEndpoints
 * with inner stacks, so each helper runs only when its parent stack renders its children. The
 * component takes no parameters and holds no state, so every render builds the same tree.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Iris.Components.Home;

public class ProviderCarouselLoader : ComponentBase
{
    /// <summary>
    /// This class is shared by every skeleton here. The endpoint skeleton appends " mt-1", giving
    /// "loading-box-shadow mt-1".
    /// </summary>
    private const string SkeletonClass = "loading-box-shadow";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are hard-coded and rise from 0 to 54 across all helpers. Blazor's diff
        // matches frames by these numbers, so each call site must keep its own fixed number, and a
        // new frame needs a new constant rather than a computed value.
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, nameof(MudStack.Spacing), 2);
        // The cast turns the static method group into a RenderFragment, which the stack invokes
        // when it renders its children.
        builder.AddAttribute(2, nameof(MudStack.ChildContent), (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private static void RenderBody(RenderTreeBuilder builder)
    {
        // Logo and provider name
        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, nameof(MudStack.Row), true);
        builder.AddAttribute(5, nameof(MudStack.ChildContent), (RenderFragment)RenderHeader);
        builder.CloseComponent();
        // These markup calls insert only a line break and indentation as text between siblings.
        // They add no visible element.
        builder.AddMarkupContent(25, "\r\n    ");

        // Address
        builder.OpenComponent<MudStack>(26);
        builder.AddComponentParameter(27, nameof(MudStack.Spacing), 1);
        builder.AddAttribute(28, nameof(MudStack.ChildContent), (RenderFragment)RenderAddress);
        builder.CloseComponent();
        builder.AddMarkupContent(39, "\r\n    ");

        builder.OpenComponent<Iris.Components.Shared.Dividers.PrimaryDivider>(40);
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\r\n    ");

        // Endpoint count
        builder.OpenComponent<MudStack>(42);
        builder.AddComponentParameter(43, nameof(MudStack.Row), true);
        // The "pl-4" class indents the endpoint row from the card's left edge.
        builder.AddComponentParameter(44, nameof(MudStack.Class), "pl-4");
        builder.AddAttribute(45, nameof(MudStack.ChildContent), (RenderFragment)RenderEndpoints);
        builder.CloseComponent();
    }

    private static void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSkeleton>(6);
        builder.AddComponentParameter(7, nameof(MudSkeleton.Class), SkeletonClass);
        builder.AddComponentParameter(8, nameof(MudSkeleton.SkeletonType), SkeletonType.Circle);
        builder.AddComponentParameter(9, nameof(MudSkeleton.Width), "50px");
        builder.AddComponentParameter(10, nameof(MudSkeleton.Height), "50px");
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenComponent<MudStack>(12);
        builder.AddComponentParameter(13, nameof(MudStack.Spacing), 1);
        // The name column is written inline as a lambda whose parameter is the builder for that
        // fragment. Its numbers 15 to 24 continue the count of the enclosing method.
        builder.AddAttribute(14, nameof(MudStack.ChildContent), (RenderFragment)(name =>
        {
            name.OpenComponent<MudText>(15);
            name.AddComponentParameter(16, nameof(MudText.Typo), Typo.body1);
            name.AddAttribute(17, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(18, "Provider")));
            name.CloseComponent();
            name.AddMarkupContent(19, "\r\n            ");

            name.OpenComponent<MudSkeleton>(20);
            name.AddComponentParameter(21, nameof(MudSkeleton.Class), SkeletonClass);
            name.AddComponentParameter(22, nameof(MudSkeleton.SkeletonType), SkeletonType.Rectangle);
            name.AddComponentParameter(23, nameof(MudSkeleton.Width), "285px");
            name.AddComponentParameter(24, nameof(MudSkeleton.Height), "20px");
            name.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderAddress(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(29);
        builder.AddComponentParameter(30, nameof(MudText.Typo), Typo.subtitle1);
        builder.AddAttribute(31, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(32, "Address")));
        builder.CloseComponent();
        builder.AddMarkupContent(33, "\r\n        ");

        builder.OpenComponent<MudSkeleton>(34);
        builder.AddComponentParameter(35, nameof(MudSkeleton.Class), SkeletonClass);
        builder.AddComponentParameter(36, nameof(MudSkeleton.SkeletonType), SkeletonType.Rectangle);
        builder.AddComponentParameter(37, nameof(MudSkeleton.Width), "350px");
        builder.AddComponentParameter(38, nameof(MudSkeleton.Height), "20px");
        builder.CloseComponent();
    }

    private static void RenderEndpoints(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(46);
        builder.AddComponentParameter(47, nameof(MudIcon.Size), Size.Small);
        builder.AddComponentParameter(48, nameof(MudIcon.Icon), IrisIcons.Endpoints);
        builder.CloseComponent();
        builder.AddMarkupContent(49, "\r\n        ");

        builder.OpenComponent<MudSkeleton>(50);
        // The added "mt-1" class gives the 18px circle a small top margin next to the icon.
        builder.AddComponentParameter(51, nameof(MudSkeleton.Class), SkeletonClass + " mt-1");
        builder.AddComponentParameter(52, nameof(MudSkeleton.SkeletonType), SkeletonType.Circle);
        builder.AddComponentParameter(53, nameof(MudSkeleton.Width), "18px");
        builder.AddComponentParameter(54, nameof(MudSkeleton.Height), "18px");
        builder.CloseComponent();
    }
}
