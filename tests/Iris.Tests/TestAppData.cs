using System.Runtime.CompilerServices;

// The test classes share that folder (settings, plugins), so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Iris.Tests;

internal static class TestAppData
{
    // The program keeps its files in the user's application-data folder; each test run gets an empty one of its own.
    [ModuleInitializer]
    internal static void UseFreshApplicationDataFolder() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("iris-tests-").FullName);
}
