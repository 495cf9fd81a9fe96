using Iris.Components.PackageManagement;
using Iris.Contracts.Assemblies;
using Iris.Stubs;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

public class PackagesTests : AppTestContext
{
    private static readonly string SampleDll = Path.Combine(AppContext.BaseDirectory, "SamplePackage.dll");

    // The stand-in keeps uploads in the user's application-data folder: take the test's upload out again.
    protected override void Dispose(bool disposing)
    {
        File.Delete(Path.Combine(PackageServiceStub.Folder, "SamplePackage.dll"));
        base.Dispose(disposing);
    }

    [Fact]
    public async Task Uploaded_package_is_kept_and_its_type_gives_sample_json()
    {
        var packages = Services.GetRequiredService<IPackageService>();
        Assert.NotNull((await packages.UploadAssemblyAsync(SampleDll)).Value);

        var type = (await packages.GetLoadedAssembliesAsync()).Single(a => a.Name == "SamplePackage")
            .ExportedTypes!.Single(t => t.Name == "OrderCreated");
        var json = Services.GetRequiredService<ISampleJsonGenerator>().GenerateSample(type).ToJsonString();

        Assert.Equal("""{"OrderId":"string","Quantity":0,"Status":"Created","Tags":["string"],"ShipTo":{"City":"string","Zip":0}}""", json);
    }
}
