/*
 * Renders the main layout with a marked paragraph as its body and checks that the body sits inside
 * MudBlazor's layout element.
 */
using Bunit;
using Iris.App.Components;
using Microsoft.AspNetCore.Components;

namespace Iris.Tests;

public class LayoutTests : AppTestContext
{
    [Fact]
    public void Layout_renders_its_body_inside_the_mud_layout()
    {
        var cut = Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddMarkupContent(0, "<p id=\"body\">page</p>"))));

        Assert.NotNull(cut.Find(".mud-layout #body"));
    }
}
