using Aldania.Framework.Infrastructure.Initialization;
using Aldania.Framework.Infrastructure.MessageBus;
using Aldania.Framework.Infrastructure.Settings;
using Aldania.Framework.Infrastructure.Settings.Events;
using Iris.App;
using Microsoft.Extensions.DependencyInjection;

namespace Iris.Tests;

public enum Tone { Calm, Loud }

public class DemoSettings : SettingsBase
{
    public override string DisplayName => "Demo";
    [Setting("Dark mode")] public bool Dark { get; set; }
    [Setting("Retries", Min = 0, Max = 10)] public int Retries { get; set; } = 3;
    [Setting("Zoom")] public double Zoom { get; set; } = 1;
    [Setting("Tone", Group = "Sound")] public Tone Tone { get; set; }
    [Setting("Name", Description = "Shown in the title")] public string Name { get; set; } = "";
}

public class SettingsSeen(List<string> seen) : IConsumer<SettingsModelChanged>
{
    public Task Consume(SettingsModelChanged message) { seen.Add(message.Settings.SettingsId); return Task.CompletedTask; }
}

public class SettingsTests
{
    private static IServiceProvider Start(string file) => new ServiceCollection().AddIrisApp()
        .AddSettingsProvider(typeof(DemoSettings).Assembly)
        .Configure<SettingsRegistrationOptions>(o => o.FilePath = file).BuildServiceProvider();

    [Fact]
    public async Task Changed_settings_are_kept_in_the_file_and_loaded_by_the_next_start()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/settings.json");
        var first = Start(file);
        await first.GetRequiredService<IAsyncInitializationHost>().InitializeAsync();
        var provider = first.GetRequiredService<ISettingsProvider>();
        var demo = provider.GetSettings<DemoSettings>()!;
        (demo.Retries, demo.Tone, demo.Name) = (7, Tone.Loud, "prod");
        await provider.NotifySettingsChangedAsync(demo);

        var second = Start(file);
        var seen = new List<string>();
        second.GetRequiredService<IMessageBus>().Subscribe(new SettingsSeen(seen));
        await second.GetRequiredService<IAsyncInitializationHost>().InitializeAsync();
        var loaded = second.GetRequiredService<ISettingsProvider>().GetSettings<DemoSettings>()!;
        Assert.Equal((7, Tone.Loud, "prod", 1d), (loaded.Retries, loaded.Tone, loaded.Name, loaded.Zoom));
        Assert.Contains("DemoSettings", seen);
    }
}
