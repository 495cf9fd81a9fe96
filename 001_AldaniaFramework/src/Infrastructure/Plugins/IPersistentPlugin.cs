namespace Aldania.Framework.Infrastructure.Plugins;

/// <summary>
/// Optional capability a plugin can declare when it persists user data that should be
/// exportable/restorable. Plugins without persisted data don't implement this.
/// </summary>
public interface IPersistentPlugin
{
    string DataDisplayName { get; }
    
    /// <summary>
    /// Given without a leading dot; overrides follow the same form.
    /// </summary>
    string ExportFileExtension => "json";
    
    /// <summary>
    /// Unless overridden, removal prompts for deletion of the data.
    /// </summary>
    bool PromptDeleteOnRemove => true;
}
