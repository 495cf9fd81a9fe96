/*
 * Builds, in hand-written render-tree code rather than Razor markup, a MudBlazor dialog that shows
 * details of one loaded plugin. The host passes a PluginInfo through the Plugin parameter, and the
 * surrounding dialog instance arrives as a cascading value. BuildRenderTree gives MudDialog two
 * fragments. The content fragment stacks label/value rows drawn from the plugin's manifest and
 * runtime data, and leaves out optional rows when their values are empty. The actions fragment
 * holds one Close button that calls back into Close, which dismisses the dialog through the
 * cascaded instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Aldania.Framework.Components.Badge;
using Aldania.Framework.Components.Buttons;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

/// <summary>
/// Every builder call uses a literal sequence number tied to its place in the source. Blazor's diff
/// matches frames across renders by these numbers, so each call site keeps its own constant even
/// inside conditional branches. Gaps such as 9, 11 and 20 are allowed because the numbers only need
/// to rise in source order.
/// </summary>
public class AboutPluginDialog : ComponentBase
{
    /// <summary>
    /// Supplied by MudBlazor when the dialog is opened through its dialog service. It is declared
    /// non-null, but Close reaches it with ?., so a missing cascade makes Close do nothing instead
    /// of throwing.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// May be null, for example before the host sets it; the content fragment then renders nothing.
    /// </summary>
    [Parameter]
    public PluginInfo? Plugin { get; set; }

    private void Close() => MudDialog?.Close();

    /// <summary>
    /// Read only in the Project URL row, where a non-null value makes the URL render as a clickable
    /// link instead of plain text.
    /// </summary>
    [Inject]
    private ILinkOpenService LinkOpenService { get; set; } = null!;

    /// <summary>
    /// The fragments are lambdas that MudDialog runs when it renders its own content, so they read
    /// Plugin and LinkOpenService at that moment, not at the time this method runs.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            // Returning here leaves only the content area empty. The DialogActions fragment is
            // separate, so the Close button still appears with no plugin set.
            if (Plugin == null)
            {
                return;
            }

            // The outer stack's Spacing 4 separates the field groups. Each group is an inner stack
            // with Spacing 2 that keeps a label close to its value.
            content.OpenComponent<MudStack>(2);
            content.AddComponentParameter(3, "Spacing", 4);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                // The manifest name serves as the dialog heading, followed by a divider.
                stack.OpenComponent<MudText>(5);
                stack.AddComponentParameter(6, "Typo", Typo.h6);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, Plugin.Manifest.Name)));
                stack.CloseComponent();

                stack.OpenComponent<MudDivider>(10);
                stack.CloseComponent();

                // Every field group follows one pattern: a secondary-colored body2 label above a
                // body1 value. ID, Version and Developer are always shown, even when their values
                // are empty.
                stack.OpenComponent<MudStack>(12);
                stack.AddComponentParameter(13, "Spacing", 2);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudText>(15);
                    field.AddComponentParameter(16, "Typo", Typo.body2);
                    field.AddComponentParameter(17, "Color", Color.Secondary);
                    field.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, "ID")));
                    field.CloseComponent();
                    field.OpenComponent<MudText>(21);
                    field.AddComponentParameter(22, "Typo", Typo.body1);
                    field.AddAttribute(23, "ChildContent", (RenderFragment)(text => text.AddContent(24, Plugin.Manifest.Id)));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(26);
                stack.AddComponentParameter(27, "Spacing", 2);
                stack.AddAttribute(28, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudText>(29);
                    field.AddComponentParameter(30, "Typo", Typo.body2);
                    field.AddComponentParameter(31, "Color", Color.Secondary);
                    field.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, "Version")));
                    field.CloseComponent();
                    field.OpenComponent<MudText>(35);
                    field.AddComponentParameter(36, "Typo", Typo.body1);
                    field.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, Plugin.Manifest.Version)));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(40);
                stack.AddComponentParameter(41, "Spacing", 2);
                stack.AddAttribute(42, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudText>(43);
                    field.AddComponentParameter(44, "Typo", Typo.body2);
                    field.AddComponentParameter(45, "Color", Color.Secondary);
                    field.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "Developer")));
                    field.CloseComponent();
                    field.OpenComponent<MudText>(49);
                    field.AddComponentParameter(50, "Typo", Typo.body1);
                    field.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, Plugin.Manifest.Developer)));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                // Shown only when the description has a non-whitespace character; null, "" and "
                // " all hide the whole row, label included.
                if (!string.IsNullOrWhiteSpace(Plugin.Manifest.Description))
                {
                    stack.OpenComponent<MudStack>(53);
                    stack.AddComponentParameter(54, "Spacing", 2);
                    stack.AddAttribute(55, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<MudText>(56);
                        field.AddComponentParameter(57, "Typo", Typo.body2);
                        field.AddComponentParameter(58, "Color", Color.Secondary);
                        field.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Description")));
                        field.CloseComponent();
                        field.OpenComponent<MudText>(62);
                        field.AddComponentParameter(63, "Typo", Typo.body1);
                        field.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, Plugin.Manifest.Description)));
                        field.CloseComponent();
                    }));
                    stack.CloseComponent();
                }

                // The same whitespace test hides the row; when shown, the value is either a link
                // or plain text, depending on the injected service.
                if (!string.IsNullOrWhiteSpace(Plugin.Manifest.ProjectUrl))
                {
                    stack.OpenComponent<MudStack>(66);
                    stack.AddComponentParameter(67, "Spacing", 2);
                    stack.AddAttribute(68, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<MudText>(69);
                        field.AddComponentParameter(70, "Typo", Typo.body2);
                        field.AddComponentParameter(71, "Color", Color.Secondary);
                        field.AddAttribute(72, "ChildContent", (RenderFragment)(text => text.AddContent(73, "Project URL")));
                        field.CloseComponent();
                        // Target "_blank" asks the browser to open the URL in a new tab or window.
                        // The return leaves only this fragment lambda, which skips the plain-text
                        // fallback below.
                        if (LinkOpenService != null)
                        {
                            field.OpenComponent<MudLink>(74);
                            field.AddComponentParameter(75, "Href", Plugin.Manifest.ProjectUrl);
                            field.AddComponentParameter(76, "Target", "_blank");
                            field.AddAttribute(77, "ChildContent", (RenderFragment)(text => text.AddContent(78, Plugin.Manifest.ProjectUrl)));
                            field.CloseComponent();
                            return;
                        }
                        // Reached only when LinkOpenService is null; the URL then shows as
                        // unclickable text.
                        field.OpenComponent<MudText>(79);
                        field.AddComponentParameter(80, "Typo", Typo.body1);
                        field.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, Plugin.Manifest.ProjectUrl)));
                        field.CloseComponent();
                    }));
                    stack.CloseComponent();
                }

                // Unlike the string fields, this row is tested only against null, so any non-null
                // value, even an empty one, still renders the row.
                if (Plugin.Manifest.MinimumFrameworkVersion != null)
                {
                    stack.OpenComponent<MudStack>(83);
                    stack.AddComponentParameter(84, "Spacing", 2);
                    stack.AddAttribute(85, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<MudText>(86);
                        field.AddComponentParameter(87, "Typo", Typo.body2);
                        field.AddComponentParameter(88, "Color", Color.Secondary);
                        field.AddAttribute(89, "ChildContent", (RenderFragment)(text => text.AddContent(90, "Minimum Framework Version")));
                        field.CloseComponent();
                        field.OpenComponent<MudText>(92);
                        field.AddComponentParameter(93, "Typo", Typo.body1);
                        field.AddAttribute(94, "ChildContent", (RenderFragment)(text => text.AddContent(95, Plugin.Manifest.MinimumFrameworkVersion)));
                        field.CloseComponent();
                    }));
                    stack.CloseComponent();
                }

                // The Status row is always shown. The badge is green with "Enabled" when IsEnabled
                // is true, and red with "Disabled" otherwise. The inline width of 10% sizes it
                // relative to its container.
                stack.OpenComponent<MudStack>(96);
                stack.AddComponentParameter(97, "Spacing", 2);
                stack.AddAttribute(98, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudText>(99);
                    field.AddComponentParameter(100, "Typo", Typo.body2);
                    field.AddComponentParameter(101, "Color", Color.Secondary);
                    field.AddAttribute(102, "ChildContent", (RenderFragment)(text => text.AddContent(103, "Status")));
                    field.CloseComponent();
                    field.OpenComponent<MtBadge>(105);
                    field.AddComponentParameter(106, "Size", Size.Small);
                    field.AddComponentParameter(107, "Color", Plugin.IsEnabled ? Color.Success : Color.Error);
                    field.AddComponentParameter(108, "Style", "width: 10%;");
                    field.AddComponentParameter(109, "Variant", Variant.Filled);
                    field.AddAttribute(110, "ChildContent", (RenderFragment)(text => text.AddContent(111, Plugin.IsEnabled ? "Enabled" : "Disabled")));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(113);
                stack.AddComponentParameter(114, "Spacing", 2);
                stack.AddAttribute(115, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudText>(116);
                    field.AddComponentParameter(117, "Typo", Typo.body2);
                    field.AddComponentParameter(118, "Color", Color.Secondary);
                    field.AddAttribute(119, "ChildContent", (RenderFragment)(text => text.AddContent(120, "Loaded At")));
                    field.CloseComponent();
                    field.OpenComponent<MudText>(122);
                    field.AddComponentParameter(123, "Typo", Typo.body1);
                    // The "g" format is the general short date and short time pattern of the
                    // current culture, so the text differs between cultures.
                    field.AddAttribute(124, "ChildContent", (RenderFragment)(text => text.AddContent(125, Plugin.LoadedAt.ToString("g"))));
                    field.CloseComponent();
                }));
                stack.CloseComponent();

                // The whitespace test hides this row for plugins without a source path. break-all
                // lets a long path with no spaces wrap at any character instead of overflowing the
                // dialog.
                if (!string.IsNullOrWhiteSpace(Plugin.SourcePath))
                {
                    stack.OpenComponent<MudStack>(126);
                    stack.AddComponentParameter(127, "Spacing", 2);
                    stack.AddAttribute(128, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<MudText>(129);
                        field.AddComponentParameter(130, "Typo", Typo.body2);
                        field.AddComponentParameter(131, "Color", Color.Secondary);
                        field.AddAttribute(132, "ChildContent", (RenderFragment)(text => text.AddContent(133, "Source Path")));
                        field.CloseComponent();
                        field.OpenComponent<MudText>(135);
                        field.AddComponentParameter(136, "Typo", Typo.body1);
                        field.AddComponentParameter(137, "Style", "word-break: break-all;");
                        field.AddAttribute(138, "ChildContent", (RenderFragment)(text => text.AddContent(139, Plugin.SourcePath)));
                        field.CloseComponent();
                    }));
                    stack.CloseComponent();
                }

                // The divider and "Components" header appear when either list is non-empty. Each
                // count line then shows only when its own count is above zero. With 2 menu
                // components and 0 context panel components, the header appears with just "Menu
                // Components: 2".
                if (Plugin.MenuComponents.Count > 0 || Plugin.ContextPanelComponents.Count > 0)
                {
                    stack.OpenComponent<MudDivider>(140);
                    stack.CloseComponent();
                    stack.OpenComponent<MudStack>(142);
                    stack.AddComponentParameter(143, "Spacing", 2);
                    stack.AddAttribute(144, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<MudText>(145);
                        field.AddComponentParameter(146, "Typo", Typo.body2);
                        field.AddComponentParameter(147, "Color", Color.Secondary);
                        field.AddAttribute(148, "ChildContent", (RenderFragment)(text => text.AddContent(149, "Components")));
                        field.CloseComponent();
                        if (Plugin.MenuComponents.Count > 0)
                        {
                            field.OpenComponent<MudText>(150);
                            field.AddComponentParameter(151, "Typo", Typo.body1);
                            field.AddAttribute(152, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(153, "Menu Components: ");
                                // The integer count goes through the object overload of AddContent
                                // and renders as its string form next to the label.
                                text.AddContent(154, Plugin.MenuComponents.Count);
                            }));
                            field.CloseComponent();
                        }
                        if (Plugin.ContextPanelComponents.Count > 0)
                        {
                            field.OpenComponent<MudText>(155);
                            field.AddComponentParameter(156, "Typo", Typo.body1);
                            field.AddAttribute(157, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(158, "Context Panel Components: ");
                                text.AddContent(159, Plugin.ContextPanelComponents.Count);
                            }));
                            field.CloseComponent();
                        }
                    }));
                    stack.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        // Set on the same MudDialog as DialogContent but outside the Plugin null guard, so the
        // action area never depends on the plugin.
        builder.AddAttribute(160, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MtButton>(161);
            actions.AddComponentParameter(162, "Text", "Close");
            // Passing this as the receiver routes the click through the component's event
            // handling, so it re-renders after the handler. The factory adapts the parameterless
            // Close to an EventCallback<MouseEventArgs> and discards the mouse arguments.
            actions.AddComponentParameter(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            actions.AddComponentParameter(164, "Variant", Variant.Text);
            actions.CloseComponent();
        }));
        // Closes the MudDialog opened at the top. Each OpenComponent must be matched by a
        // CloseComponent in nesting order, or the render tree is malformed.
        builder.CloseComponent();
    }
}
