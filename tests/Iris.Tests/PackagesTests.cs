/*
 * Tests package upload through the package service and through the Packages page inside the main
 * layout. An uploaded assembly is listed with its version, and its exported types produce sample
 * JSON and a property view. A file that is not an assembly is refused. Uploads land in
 * PackageServiceStub.Folder, which Dispose clears afterwards.
 */
using AngleSharp.Dom;
using Bunit;
using Iris.App.Components;
using Iris.Components.PackageManagement;
using Iris.Contracts.Assemblies;
using Iris.Stubs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

public class PackagesTests : AppTestContext
{
    private static readonly string SampleDll = Path.Combine(AppContext.BaseDirectory, "SamplePackage.dll");

    // The page lists what the folder holds: take the test's upload out again.
    protected override void Dispose(bool disposing)
    {
        var upload = Path.Combine(PackageServiceStub.Folder, "SamplePackage.dll");
        // Checked first, so a test that never uploaded still disposes without error.
        if (File.Exists(upload)) File.Delete(upload);
        base.Dispose(disposing);
    }

    [Fact]
    public async Task Uploaded_package_is_kept_and_its_type_gives_sample_json()
    {
        var packages = Services.GetRequiredService<IPackageService>();
        // A non-null Value marks a successful upload.
        Assert.NotNull((await packages.UploadAssemblyAsync(SampleDll)).Value);

        var type = (await packages.GetLoadedAssembliesAsync()).Single(a => a.Name == "SamplePackage")
            .ExportedTypes!.Single(t => t.Name == "OrderCreated");
        var json = Services.GetRequiredService<ISampleJsonGenerator>().GenerateSample(type).ToJsonString();

        // Each sample follows its member's type: strings become "string", numbers 0, the enum its
        // first value "Created", and a list gets one element. Nested objects such as ShipTo are
        // filled in the same way.
        Assert.Equal("""{"OrderId":"string","Quantity":0,"Status":"Created","Tags":["string"],"ShipTo":{"City":"string","Zip":0}}""", json);
        var panel = Render<PackagesPanel>();
        // The panel loads after its first render, hence the wait for the version text.
        panel.WaitForAssertion(() => Assert.Contains(">v1.2.0.0<", panel.Markup));
    }

    // The page in the layout; "Upload Package" opens the shell's path dialog, where the path is typed.
    private IRenderedComponent<MainLayout> Upload(string path)
    {
        var cut = Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => { b.OpenComponent<Packages>(0); b.CloseComponent(); })));
        // The button appears only once the page has loaded, so the click is retried until it
        // succeeds.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Contains("Upload Package")).Click());
        cut.WaitForElement(".mud-dialog input").Input(path);
        // OK stays disabled until the typed path is accepted, so the click waits for an enabled
        // button.
        cut.WaitForAssertion(() => cut.FindAll(".mud-dialog button").Single(b => b.TextContent == "OK" && !b.HasAttribute("disabled")).Click());
        return cut;
    }

    [Fact]
    public void Uploaded_package_shows_its_types_and_a_type_its_properties()
    {
        var cut = Upload(SampleDll);

        cut.WaitForAssertion(() => cut.FindAll("td").Single(td => td.TextContent == "OrderCreated").Click());
        var details = cut.WaitForElement(".mud-drawer .mud-list").TextContent;
        // The text content has no separators, so a nested property reads as one run: ShipTo,
        // Address, then City String and Zip Int32.
        Assert.Contains("ShipToAddressCityStringZipInt32", details);
        Assert.Contains("Values: Created, Paid, Shipped", details);
        Assert.Contains("TagsList<String>", details);
    }

    [Fact]
    public void A_file_that_is_not_an_assembly_is_refused()
    {
        // A JSON file from the build output serves as a file that is not an assembly.
        var cut = Upload(Path.Combine(AppContext.BaseDirectory, "Iris.Tests.deps.json"));

        cut.WaitForAssertion(() => Assert.Contains("Error uploading package", cut.Markup));
    }
}
