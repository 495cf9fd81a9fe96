/*
 * Loads, caches and saves the arrangement of side-panel tabs. The first GetLayoutAsync reads
 * layout.json and rebuilds each tab by reflection from its stored type name. It falls back to the
 * default four tabs when the file is missing or gives no usable tabs, and later calls return the
 * cached list. SaveLayoutAsync replaces the cache and rewrites the file, and both it and UpdateTab
 * raise LayoutStateChanged.
 */
using System.Text.Json;
using Iris.Components.Shared.DynamicTabs;

namespace Iris.Components.Shared;

/// <summary>
/// The tab layout of the messaging side panel, saved as JSON in the user's application-data folder.
/// </summary>
public class LayoutState
{
    /// <summary>
    /// Static and settable, so every instance reads and writes the same file.
    /// </summary>
    public static string FilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Iris", "layout.json");

    public List<DynamicTabView> Layout { get; private set; } = new();
    public event Action? LayoutStateChanged;

    public async Task<List<DynamicTabView>> GetLayoutAsync()
    {
        // An empty cache counts as not loaded, so the file is read again.
        if (Layout.Count > 0) return Layout;
        List<SerializedDynamicTabModel>? saved = null;
        if (File.Exists(FilePath))
            saved = JsonSerializer.Deserialize<List<SerializedDynamicTabModel>>(await File.ReadAllTextAsync(FilePath));
        // Entries whose type is no longer found, or is not a DynamicTabView, are dropped; if none
        // remain, the default layout is used.
        var tabs = saved?.Select(ToTab).OfType<DynamicTabView>().ToList();
        Layout = tabs is { Count: > 0 } ? tabs : GetDefaultTabLayout();
        return Layout;
    }

    public async Task SaveLayoutAsync(List<DynamicTabView> layout)
    {
        Layout = layout;
        // Creates the folder before the first write.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        // Each tab's type is stored as its full name, the key ToTab resolves on load.
        await File.WriteAllTextAsync(FilePath, JsonSerializer.Serialize(layout.Select(x => new SerializedDynamicTabModel
        {
            Id = x.Id, Name = x.Name, AreaIdentifier = x.AreaIdentifier, AreaIndex = x.AreaIndex,
            BadgeCount = x.BadgeCount, IsActive = x.IsActive, ComponentType = x.ComponentType.FullName!
        })));
        LayoutStateChanged?.Invoke();
    }

    /// <summary>Messaging and Frameworks on top, Templates and Recent below; the first of each zone active.</summary>
    public List<DynamicTabView> GetDefaultTabLayout() =>
        new (string Type, string Zone, int Index)[]
        {
            ("MessageOptions", "top-dropzone", 0), ("FrameworkSelector", "top-dropzone", 1),
            ("TemplateTabList", "bottom-dropzone", 0), ("RecentHistoryTabList", "bottom-dropzone", 1)
        }.Select(t => ToTab(new SerializedDynamicTabModel
        {
            Id = Guid.NewGuid(), ComponentType = "Iris.Components.Messaging." + t.Type,
            AreaIdentifier = t.Zone, AreaIndex = t.Index, IsActive = t.Index == 0
        })).OfType<DynamicTabView>().ToList();

    public void UpdateTab(DynamicTabView tab)
    {
        var index = Layout.FindIndex(x => x.Id == tab.Id);
        // A tab that is not in the layout is ignored, yet LayoutStateChanged still fires. Nothing
        // is written to disk here.
        if (index >= 0) Layout[index] = tab;
        LayoutStateChanged?.Invoke();
    }

    private static DynamicTabView? ToTab(SerializedDynamicTabModel model)
    {
        // Only types in this assembly are found.
        var type = typeof(LayoutState).Assembly.GetType(model.ComponentType);
        if (type is null || !type.IsSubclassOf(typeof(DynamicTabView))) return null;
        // Requires the tab type to have a public parameterless constructor.
        var tab = (DynamicTabView)Activator.CreateInstance(type)!;
        tab.Id = model.Id;
        // An empty stored name keeps whatever name the tab type gives itself.
        if (!string.IsNullOrEmpty(model.Name)) tab.Name = model.Name;
        tab.AreaIdentifier = model.AreaIdentifier;
        tab.AreaIndex = model.AreaIndex;
        tab.BadgeCount = model.BadgeCount;
        tab.IsActive = model.IsActive;
        return tab;
    }
}
