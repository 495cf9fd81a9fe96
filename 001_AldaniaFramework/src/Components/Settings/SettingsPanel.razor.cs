/*
 * Hosts a two-column settings editor: a sidebar with an optional title, a debounced search box and
 * one nav link per visible section, and a content area that renders each section through the
 * feature-flag or the generic section component. On init it snapshots every section from
 * ISettingsProvider, and HasAnyChanges, CommitChangesAsync and RevertChanges compare against or
 * restore that baseline. After the first render it loads a JS module and starts scroll spying,
 * which reports back through UpdateActiveSection. ScrollToSection sets the active section itself
 * and mutes those reports for a moment. Searching rebuilds per-section match counts and property
 * sets, which filter the nav and are passed to each section.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Aldania.Framework.Components.FeatureFlags;
using Aldania.Framework.Infrastructure.FeatureFlags;
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Components.Settings;

public class SettingsPanel : ComponentBase, IAsyncDisposable
{
    [Inject]
    private IJSRuntime JS { get; set; } = default!;
    
    [Inject]
    private ISettingsProvider SettingsProvider { get; set; } = default!;

    [Parameter]
    public string Title { get; set; } = "Settings";

    [Parameter]
    public bool ShowTitle { get; set; } = true;

    /// <summary>
    /// Read only in OnInitialized, and only when ActiveSection is empty then. A null value falls
    /// back to the first visible section.
    /// </summary>
    [Parameter]
    public string InitialSection { get; set; }

    /// <summary>
    /// Appended after the visible section ids in the list passed to setupScrollSpy.
    /// </summary>
    [Parameter]
    public string[] AdditionalSectionIds { get; set; } = Array.Empty<string>();

    [Parameter]
    public RenderFragment? NavPrefix { get; set; }

    [Parameter]
    public RenderFragment? NavSuffix { get; set; }

    [Parameter]
    public RenderFragment? ContentPrefix { get; set; }

    [Parameter]
    public RenderFragment? ContentSuffix { get; set; }

    /// <summary>
    /// Receives the whole inner content (prefix, sections and suffix) as its argument and decides
    /// where to place it.
    /// </summary>
    [Parameter]
    public RenderFragment<RenderFragment>? ContentWrapper { get; set; }

    [Parameter]
    public EventCallback OnSettingsChanged { get; set; }

    /// <summary>
    /// Bound two-way with ActiveSectionChanged. The panel also assigns it itself on init, on
    /// scroll-spy reports and on navigation.
    /// </summary>
    [Parameter]
    public string ActiveSection { get; set; } = "";

    [Parameter]
    public EventCallback<string> ActiveSectionChanged { get; set; }

    [Parameter]
    public string SearchClass { get; set; }

    [Parameter]
    public string SearchStyle { get; set; }

    [Parameter]
    public Variant SearchVariant { get; set; } = Variant.Outlined;

    private ElementReference _contentRef;
    private IJSObjectReference? _jsModule;
    private DotNetObjectReference<SettingsPanel>? _dotNetRef;
    /// <summary>
    /// Set for the length of ScrollToSection, including its 500 ms delay. While it is set,
    /// UpdateActiveSection ignores scroll-spy reports, so sections passed during the scroll don't
    /// replace the chosen one.
    /// </summary>
    private bool _isScrolling;

    /// <summary>
    /// Keyed by SettingsId. Each value maps the keys returned by CreateSnapshot to their values as
    /// of panel open or the last commit.
    /// </summary>
    private Dictionary<string, Dictionary<string, object?>> _snapshots = new();
    private string _searchTerm = string.Empty;
    /// <summary>
    /// These three search structures are always cleared together and refilled only in
    /// OnSearchChanged.
    /// </summary>
    private HashSet<string> _matchingSettingsIds = new();
    private Dictionary<string, int> _sectionMatchCounts = new();
    private Dictionary<string, HashSet<string>> _matchingPropertiesBySectionId = new();

    private bool HasSearchTerm => !string.IsNullOrWhiteSpace(_searchTerm);

    /// <summary>
    /// Kept as a fragment property so that ContentWrapper can take it as an argument. The provider
    /// is queried each time it renders.
    /// </summary>
    private RenderFragment InnerContent => builder =>
    {
        builder.AddContent(0, ContentPrefix);

        // Sections are filtered by visibility only, not by the search. The search narrows the nav
        // and reaches sections only through MatchingProperties.
        foreach (var settings in SettingsProvider.GetAllSettings().Where(HasVisibleContent))
        {
            // Feature-flag sections get their own component and receive no MatchingProperties.
            if (settings is FeatureFlagsSettingsBase featureFlags)
            {
                builder.OpenComponent<FeatureFlagSettingsSection>(1);
                builder.AddComponentParameter(2, "Settings", featureFlags);
                builder.AddComponentParameter(3, "OnSettingChanged", EventCallback.Factory.Create(this, HandleSettingChanged));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SettingsSectionDisplay>(4);
                builder.AddComponentParameter(5, "Settings", settings);
                builder.AddComponentParameter(6, "MatchingProperties", GetMatchingProperties(settings.SettingsId));
                builder.AddComponentParameter(7, "OnSettingChanged", EventCallback.Factory.Create(this, HandleSettingChanged));
                builder.CloseComponent();
            }
        }

        builder.AddContent(8, ContentSuffix);
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mf-settings-panel");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mf-settings-sidebar");

        if (ShowTitle)
        {
            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Class", "mf-settings-title");
            builder.AddComponentParameter(6, "Typo", Typo.h5);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, Title)));
            builder.CloseComponent();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "mf-settings-search");
        builder.OpenComponent<MudTextField<string>>(11);
        builder.AddComponentParameter(12, "Placeholder", "Search settings...");
        builder.AddComponentParameter(13, "Variant", SearchVariant);
        builder.AddComponentParameter(14, "Margin", Margin.Dense);
        builder.AddComponentParameter(15, "Adornment", Adornment.Start);
        builder.AddComponentParameter(16, "AdornmentIcon", AldaniaFrameworkIcons.Search);
        // ValueChanged fires only after 250 ms without typing, so OnSearchChanged runs once per
        // pause rather than once per keystroke.
        builder.AddComponentParameter(17, "DebounceInterval", 250d);
        builder.AddComponentParameter(18, "Clearable", true);
        builder.AddComponentParameter(19, "Class", SearchClass);
        builder.AddComponentParameter(20, "Style", SearchStyle);
        builder.AddComponentParameter(21, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSearch));
        builder.AddComponentParameter(22, "Value", _searchTerm);
        // The term is stored before OnSearchChanged runs, because HasSearchTerm reads _searchTerm.
        builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
        {
            _searchTerm = value;
            await OnSearchChanged();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "mf-settings-nav");
        builder.AddContent(26, NavPrefix);

        foreach (var settings in GetFilteredSettings())
        {
            var matchCount = GetMatchCountForSection(settings.SettingsId);
            builder.OpenComponent<SettingsNavLink>(27);
            builder.AddComponentParameter(28, "SettingsId", settings.SettingsId);
            builder.AddComponentParameter(29, "DisplayName", settings.DisplayName);
            builder.AddComponentParameter(30, "Icon", settings.Icon);
            builder.AddComponentParameter(31, "IsActive", ActiveSection == settings.SettingsId);
            // With no term the value is null and no chip shows. With a term, a section that has no
            // matches gets 0, which also hides the chip.
            builder.AddComponentParameter(32, "MatchCount", HasSearchTerm ? matchCount : (int?)null);
            // A foreach loop gives each iteration its own variable, so each link's lambda scrolls
            // to its own section.
            builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create(this, () => ScrollToSection(settings.SettingsId)));
            builder.CloseComponent();
        }

        builder.AddContent(34, NavSuffix);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "mf-settings-content " + (ContentWrapper is not null ? "mf-settings-content--wrapped" : ""));
        // The element reference is only valid after rendering, which is why scroll-spy setup waits
        // for OnAfterRenderAsync.
        builder.AddElementReferenceCapture(37, reference => _contentRef = reference);

        if (ContentWrapper is not null)
        {
            builder.AddContent(38, ContentWrapper(InnerContent));
        }
        else
        {
            builder.AddContent(39, InnerContent);
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Snapshot all settings when the panel opens
        foreach (var settings in SettingsProvider.GetAllSettings())
        {
            // Snapshots are keyed by id, so a later section with the same id replaces an earlier
            // one.
            _snapshots[settings.SettingsId] = settings.CreateSnapshot();
        }
        
        if (string.IsNullOrEmpty(ActiveSection))
        {
            // ?? binds right to left: InitialSection ?? (first visible id ?? ""). For example,
            // with InitialSection null and "general" as the first visible section, the result is
            // "general"; with no visible sections it is "".
            ActiveSection = InitialSection ?? SettingsProvider.GetAllSettings()
                .Where(HasVisibleContent)
                .FirstOrDefault()?.SettingsId ?? "";
        }
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once per component instance. If the import throws, _jsModule stays null and
        // ScrollToSection skips the JS scroll.
        if (firstRender)
        {
            try
            {
            _jsModule = await JS.InvokeAsync<IJSObjectReference>(
            "import", "./_content/Aldania.Framework/aldania.js");

            // Lets the JS module call UpdateActiveSection on this instance. It is disposed in
            // DisposeAsync.
            _dotNetRef = DotNetObjectReference.Create(this);

            var sectionIds = SettingsProvider.GetAllSettings()
                .Where(HasVisibleContent)
                .Select(s => s.SettingsId)
                .Concat(AdditionalSectionIds)
                .ToArray();

            await _jsModule.InvokeVoidAsync("setupScrollSpy", 
                _contentRef,
                _dotNetRef,
                sectionIds);
            }
            catch
            {
            }
        }
    }
        
    [JSInvokable]
    public async Task UpdateActiveSection(string sectionId)
    {
        if (!_isScrolling && ActiveSection != sectionId)
        {
            ActiveSection = sectionId;
            await ActiveSectionChanged.InvokeAsync(sectionId);
            // The call arrives from JS rather than from a Blazor event handler, so no re-render
            // happens unless it is requested.
            StateHasChanged();
        }
    }
        
    public async Task ScrollToSection(string sectionId)
    {
        // The flag is raised before the first await, so scroll-spy reports that arrive during the
        // callbacks below are already muted.
        _isScrolling = true;
        ActiveSection = sectionId;
        await ActiveSectionChanged.InvokeAsync(sectionId);
        StateHasChanged();
        
        if (_jsModule is not null)
        {
            await _jsModule.InvokeVoidAsync("scrollToSection", sectionId);
        }
        
        await Task.Delay(500);
        _isScrolling = false;
    }

    private async Task HandleSettingChanged()
    {
        // Only forwards the notification. Edits stay pending against the snapshots until
        // CommitChangesAsync.
        await OnSettingsChanged.InvokeAsync();
    }

    /// <summary>
    /// Commits all pending changes and notifies subscribers
    /// </summary>
    public async Task CommitChangesAsync()
    {
        // Sections are visited in provider order, and only those that differ from their snapshot
        // get a provider notification, one call each.
        foreach (var settings in SettingsProvider.GetAllSettings())
        {
            if (HasChanges(settings))
            {
                await SettingsProvider.NotifySettingsChangedAsync(settings);
                // The committed values are the new baseline, so later edits are seen, committed and
                // reverted against them.
                _snapshots[settings.SettingsId] = settings.CreateSnapshot();
            }
        }
    }

    /// <summary>
    /// Reverts all changes to the snapshot taken when the panel opened or at the last commit
    /// </summary>
    public void RevertChanges()
    {
        // A section with no snapshot is left as it is.
        foreach (var settings in SettingsProvider.GetAllSettings())
        {
            if (_snapshots.TryGetValue(settings.SettingsId, out var snapshot))
            {
                settings.RestoreFromSnapshot(snapshot);
            }
        }
        // With no snapshots left, HasChanges returns false for every section, so HasAnyChanges
        // reports false and CommitChangesAsync skips all sections.
        _snapshots.Clear();
    }

    /// <summary>
    /// Checks if any settings have been modified since the panel opened or the last commit
    /// </summary>
    public bool HasAnyChanges()
    {
        // Any stops at the first changed section.
        return SettingsProvider.GetAllSettings().Any(HasChanges);
    }

    private bool HasChanges(SettingsBase settings)
    {
        // A section with no snapshot counts as unchanged.
        if (!_snapshots.TryGetValue(settings.SettingsId, out var snapshot))
        {
            return false;
        }

        var currentSnapshot = settings.CreateSnapshot();
        // Only keys present in the original snapshot are checked. For example, original {A:1}
        // against current {A:1, B:2} returns false.
        foreach (var (key, originalValue) in snapshot)
        {
            if (!currentSnapshot.TryGetValue(key, out var currentValue))
            {
                return true;
            }

            // object.Equals compares boxed value types by value, so a boxed 5 equals another boxed
            // 5. Reference types use their own Equals override.
            if (!Equals(originalValue, currentValue))
            {
                return true;
            }
        }

        return false;
    }

    private async Task OnSearchChanged()
    {
        _matchingSettingsIds.Clear();
        _sectionMatchCounts.Clear();
        _matchingPropertiesBySectionId.Clear();

        if (!HasSearchTerm)
        {
            StateHasChanged();
            return;
        }

        // Each result pairs a section with one property name, so a section with several matching
        // properties appears several times.
        var results = SettingsProvider.SearchSettings(_searchTerm);
        foreach (var result in results)
        {
            _matchingSettingsIds.Add(result.Settings.SettingsId);

            // For example, results (s1, Theme), (s1, Font) and (s2, Port) give counts s1=2 and
            // s2=1, with s1's properties {Theme, Font}. A repeated pair adds to the count but not
            // to the set.
            if (!_sectionMatchCounts.ContainsKey(result.Settings.SettingsId))
            {
                _sectionMatchCounts[result.Settings.SettingsId] = 0;
            }
            _sectionMatchCounts[result.Settings.SettingsId]++;

            if (!_matchingPropertiesBySectionId.ContainsKey(result.Settings.SettingsId))
            {
                _matchingPropertiesBySectionId[result.Settings.SettingsId] = new HashSet<string>();
            }
            _matchingPropertiesBySectionId[result.Settings.SettingsId].Add(result.PropertyName);
        }

        if (_matchingSettingsIds.Any())
        {
            // The first match is taken in provider order, not in result order.
            var firstMatch = SettingsProvider.GetAllSettings()
                .FirstOrDefault(s => _matchingSettingsIds.Contains(s.SettingsId));

            if (firstMatch is not null)
            {
                // ScrollToSection calls StateHasChanged itself and then waits 500 ms before the
                // final re-render below.
                await ScrollToSection(firstMatch.SettingsId);
            }
        }

        StateHasChanged();
    }

    private void ClearSearch()
    {
        // Unlike a typed change, clearing does not scroll or change the active section.
        _searchTerm = string.Empty;
        _matchingSettingsIds.Clear();
        _sectionMatchCounts.Clear();
        _matchingPropertiesBySectionId.Clear();
        StateHasChanged();
    }

    private IEnumerable<SettingsBase> GetFilteredSettings()
    {
        // The query is lazy, so it is evaluated during rendering against the match set current at
        // that time.
        var filtered = SettingsProvider.GetAllSettings().Where(HasVisibleContent);

        if (!HasSearchTerm)
        {
            return filtered;
        }

        return filtered.Where(s => _matchingSettingsIds.Contains(s.SettingsId));
    }

    private static bool HasVisibleContent(SettingsBase settings)
    {
        // A section not shown in the panel is excluded first. Beginning or ending content then
        // suffices even with no properties; otherwise at least one property must not be hidden.
        if (!settings.ShowInPanel) return false;
        if (settings.BeginningContent is not null || settings.EndingContent is not null) return true;
        return SettingsPropertyCache.GetSettingProperties(settings.GetType())
            .Any(p => !p.Attribute.Hide);
    }

    private int GetMatchCountForSection(string sectionId)
    {
        return _sectionMatchCounts.TryGetValue(sectionId, out var count) ? count : 0;
    }

    public HashSet<string>? GetMatchingProperties(string sectionId)
    {
        // Returns null when no term is set and an empty set when a term is set but none of the
        // section's properties matched, so callers can tell these cases apart.
        if (!HasSearchTerm)
        {
            return null;
        }

        return _matchingPropertiesBySectionId.TryGetValue(sectionId, out var properties) 
            ? properties 
            : new HashSet<string>();
    }

    public async ValueTask DisposeAsync()
    {
        // The module exists only if the import succeeded. Scroll spying is torn down before the
        // module is disposed, and any exception from either call is ignored.
        if (_jsModule is not null)
        {
            try
            {
                await _jsModule.InvokeVoidAsync("teardownScrollSpy");
                await _jsModule.DisposeAsync();
            }
            catch { }
        }
        // The .NET reference is released after the JS teardown, since the scroll spy was set up
        // holding it.
        _dotNetRef?.Dispose();
    }
}
