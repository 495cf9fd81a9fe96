using Iris.Contracts.Templates.Models;

namespace Iris.Components.Templates;

public interface ITemplatesState
{
    Task<List<Template>> GetTemplatesAsync();
    Task CreateTemplateAsync(Template template);
    Task UpdateTemplateAsync(Template template, bool notify = true);
    Task DeleteTemplateAsync(Template template);
}

/// <summary>The Iris server's template store.</summary>
public interface ITemplateService
{
    Task<List<Template>> GetTemplatesAsync();
    Task SaveTemplateAsync(Template template);
    Task DeleteTemplateAsync(Guid templateId);
}

/// <summary>
/// The user's templates as last fetched. Fetching raises no change event (the pages fetch when it is raised);
/// every change does. TemplateLoaded carries a template to the Messaging editor.
/// </summary>
public class TemplatesState(ITemplateService service) : ITemplatesState
{
    public List<Template>? Templates { get; private set; }

    public event Action? TemplateStateChanged;

    public Action<Template>? TemplateLoaded { get; set; }

    public async Task<List<Template>> GetTemplatesAsync() => Templates = await service.GetTemplatesAsync();

    public Task CreateTemplateAsync(Template template) => SaveAsync(template, true);

    public Task UpdateTemplateAsync(Template template, bool notify = true) => SaveAsync(template, notify);

    public Task DuplicateTemplateAsync(Template template) =>
        SaveAsync(new Template { Name = $"{template.Name} (Copy)", Json = template.Json }, true);

    public async Task DeleteTemplateAsync(Template template)
    {
        await service.DeleteTemplateAsync(template.TemplateId);
        await ChangedAsync(true);
    }

    public void LoadTemplate(Template template) => TemplateLoaded?.Invoke(template);

    private async Task SaveAsync(Template template, bool notify)
    {
        await service.SaveTemplateAsync(template);
        await ChangedAsync(notify);
    }

    private async Task ChangedAsync(bool notify)
    {
        await GetTemplatesAsync();
        if (notify) TemplateStateChanged?.Invoke();
    }
}

public interface ITemplateResolver
{
    /// <summary>Replaces each expression marker ("{{now()}}") in the template JSON by the function's result.</summary>
    Task<string> ResolveAsync(string templateJson);
}
