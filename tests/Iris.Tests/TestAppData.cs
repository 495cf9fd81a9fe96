using System.Runtime.CompilerServices;

namespace Iris.Tests;

internal static class TestAppData
{
    // The program keeps its files in the user's application-data folder; each test run gets an empty one of its own.
    [ModuleInitializer]
    internal static void UseFreshApplicationDataFolder() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("iris-tests-").FullName);
}
