// Stands in for the Iris server's template store (ITemplateService): keeps the templates in templates.json under the
// user's application-data folder (Iris), so they survive a restart.
using System.Text.Json;
using Iris.Components.Templates;
using Iris.Contracts.Templates.Models;

namespace Iris.Stubs;

public class StandInTemplateService : ITemplateService
{
    public static readonly string FilePath =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Iris", "templates.json");

    public Task<List<Template>> GetTemplatesAsync()
    {
        lock (FilePath) return Task.FromResult(Read());
    }

    public Task SaveTemplateAsync(Template template) => Change(list =>
    {
        var index = list.FindIndex(t => t.TemplateId == template.TemplateId);
        if (index < 0) list.Add(template); else list[index] = template;
    });

    public Task DeleteTemplateAsync(Guid templateId) => Change(list => list.RemoveAll(t => t.TemplateId == templateId));

    private static List<Template> Read() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Template>>(File.ReadAllText(FilePath))! : [];

    private static Task Change(Action<List<Template>> change)
    {
        lock (FilePath)
        {
            var list = Read();
            change(list);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(list));
        }
        return Task.CompletedTask;
    }
}
