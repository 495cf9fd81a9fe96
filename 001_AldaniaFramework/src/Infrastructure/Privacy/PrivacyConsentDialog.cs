/*
 * Builds a consent dialog by hand with RenderTreeBuilder that asks whether to send anonymous crash
 * and error reports. BuildRenderTree hosts a MudDialog whose content and action slots are filled
 * by two fragment methods: an intro naming the host app, a read-only list of report contents, and
 * two buttons. Both buttons lead to SetConsent, which records the choice in PrivacySettings,
 * publishes it through the settings provider and closes the dialog with that choice.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Components.Links;
using Aldania.Framework.Infrastructure.Settings;

namespace Aldania.Framework.Infrastructure.Privacy;

/// <summary>
/// Reusable consent dialog for privacy settings.
/// </summary>
public class PrivacyConsentDialog : ComponentBase
{
    private const string HermesUrl = "https://code.example/desktop-host/hermes";

    /// <summary>
    /// Each tuple becomes one list item in this order, so editing the array changes the rendered
    /// disclosure with no other code change.
    /// </summary>
    private static readonly (string Icon, string Text)[] IncludedItems =
    [
        (AldaniaFrameworkIcons.BugReport, "Exception type, message, and stack trace frames"),
        (AldaniaFrameworkIcons.Error, "Error and critical log messages"),
        (AldaniaFrameworkIcons.Computer, "Platform info (OS, version, CPU architecture, .NET version)"),
        (AldaniaFrameworkIcons.Info, "Product name and version"),
        (AldaniaFrameworkIcons.Language, "System locale"),
        (AldaniaFrameworkIcons.Schedule, "Crash source type and UTC timestamp"),
        (AldaniaFrameworkIcons.Tag, "An anonymous session ID (generated fresh each launch - cannot link separate app runs or identify you)")
    ];

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject] private ISettingsProvider SettingsProvider { get; set; } = null!;

    /// <summary>
    /// Display name of the host application (interpolated into the dialog copy).
    /// </summary>
    [Parameter] public string AppName { get; set; } = string.Empty;

    /// <summary>
    /// Sequence numbers must stay fixed literals so Blazor's diffing can match frames between
    /// renders, and the slot names are strings that must match MudDialog's parameter names.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "mf-privacy-dialog");
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(3, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 4);
        // Each nested RenderFragment lambda gets its own builder, so its sequence numbers restart
        // at 0 independently of the outer ones.
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(0);
            stack.AddComponentParameter(1, "Typo", Typo.body1);
            stack.AddComponentParameter(2, "ChildContent", (RenderFragment)(intro =>
            {
                intro.OpenElement(0, "strong");
                // AddContent renders AppName as text, while the AddMarkupContent calls insert raw
                // markup; an empty AppName leaves an empty strong element.
                intro.AddContent(1, AppName);
                intro.CloseElement();
                intro.AddMarkupContent(2, " is built on ");
                intro.OpenComponent<ExternalLink>(3);
                intro.AddComponentParameter(4, "Link", HermesUrl);
                intro.AddComponentParameter(5, "Color", Color.Primary);
                intro.AddComponentParameter(6, "ChildContent", (RenderFragment)(link => link.AddContent(0, "Hermes")));
                intro.CloseComponent();
                intro.AddMarkupContent(7, ", a new cross-platform desktop host. Anonymous crash and error reports help us improve stability across platforms. No personal data is collected, and reports are never sold to third parties.");
            }));
            stack.CloseComponent();

            stack.OpenElement(3, "div");
            stack.OpenComponent<MudText>(4);
            stack.AddComponentParameter(5, "Typo", Typo.subtitle2);
            stack.AddComponentParameter(6, "ChildContent", (RenderFragment)(heading => heading.AddMarkupContent(0, "<strong>What's included:</strong>")));
            stack.CloseComponent();

            stack.OpenComponent<MudList<string>>(7);
            stack.AddComponentParameter(8, "Dense", true);
            stack.AddComponentParameter(9, "ReadOnly", true);
            stack.AddComponentParameter(10, "ChildContent", (RenderFragment)(list =>
            {
                // Every item reuses sequence numbers 0 to 2 inside the loop and carries no key, so
                // items are matched by position when re-rendered.
                foreach (var (icon, text) in IncludedItems)
                {
                    list.OpenComponent<MudListItem<string>>(0);
                    list.AddComponentParameter(1, "Icon", icon);
                    list.AddComponentParameter(2, "Text", text);
                    list.CloseComponent();
                }
            }));
            stack.CloseComponent();
            stack.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        // Passing this as receiver makes the component re-render after the handler completes, the
        // same way Blazor treats its own callbacks.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableReporting));
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Enable Reporting")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(5);
        builder.AddComponentParameter(6, "Variant", Variant.Filled);
        builder.AddComponentParameter(7, "Color", Color.Primary);
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Decline));
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, "No Thanks")));
        builder.CloseComponent();
    }

    private async Task EnableReporting() => await SetConsent(true);

    private async Task Decline() => await SetConsent(false);

    private async Task SetConsent(bool enabled)
    {
        var consent = SettingsProvider.GetSettings<PrivacySettings>();
        // Without a PrivacySettings instance nothing is recorded and the dialog stays open.
        if (consent == null)
        {
            return;
        }

        // One choice drives both crash and error reporting, and HasSeenPrivacyDialog is set either
        // way, so declining also counts as having answered.
        consent.CrashReportingEnabled = enabled;
        consent.ErrorReportingEnabled = enabled;
        consent.HasSeenPrivacyDialog = true;
        // Close runs only after this await completes; if publishing throws, the dialog stays open.
        await SettingsProvider.NotifySettingsChangedAsync(consent);
        // The result carries the chosen bool, so the caller awaiting the dialog can tell whether
        // reporting was enabled.
        MudDialog?.Close(DialogResult.Ok(enabled));
    }
}
