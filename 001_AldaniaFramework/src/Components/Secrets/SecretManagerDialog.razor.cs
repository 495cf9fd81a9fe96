/*
 * Renders a dialog that lets a user pick one of the registered secret managers, test its
 * connection, list and search its secrets, read one secret by key and write a new one. The
 * injected SecretManagerState holds the managers, the active manager and the loaded secrets. The
 * component keeps only UI state: busy flags, form inputs, the search term, and a status message
 * with its severity. BuildRenderTree assembles the tree from one helper per section, and every
 * helper reads those fields, so a re-render must follow any change to them. Handlers call into
 * SecretManagerState, record the outcome in the status fields and recompute _filteredSecrets;
 * changes raised by the state itself arrive through StateChanged, subscribed in OnInitialized and
 * removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Aldania.Framework.Components.Input;
using MudBlazor;
using Aldania.Framework.Components.Buttons;
using Aldania.Framework.Components.Badge;
using Aldania.Framework.Enums;
using Aldania.Framework.Infrastructure.Secrets;

namespace Aldania.Framework.Components.Secrets;

/// <summary>
/// Implements IDisposable only to detach from SecretManagerState.StateChanged. It must be hosted
/// inside a MudBlazor dialog, because Close goes through the cascading IMudDialogInstance.
/// </summary>
public class SecretManagerDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// Shared source of the manager list, the active manager and the loaded secrets. Every render
    /// reads it directly, so the dialog always shows the state's current values rather than a copy.
    /// </summary>
    [Inject] private SecretManagerState SecretManagerState { get; set; } = null!;

    /// <summary>
    /// Supplied by the surrounding MudBlazor dialog and used only by Close.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Current filter text. Empty or whitespace means no filtering, and UpdateFilteredSecrets then
    /// passes the state's secrets through unchanged.
    /// </summary>
    private string _searchTerm = string.Empty;
    /// <summary>
    /// Busy flags, one per async operation. Each one disables its own button so a second click
    /// cannot start an overlapping call. _isRefreshing and _isTesting also drive the progress bar
    /// in RenderStatus, while _isSaving and _isGetting show a spinner inside their form's submit
    /// button.
    /// </summary>
    private bool _isRefreshing;
    private bool _isTesting;
    private bool _isSaving;
    private bool _isGetting;
    /// <summary>
    /// Inputs of the add form. ClearAddSecretForm empties them whenever the form closes or a save
    /// succeeds.
    /// </summary>
    private string _newSecretKey = string.Empty;
    private string _newSecretValue = string.Empty;
    /// <summary>
    /// Key typed into the get form. GetSecret does nothing while it is null or whitespace.
    /// </summary>
    private string _getSecretKey = string.Empty;
    /// <summary>
    /// Visibility of the two forms. The toggle and cancel handlers flip these, and closing a form
    /// also clears its inputs.
    /// </summary>
    private bool _showAddSecretForm;
    private bool _showGetSecretForm;
    /// <summary>
    /// Result of the last successful GetSecret. While it is null the result panel is hidden. It is
    /// reset before each fetch and whenever the get form closes.
    /// </summary>
    private Secret? _retrievedSecret;
    /// <summary>
    /// Message shown in the alert under the forms. A null or empty value hides the alert. Every
    /// handler that sets it also sets _alertSeverity, so the alert colour matches the outcome.
    /// </summary>
    private string? _statusMessage;
    private Severity _alertSeverity = Severity.Info;
    /// <summary>
    /// Starts as an empty array so RenderSecretList can call Any() before anything is loaded. Later
    /// it holds either the state's own collection or a deferred Where query over it.
    /// </summary>
    private IEnumerable<Secret> _filteredSecrets = Array.Empty<Secret>();

    /// <summary>
    /// Sections render top to bottom in the order the helpers are called below, and several helpers
    /// emit nothing in some states. The renderer matches frames between renders by their sequence
    /// numbers, so each number is a fixed literal tied to its call site. Loops reuse the same
    /// numbers on every pass, which the diff expects.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(2);
            content.AddComponentParameter(3, "Spacing", 4);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(body =>
            {
                RenderHeader(body);
                RenderManagerSelector(body);

                body.OpenComponent<MudDivider>(39);
                body.CloseComponent();

                RenderToolbar(body);
                RenderAddSecretForm(body);
                RenderGetSecretForm(body);
                RenderStatus(body);

                body.OpenComponent<MudDivider>(214);
                body.CloseComponent();

                RenderSecretList(body);
            }));
            content.CloseComponent();
        }));
        // The actions area holds only the Close button. Every other action lives in the toolbar
        // and forms inside DialogContent.
        builder.AddAttribute(274, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MtButton>(275);
            actions.AddComponentParameter(276, "Text", "Close");
            actions.AddComponentParameter(277, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddComponentParameter(278, "Variant", Variant.Text);
            actions.AddComponentParameter(279, "Roundedness", Roundedness.Pill);
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws the title row. The active manager's name appears as a badge next to it.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(5);
        builder.AddComponentParameter(6, "Row", true);
        builder.AddComponentParameter(7, "Spacing", 2);
        builder.AddComponentParameter(8, "AlignItems", AlignItems.Center);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudText>(10);
            row.AddComponentParameter(11, "Typo", Typo.h6);
            row.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Secret Manager")));
            row.CloseComponent();

            // With no active manager the row shows only the title.
            if (SecretManagerState.CurrentManager != null)
            {
                row.OpenComponent<MtBadge>(14);
                row.AddComponentParameter(15, "Size", Size.Small);
                row.AddComponentParameter(16, "Color", Color.Primary);
                row.AddComponentParameter(17, "Variant", Variant.Outlined);
                row.AddAttribute(18, "ChildContent", (RenderFragment)(badge => badge.AddContent(19, SecretManagerState.CurrentManager.Name)));
                row.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderManagerSelector(RenderTreeBuilder builder)
    {
        // With zero or one registered manager there is nothing to choose, so no selector is
        // rendered at all.
        if (SecretManagerState.AvailableManagers.Count <= 1)
        {
            return;
        }

        builder.OpenComponent<MtSelect<string>>(20);
        // Null when no manager is active, so no item starts out selected.
        builder.AddComponentParameter(21, "Value", SecretManagerState.CurrentManager?.Name);
        // Choosing an item calls OnManagerChanged with the item's value, which is the manager's
        // name.
        builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, OnManagerChanged));
        builder.AddComponentParameter(23, "Label", "Active Manager");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(items =>
        {
            // Each item's value is the manager's name, and that name is what OnManagerChanged
            // hands to SetActiveManagerAsync.
            foreach (var manager in SecretManagerState.AvailableManagers)
            {
                items.OpenComponent<MtSelectItem<string>>(25);
                items.AddComponentParameter(26, "Value", manager.Name);
                items.AddAttribute(27, "ChildContent", (RenderFragment)(item =>
                {
                    item.AddContent(28, manager.Name);

                    // The capability captions are checked per listed manager, not for the active
                    // one, so the user sees what each option supports before switching.
                    if (SecretManagerState.CanSearch(manager))
                    {
                        item.OpenComponent<MudText>(29);
                        item.AddComponentParameter(30, "Typo", Typo.caption);
                        item.AddComponentParameter(31, "Color", Color.Secondary);
                        item.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, " (supports listing)")));
                        item.CloseComponent();
                    }

                    if (SecretManagerState.CanWrite(manager))
                    {
                        item.OpenComponent<MudText>(34);
                        item.AddComponentParameter(35, "Typo", Typo.caption);
                        item.AddComponentParameter(36, "Color", Color.Secondary);
                        item.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, " (supports writing)")));
                        item.CloseComponent();
                    }
                }));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the action row. Which buttons appear depends on what the active manager supports:
    /// Refresh and search need listing, and Add needs writing. Test Connection and Get Secret are
    /// always present.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(41);
        builder.AddComponentParameter(42, "Row", true);
        builder.AddComponentParameter(43, "Spacing", 2);
        builder.AddComponentParameter(44, "AlignItems", AlignItems.Center);
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(row =>
        {
            // The parameterless CanSearch and CanWrite check the active manager. The overloads
            // that take a manager, used in the selector, check a specific one.
            if (SecretManagerState.CanSearch())
            {
                row.OpenComponent<MtButton>(46);
                row.AddComponentParameter(47, "Variant", Variant.Outlined);
                row.AddComponentParameter(48, "Color", Color.Primary);
                row.AddComponentParameter(49, "StartIcon", AldaniaFrameworkIcons.Refresh);
                row.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshSecrets));
                // Stays disabled for the whole RefreshSecrets call, including when it runs as the
                // follow-up to TestConnection or SaveSecret.
                row.AddComponentParameter(51, "Disabled", _isRefreshing);
                row.AddComponentParameter(52, "Text", "Refresh");
                row.CloseComponent();
            }

            row.OpenComponent<MtButton>(53);
            row.AddComponentParameter(54, "Variant", Variant.Outlined);
            row.AddComponentParameter(55, "Color", Color.Info);
            row.AddComponentParameter(56, "StartIcon", AldaniaFrameworkIcons.CheckCircle);
            row.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TestConnection));
            row.AddComponentParameter(58, "Disabled", _isTesting);
            row.AddComponentParameter(59, "Text", "Test Connection");
            row.CloseComponent();

            if (SecretManagerState.CanWrite())
            {
                row.OpenComponent<MtButton>(60);
                row.AddComponentParameter(61, "Variant", Variant.Outlined);
                row.AddComponentParameter(62, "Color", Color.Success);
                row.AddComponentParameter(63, "StartIcon", AldaniaFrameworkIcons.Add);
                row.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAddSecretForm));
                // Disabled only while a save is in flight. Opening and closing the form stays
                // possible at other times.
                row.AddComponentParameter(65, "Disabled", _isSaving);
                row.AddComponentParameter(66, "Text", "Add Secret");
                row.CloseComponent();
            }

            row.OpenComponent<MtButton>(67);
            row.AddComponentParameter(68, "Variant", Variant.Outlined);
            row.AddComponentParameter(69, "Color", Color.Secondary);
            row.AddComponentParameter(70, "StartIcon", AldaniaFrameworkIcons.Key);
            row.AddComponentParameter(71, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleGetSecretForm));
            row.AddComponentParameter(72, "Disabled", _isGetting);
            row.AddComponentParameter(73, "Text", "Get Secret");
            row.CloseComponent();

            // Pushes the search field to the far end of the row.
            row.OpenComponent<MudSpacer>(75);
            row.CloseComponent();

            if (SecretManagerState.CanSearch())
            {
                row.OpenComponent<MtTextField<string>>(76);
                row.AddComponentParameter(77, "Value", _searchTerm);
                row.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchTermChanged));
                row.AddComponentParameter(79, "Placeholder", "Search secrets...");
                row.AddComponentParameter(80, "Adornment", Adornment.Start);
                row.AddComponentParameter(81, "AdornmentIcon", AldaniaFrameworkIcons.Search);
                // Immediate makes ValueChanged fire on each keystroke rather than on blur, so the
                // list filters while the user types.
                row.AddComponentParameter(82, "Immediate", true);
                row.AddComponentParameter(83, "Style", "max-width: 300px;");
                row.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders only while _showAddSecretForm is true. Both inputs bind two-way to the _newSecret
    /// fields through their ValueChanged callbacks.
    /// </summary>
    private void RenderAddSecretForm(RenderTreeBuilder builder)
    {
        if (!_showAddSecretForm)
        {
            return;
        }

        builder.OpenComponent<MudPaper>(84);
        builder.AddComponentParameter(85, "Elevation", 1);
        builder.AddComponentParameter(86, "Class", "pa-4");
        builder.AddAttribute(87, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(88);
            paper.AddComponentParameter(89, "Spacing", 2);
            paper.AddAttribute(90, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudText>(91);
                form.AddComponentParameter(92, "Typo", Typo.subtitle1);
                form.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, "Add New Secret")));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(96);
                form.AddComponentParameter(97, "Label", "Key");
                form.AddComponentParameter(98, "Variant", Variant.Outlined);
                form.AddComponentParameter(99, "Required", true);
                form.AddComponentParameter(100, "Placeholder", "e.g., api-key, db-password");
                form.AddComponentParameter(101, "Value", _newSecretKey);
                form.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newSecretKey = value));
                form.CloseComponent();

                form.OpenComponent<ProtectedTextField>(104);
                form.AddComponentParameter(105, "Value", _newSecretValue);
                // A null from the protected field is stored as an empty string, so the field never
                // holds null.
                form.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _newSecretValue = value ?? string.Empty));
                form.AddComponentParameter(107, "Label", "Value");
                form.AddComponentParameter(108, "Dense", true);
                form.CloseComponent();

                form.OpenComponent<MudStack>(110);
                form.AddComponentParameter(111, "Row", true);
                form.AddComponentParameter(112, "Spacing", 2);
                form.AddComponentParameter(113, "Justify", Justify.FlexEnd);
                form.AddAttribute(114, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MtButton>(115);
                    buttons.AddComponentParameter(116, "Variant", Variant.Text);
                    buttons.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAddSecret));
                    buttons.AddComponentParameter(118, "Text", "Cancel");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MtButton>(120);
                    buttons.AddComponentParameter(121, "Variant", Variant.Filled);
                    buttons.AddComponentParameter(122, "Color", Color.Primary);
                    buttons.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSecret));
                    // Save stays disabled until both key and value contain non-whitespace text.
                    // SaveSecret repeats the same check, so the rule holds even if the button
                    // state lags behind.
                    buttons.AddComponentParameter(124, "Disabled", _isSaving || string.IsNullOrWhiteSpace(_newSecretKey) || string.IsNullOrWhiteSpace(_newSecretValue));
                    buttons.AddAttribute(125, "ChildContent", (RenderFragment)(label =>
                    {
                        // During a save the label becomes a small spinner followed by "Save".
                        if (_isSaving)
                        {
                            label.OpenComponent<MudProgressCircular>(126);
                            label.AddComponentParameter(127, "Size", Size.Small);
                            label.AddComponentParameter(128, "Indeterminate", true);
                            label.AddComponentParameter(129, "Class", "mr-2");
                            label.CloseComponent();
                        }

                        label.AddContent(130, "Save");
                    }));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders only while _showGetSecretForm is true. It shows the key input, the fetched secret
    /// when there is one, and the Cancel and Get buttons.
    /// </summary>
    private void RenderGetSecretForm(RenderTreeBuilder builder)
    {
        if (!_showGetSecretForm)
        {
            return;
        }

        builder.OpenComponent<MudPaper>(131);
        builder.AddComponentParameter(132, "Elevation", 1);
        builder.AddComponentParameter(133, "Class", "pa-4");
        builder.AddAttribute(134, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(135);
            paper.AddComponentParameter(136, "Spacing", 2);
            paper.AddAttribute(137, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudText>(138);
                form.AddComponentParameter(139, "Typo", Typo.subtitle1);
                form.AddAttribute(140, "ChildContent", (RenderFragment)(text => text.AddContent(141, "Get Secret by Key")));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(143);
                form.AddComponentParameter(144, "Label", "Key");
                form.AddComponentParameter(145, "Variant", Variant.Outlined);
                form.AddComponentParameter(146, "Required", true);
                form.AddComponentParameter(147, "Placeholder", "Enter the secret key");
                form.AddComponentParameter(148, "Value", _getSecretKey);
                form.AddComponentParameter(149, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _getSecretKey = value));
                form.CloseComponent();

                // The result panel appears only after a fetch returned a non-null secret.
                // GetSecret and ClearGetSecretForm both set the field back to null.
                if (_retrievedSecret != null)
                {
                    form.OpenComponent<MudPaper>(150);
                    form.AddComponentParameter(151, "Elevation", 0);
                    form.AddComponentParameter(152, "Class", "pa-2");
                    form.AddComponentParameter(153, "Style", "background-color: var(--mud-palette-background-grey);");
                    form.AddAttribute(154, "ChildContent", (RenderFragment)(result =>
                    {
                        result.OpenComponent<MudStack>(155);
                        result.AddComponentParameter(156, "Spacing", 1);
                        result.AddAttribute(157, "ChildContent", (RenderFragment)(details =>
                        {
                            details.OpenComponent<MudText>(158);
                            details.AddComponentParameter(159, "Typo", Typo.body2);
                            details.AddComponentParameter(160, "Style", "font-weight: 500;");
                            // Shows the secret's display name, or its key when the name is null.
                            details.AddAttribute(161, "ChildContent", (RenderFragment)(text => text.AddContent(162, _retrievedSecret.Name ?? _retrievedSecret.Key)));
                            details.CloseComponent();

                            details.OpenComponent<ProtectedTextField>(164);
                            details.AddComponentParameter(165, "Value", _retrievedSecret.Value);
                            // The value is displayed through the protected field, but the callback
                            // discards every edit. _retrievedSecret therefore always keeps what
                            // the manager returned.
                            details.AddComponentParameter(166, "ValueChanged", EventCallback.Factory.Create<string>(this, _ => { }));
                            details.AddComponentParameter(167, "Label", "Value");
                            details.AddComponentParameter(168, "Dense", true);
                            details.CloseComponent();
                        }));
                        result.CloseComponent();
                    }));
                    form.CloseComponent();
                }

                form.OpenComponent<MudStack>(169);
                form.AddComponentParameter(170, "Row", true);
                form.AddComponentParameter(171, "Spacing", 2);
                form.AddComponentParameter(172, "Justify", Justify.FlexEnd);
                form.AddAttribute(173, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MtButton>(174);
                    buttons.AddComponentParameter(175, "Variant", Variant.Text);
                    buttons.AddComponentParameter(176, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelGetSecret));
                    buttons.AddComponentParameter(177, "Text", "Cancel");
                    buttons.CloseComponent();

                    buttons.OpenComponent<MtButton>(179);
                    buttons.AddComponentParameter(180, "Variant", Variant.Filled);
                    buttons.AddComponentParameter(181, "Color", Color.Primary);
                    buttons.AddComponentParameter(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetSecret));
                    // Get is disabled while a fetch runs or while the key is empty or whitespace,
                    // the same condition GetSecret checks on entry.
                    buttons.AddComponentParameter(183, "Disabled", _isGetting || string.IsNullOrWhiteSpace(_getSecretKey));
                    buttons.AddAttribute(184, "ChildContent", (RenderFragment)(label =>
                    {
                        if (_isGetting)
                        {
                            label.OpenComponent<MudProgressCircular>(185);
                            label.AddComponentParameter(186, "Size", Size.Small);
                            label.AddComponentParameter(187, "Indeterminate", true);
                            label.AddComponentParameter(188, "Class", "mr-2");
                            label.CloseComponent();
                        }

                        label.AddContent(189, "Get");
                    }));
                    buttons.CloseComponent();
                }));
                form.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows, in order, an optional progress bar, the last operation's status, and at most one
    /// availability warning.
    /// </summary>
    private void RenderStatus(RenderTreeBuilder builder)
    {
        // A single indeterminate bar covers both refreshing and testing. When a test chains into a
        // refresh, the bar stays up because _isRefreshing takes over from _isTesting.
        if (_isRefreshing || _isTesting)
        {
            builder.OpenComponent<MudProgressLinear>(190);
            builder.AddComponentParameter(191, "Color", Color.Primary);
            builder.AddComponentParameter(192, "Indeterminate", true);
            builder.CloseComponent();
        }

        if (!string.IsNullOrEmpty(_statusMessage))
        {
            builder.OpenComponent<MudAlert>(193);
            builder.AddComponentParameter(194, "Severity", _alertSeverity);
            builder.AddComponentParameter(195, "Dense", true);
            builder.AddAttribute(196, "ChildContent", (RenderFragment)(alert => alert.AddContent(197, _statusMessage)));
            builder.CloseComponent();
        }

        // The three checks form a chain, so only the most basic missing capability is reported.
        // Example: with managers registered but none active, only the second alert shows, even
        // though listing would also be unavailable.
        if (!SecretManagerState.IsAvailable)
        {
            builder.OpenComponent<MudAlert>(198);
            builder.AddComponentParameter(199, "Severity", Severity.Warning);
            builder.AddComponentParameter(200, "Dense", true);
            builder.AddAttribute(201, "ChildContent", (RenderFragment)(alert => alert.AddContent(202, "No secret managers are registered.")));
            builder.CloseComponent();
        }
        else if (!SecretManagerState.HasActiveManager)
        {
            builder.OpenComponent<MudAlert>(203);
            builder.AddComponentParameter(204, "Severity", Severity.Warning);
            builder.AddComponentParameter(205, "Dense", true);
            builder.AddAttribute(206, "ChildContent", (RenderFragment)(alert => alert.AddContent(207, "No secret manager is currently active. Select one from the dropdown above.")));
            builder.CloseComponent();
        }
        else if (!SecretManagerState.CanSearch())
        {
            builder.OpenComponent<MudAlert>(208);
            builder.AddComponentParameter(209, "Severity", Severity.Info);
            builder.AddComponentParameter(210, "Dense", true);
            builder.AddAttribute(211, "ChildContent", (RenderFragment)(alert =>
            {
                // The manager name is added as its own content frame, and a null name renders as
                // nothing.
                alert.AddContent(212, SecretManagerState.CurrentManager?.Name);
                alert.AddContent(213, " does not support listing secrets. Use \"Test Connection\" to verify it's working, then retrieve secrets by key.");
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Lists the filtered secrets. When there are none, it shows a hint instead.
    /// </summary>
    private void RenderSecretList(RenderTreeBuilder builder)
    {
        // When _filteredSecrets is a deferred query, Any() here and the foreach below each run the
        // filter again.
        if (_filteredSecrets.Any())
        {
            builder.OpenComponent<MudList<Secret>>(215);
            builder.AddComponentParameter(216, "Dense", true);
            builder.AddAttribute(217, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var secret in _filteredSecrets)
                {
                    list.OpenComponent<MudListItem<Secret>>(218);
                    // Each lambda captures its own iteration's secret, because foreach declares a
                    // fresh variable on every pass.
                    list.AddAttribute(219, "ChildContent", (RenderFragment)(item => RenderSecretItem(item, secret)));
                    list.CloseComponent();

                    // A divider follows every item, including the last one.
                    list.OpenComponent<MudDivider>(267);
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else if (!_isRefreshing)
        {
            // Not shown while a refresh is running and the list is empty, so "No secrets" does not
            // flash before results arrive. The text depends on whether a search term is filtering
            // the list.
            builder.OpenComponent<MudText>(268);
            builder.AddComponentParameter(269, "Typo", Typo.body2);
            builder.AddComponentParameter(270, "Color", Color.Secondary);
            builder.AddComponentParameter(271, "Align", Align.Center);
            builder.AddAttribute(272, "ChildContent", (RenderFragment)(text => text.AddContent(273,
                string.IsNullOrWhiteSpace(_searchTerm)
                    ? "No secrets loaded. Click \"Test Connection\" to connect and load secrets."
                    : "No secrets match your search.")));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Static because it reads only the secret passed in. It shows the name or key, an optional
    /// category badge, the description, the key, the tags and a masked value.
    /// </summary>
    private static void RenderSecretItem(RenderTreeBuilder builder, Secret secret)
    {
        builder.OpenComponent<MudStack>(220);
        builder.AddComponentParameter(221, "Spacing", 1);
        builder.AddAttribute(222, "ChildContent", (RenderFragment)(details =>
        {
            details.OpenComponent<MudStack>(223);
            details.AddComponentParameter(224, "Row", true);
            details.AddComponentParameter(225, "Spacing", 2);
            details.AddComponentParameter(226, "AlignItems", AlignItems.Center);
            details.AddAttribute(227, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudText>(228);
                row.AddComponentParameter(229, "Typo", Typo.body1);
                row.AddComponentParameter(230, "Style", "font-weight: 500;");
                // Name falls back to Key, just as in the get form's result panel.
                row.AddAttribute(231, "ChildContent", (RenderFragment)(text => text.AddContent(232, secret.Name ?? secret.Key)));
                row.CloseComponent();

                if (!string.IsNullOrEmpty(secret.Category))
                {
                    row.OpenComponent<MtBadge>(233);
                    row.AddComponentParameter(234, "Size", Size.Small);
                    row.AddComponentParameter(235, "Color", Color.Secondary);
                    row.AddComponentParameter(236, "Variant", Variant.Text);
                    row.AddAttribute(237, "ChildContent", (RenderFragment)(badge => badge.AddContent(238, secret.Category)));
                    row.CloseComponent();
                }
            }));
            details.CloseComponent();

            if (!string.IsNullOrEmpty(secret.Description))
            {
                details.OpenComponent<MudText>(239);
                details.AddComponentParameter(240, "Typo", Typo.body2);
                details.AddComponentParameter(241, "Color", Color.Secondary);
                details.AddAttribute(242, "ChildContent", (RenderFragment)(text => text.AddContent(243, secret.Description)));
                details.CloseComponent();
            }

            details.OpenComponent<MudText>(244);
            details.AddComponentParameter(245, "Typo", Typo.caption);
            details.AddComponentParameter(246, "Color", Color.Secondary);
            details.AddAttribute(247, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(248, "Key: ");
                text.AddContent(249, secret.Key);
            }));
            details.CloseComponent();

            // Renders the tag row only when Tags is non-null and has at least one entry. Each tag
            // becomes its own badge.
            if (secret.Tags != null && secret.Tags.Length != 0)
            {
                details.OpenComponent<MudStack>(250);
                details.AddComponentParameter(251, "Row", true);
                details.AddComponentParameter(252, "Spacing", 1);
                details.AddAttribute(253, "ChildContent", (RenderFragment)(tags =>
                {
                    foreach (var tag in secret.Tags)
                    {
                        tags.OpenComponent<MtBadge>(254);
                        tags.AddComponentParameter(255, "Size", Size.Small);
                        tags.AddComponentParameter(256, "Color", Color.Primary);
                        tags.AddComponentParameter(257, "Variant", Variant.Outlined);
                        tags.AddAttribute(258, "ChildContent", (RenderFragment)(badge => badge.AddContent(259, tag)));
                        tags.CloseComponent();
                    }
                }));
                details.CloseComponent();
            }

            details.OpenComponent<MudText>(260);
            details.AddComponentParameter(261, "Typo", Typo.caption);
            details.AddComponentParameter(262, "Color", Color.Secondary);
            details.AddAttribute(263, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(264, "Value: ");
                // The mask reveals length only up to 20 characters. Example: a 32-character value
                // shows 20 asterisks, a 5-character value shows 5, and a null value shows none.
                text.AddContent(265, new string('*', Math.Min(secret.Value?.Length ?? 0, 20)));
            }));
            details.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // The subscription is paired with the removal in Dispose. UpdateFilteredSecrets runs right after it
        // so the list shows whatever SecretManagerState already holds when the dialog opens,
        // without waiting for a refresh.
        SecretManagerState.StateChanged += OnStateChanged;
        UpdateFilteredSecrets();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        
    }

    /// <summary>
    /// Handles changes raised by SecretManagerState. The event may fire outside the renderer's
    /// synchronization context, so the work is dispatched through InvokeAsync.
    /// </summary>
    private void OnStateChanged(object? sender, EventArgs e)
    {
        // Recomputes the filter before re-rendering, so the list reflects the state's new secrets
        // under the current search term.
        InvokeAsync(() =>
        {
            UpdateFilteredSecrets();
            StateHasChanged();
        }).ContinueWith(t =>
        {
            // The handler returns void and cannot await the dispatch. Faults are therefore caught
            // in this continuation, on the default scheduler, and written to standard error
            // instead of being lost.
            if (t.IsFaulted && t.Exception != null)
            {
                Console.Error.WriteLine($"Error in OnStateChanged: {t.Exception}");
            }
        }, TaskScheduler.Default);
    }

    /// <summary>
    /// Switches the active manager after a selection. A null or empty name is ignored and leaves
    /// the current manager and the list untouched.
    /// </summary>
    private async Task OnManagerChanged(string managerName)
    {
        if (!string.IsNullOrEmpty(managerName))
        {
            // Awaited before any UI state is reset, so if the switch throws, the old status,
            // search term and secrets stay as they were.
            await SecretManagerState.SetActiveManagerAsync(managerName);
            _statusMessage = null;
            // The search term is cleared so the new manager's list starts unfiltered.
            _searchTerm = string.Empty;
            // The clear has to come before UpdateFilteredSecrets. Otherwise _filteredSecrets would still
            // point at the old store's secrets.
            SecretManagerState.ClearSecrets();
            UpdateFilteredSecrets();
        }
    }

    /// <summary>
    /// A null value from the text field is stored as an empty string, which UpdateFilteredSecrets
    /// treats as no filter.
    /// </summary>
    private void OnSearchTermChanged(string newValue)
    {
        _searchTerm = newValue ?? string.Empty;
        UpdateFilteredSecrets();
        StateHasChanged();
    }

    /// <summary>
    /// Sets _filteredSecrets from SecretManagerState.Secrets and _searchTerm. Callers must run it
    /// after any change to either, otherwise the list shows stale data.
    /// </summary>
    private void UpdateFilteredSecrets()
    {
        if (string.IsNullOrWhiteSpace(_searchTerm))
        {
            // No term: the list shows the state's collection itself, not a filtered copy.
            _filteredSecrets = SecretManagerState.Secrets;
        }
        else
        {
            // A secret matches if the term appears, ignoring case, in its key, name, description,
            // category or any tag. Null optional fields count as no match. Example: the term "DB"
            // matches a key "db-password" or a tag "db".
            var term = _searchTerm.ToLowerInvariant();
            _filteredSecrets = SecretManagerState.Secrets
                .Where(s => 
                    s.Key.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                    (s.Name?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (s.Description?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (s.Tags?.Any(t => t.Contains(term, StringComparison.OrdinalIgnoreCase)) ?? false) ||
                    (s.Category?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false));
        }
    }

    /// <summary>
    /// Reloads the secret list from the active manager and reports the outcome. TestConnection and
    /// SaveSecret also call it as a follow-up step.
    /// </summary>
    private async Task RefreshSecrets()
    {
        // The warning appears without an explicit re-render, because ComponentBase re-renders
        // after an event callback completes.
        if (!SecretManagerState.CanSearch())
        {
            _statusMessage = "This manager does not support listing secrets.";
            _alertSeverity = Severity.Warning;
            return;
        }

        _isRefreshing = true;
        _statusMessage = null;
        // Renders before the await, so the progress bar and the disabled Refresh button are
        // visible while the call runs.
        StateHasChanged();

        var result = await SecretManagerState.RefreshSecretsAsync();
        
        if (result.Success)
        {
            // The count is read from the state after the refresh. Example: three loaded secrets
            // give "Loaded 3 secret(s)".
            _statusMessage = $"Loaded {SecretManagerState.Secrets.Count} secret(s)";
            _alertSeverity = Severity.Success;
        }
        else
        {
            _statusMessage = result.ErrorMessage ?? "Failed to refresh secrets";
            // The severity comes from the error kind, so a refusal and an unsupported operation
            // look different to the user.
            _alertSeverity = GetSeverityForErrorKind(result.ErrorKind);
        }

        // Runs after failures too, so the list always matches whatever the state now holds.
        UpdateFilteredSecrets();
        _isRefreshing = false;
        StateHasChanged();
    }

    /// <summary>
    /// Checks the active manager's connection. When the check succeeds and the manager supports
    /// listing, it goes straight on to load the secrets.
    /// </summary>
    private async Task TestConnection()
    {
        _isTesting = true;
        _statusMessage = null;
        StateHasChanged();

        // Checked after the busy flag is set, so this early exit has to clear the flag and
        // re-render itself.
        if (SecretManagerState.CurrentManager == null)
        {
            _statusMessage = "No secret manager is active";
            _alertSeverity = Severity.Warning;
            _isTesting = false;
            StateHasChanged();
            return;
        }

        // Calls the manager directly rather than going through SecretManagerState.
        var result = await SecretManagerState.CurrentManager.TestConnectionAsync();
        
        if (result.Success)
        {
            _statusMessage = $"{SecretManagerState.CurrentManager.Name}: Connection successful";
            _alertSeverity = Severity.Success;
            
            if (SecretManagerState.CanSearch())
            {
                // _isTesting is cleared before the refresh so the Test Connection button is
                // enabled again. RefreshSecrets then sets the status to null and replaces it, so
                // the "Connection successful" text is overwritten by the load result.
                _isTesting = false;
                StateHasChanged();
                await RefreshSecrets();
                return;
            }
        }
        else
        {
            _statusMessage = result.ErrorMessage ?? "Connection test failed";
            _alertSeverity = GetSeverityForErrorKind(result.ErrorKind);
        }

        _isTesting = false;
        StateHasChanged();
    }

    /// <summary>
    /// Maps an error kind to an alert severity. Null and any kind not listed fall to Error.
    /// Example: NotSupported shows as Info, InvalidKey as Warning, AccessDenied as Error.
    /// </summary>
    private static Severity GetSeverityForErrorKind(SecretOperationErrorKind? errorKind) => errorKind switch
    {
        SecretOperationErrorKind.NotFound => Severity.Warning,
        SecretOperationErrorKind.AccessDenied => Severity.Error,
        SecretOperationErrorKind.ConnectionFailed => Severity.Error,
        SecretOperationErrorKind.NotSupported => Severity.Info,
        SecretOperationErrorKind.InvalidKey => Severity.Warning,
        _ => Severity.Error
    };

    /// <summary>
    /// Closing the form through the toggle also clears its inputs, so reopening it starts empty.
    /// </summary>
    private void ToggleAddSecretForm()
    {
        _showAddSecretForm = !_showAddSecretForm;
        if (!_showAddSecretForm)
        {
            ClearAddSecretForm();
        }
    }

    private void CancelAddSecret()
    {
        _showAddSecretForm = false;
        ClearAddSecretForm();
    }

    private void ClearAddSecretForm()
    {
        _newSecretKey = string.Empty;
        _newSecretValue = string.Empty;
    }

    /// <summary>
    /// Writes the entered key and value through the active manager. When the manager supports
    /// listing, the list is reloaded afterwards.
    /// </summary>
    private async Task SaveSecret()
    {
        if (string.IsNullOrWhiteSpace(_newSecretKey) || string.IsNullOrWhiteSpace(_newSecretValue))
        {
            return;
        }

        // Writing needs the active manager to implement ISecretWriter. A null manager also fails
        // this match and gets the same warning.
        if (SecretManagerState.CurrentManager is not ISecretWriter writer)
        {
            _statusMessage = "Current manager does not support writing secrets.";
            _alertSeverity = Severity.Warning;
            return;
        }

        _isSaving = true;
        _statusMessage = null;
        StateHasChanged();

        // The key and value are passed exactly as typed, without trimming.
        var result = await writer.SetSecretAsync(_newSecretKey, _newSecretValue);

        if (result.Success)
        {
            // The message is built before ClearAddSecretForm empties _newSecretKey. Reversing the
            // two steps would show an empty key in the message.
            _statusMessage = $"Secret '{_newSecretKey}' saved successfully.";
            _alertSeverity = Severity.Success;
            _showAddSecretForm = false;
            ClearAddSecretForm();
            
            // When a refresh follows, its own status ("Loaded N secret(s)" or an error) replaces
            // the save message.
            if (SecretManagerState.CanSearch())
            {
                await RefreshSecrets();
            }
        }
        else
        {
            _statusMessage = result.ErrorMessage ?? "Failed to save secret.";
            _alertSeverity = GetSeverityForErrorKind(result.ErrorKind);
        }

        // Cleared only after any follow-up refresh has finished, so Add Secret stays disabled for
        // the whole sequence.
        _isSaving = false;
        StateHasChanged();
    }

    /// <summary>
    /// Closing the form through the toggle also drops the fetched secret, so its value does not
    /// stay on screen.
    /// </summary>
    private void ToggleGetSecretForm()
    {
        _showGetSecretForm = !_showGetSecretForm;
        if (!_showGetSecretForm)
        {
            ClearGetSecretForm();
        }
    }

    private void CancelGetSecret()
    {
        _showGetSecretForm = false;
        ClearGetSecretForm();
    }

    /// <summary>
    /// Clearing _retrievedSecret hides the result panel along with the key.
    /// </summary>
    private void ClearGetSecretForm()
    {
        _getSecretKey = string.Empty;
        _retrievedSecret = null;
    }

    /// <summary>
    /// Fetches one secret by key through SecretManagerState and shows it in the get form.
    /// </summary>
    private async Task GetSecret()
    {
        if (string.IsNullOrWhiteSpace(_getSecretKey))
        {
            return;
        }

        // Neither guard touches the busy flag, so no reset is needed when they return early.
        if (SecretManagerState.CurrentManager == null)
        {
            _statusMessage = "No secret manager is active.";
            _alertSeverity = Severity.Warning;
            return;
        }

        _isGetting = true;
        _statusMessage = null;
        // Cleared before the call, so a secret from an earlier key is never shown next to a new
        // key while the fetch runs or after it fails.
        _retrievedSecret = null;
        StateHasChanged();

        var result = await SecretManagerState.GetSecretAsync(_getSecretKey);

        // A success without a value is handled as a failure. With no error message, the text then
        // says the key was not found, and a null ErrorKind maps to Error.
        if (result.Success && result.Value != null)
        {
            _retrievedSecret = result.Value;
            _statusMessage = $"Secret '{_getSecretKey}' retrieved successfully.";
            _alertSeverity = Severity.Success;
        }
        else
        {
            _statusMessage = result.ErrorMessage ?? $"Secret '{_getSecretKey}' not found.";
            _alertSeverity = GetSeverityForErrorKind(result.ErrorKind);
        }

        _isGetting = false;
        StateHasChanged();
    }

    /// <summary>
    /// The null-conditional call makes this do nothing when no dialog instance was cascaded.
    /// </summary>
    private void Close() => MudDialog?.Close();

    /// <summary>
    /// Removes the handler added in OnInitialized. Without it, the state would keep a reference to
    /// this component and keep calling OnStateChanged after the dialog closes.
    /// </summary>
    public void Dispose()
    {
        SecretManagerState.StateChanged -= OnStateChanged;
    }
}
