/*
 * Shows a MudBlazor dialog that lists keyboard shortcuts: a fixed set of built-in entries, then
 * every user key binding that currently has a chord, in one small table per category. The render
 * method reads the static entries and the injected binding service each time it runs, so a
 * rebinding appears on the next render without any cached copy. The close icon in the title and
 * the footer button both call the same handler, which cancels the cascaded dialog instance.
 */
using System.Linq;
using Aldania.Framework.Infrastructure.Keyboard;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Help;

public class KeyboardShortcutsDialog : ComponentBase
{
    /// <summary>
    /// The MudBlazor dialog that hosts this component fills this in through the cascade. The
    /// default! only quiets nullability warnings, so Close relies on the component being rendered
    /// inside a dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// The user's key bindings, listed after the fixed shortcuts with the chords they have now.
    /// </summary>
    [Inject] private IKeyBindingService Bindings { get; set; } = default!;

    /// <summary>
    /// Built-in rows, placed ahead of the user bindings. The palette is listed twice because each
    /// chord gets its own row. All three share the General category, so they end up in the same
    /// table.
    /// </summary>
    private static readonly ShortcutEntry[] _shortcuts =
    [
        new("General", "Command Palette",    "Cmd/Ctrl + P"),
        new("General", "Command Palette",    "Cmd/Ctrl + ,"),
        new("General", "Keyboard Shortcuts", "Cmd/Ctrl + ?"),
    ];

    /// <summary>
    /// Fills the dialog's TitleContent, DialogContent and DialogActions slots. The sequence numbers
    /// are fixed literals so Blazor's diff can match frames between renders. Reusing the same
    /// numbers inside the loops is expected, because every pass emits the same shape.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudDialog>(0);
        // Title row: icon, heading, then a spacer that pushes the close icon to the far right.
        __builder.AddAttribute(1, "TitleContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<MudBlazor.MudStack>(2);
            __builder2.AddComponentParameter(3, "Row", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder2.AddComponentParameter(4, "AlignItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.AlignItems?>(MudBlazor.AlignItems.Center));
            __builder2.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<MudBlazor.MudIcon>(6);
                __builder3.AddComponentParameter(7, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
                __builder3.AddComponentParameter(8, "Class", "mr-4");
                __builder3.AddComponentParameter(9, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IrisIcons.Keyboard));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(10, "\r\n            ");
                __builder3.OpenComponent<MudBlazor.MudText>(11);
                __builder3.AddComponentParameter(12, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                __builder3.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.AddContent(14, "Keyboard Shortcuts");
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(15, "\r\n            ");
                __builder3.OpenComponent<MudBlazor.MudSpacer>(16);
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(17, "\r\n            ");
                __builder3.OpenComponent<MudBlazor.MudIconButton>(18);
                __builder3.AddComponentParameter(19, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Icons.Material.Filled.Close));
                // Same handler as the footer button, so either control dismisses the dialog the
                // same way.
                __builder3.AddComponentParameter(20, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, Close)));
                __builder3.CloseComponent();
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.AddAttribute(21, "DialogContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // The static entries come first in the concatenation, and GroupBy orders groups by the
            // first key it sees and keeps items in source order. As a result, General is always
            // the first table, and any user binding in General follows the built-in rows. Bindings
            // without a chord are filtered out before the null-forgiving access. Keys are joined
            // with " + ", then every "Cmd" substring is replaced. For example, tokens Cmd, Shift,
            // K give "Cmd + Shift + K", then "Cmd/Ctrl + Shift + K".
            foreach (var group in _shortcuts.Concat(Bindings.GetAll().Where(b => b.CurrentBinding is not null)
                .Select(b => new ShortcutEntry(b.Category, b.DisplayName, string.Join(" + ", b.CurrentBinding!.ToTokens()).Replace("Cmd", "Cmd/Ctrl")))).GroupBy(s => s.Category))
            {
                // Category name, shown as a muted caption above that category's table.
                __builder2.OpenComponent<MudBlazor.MudText>(22);
                __builder2.AddComponentParameter(23, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.caption));
                __builder2.AddComponentParameter(24, "Class", "mt-4 mb-2 mud-text-secondary");
                __builder2.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(26, group.Key);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(27, "\r\n            ");
                // Zero elevation keeps the table flat inside the dialog instead of raising it as a
                // card.
                __builder2.OpenComponent<MudBlazor.MudSimpleTable>(28);
                __builder2.AddComponentParameter(29, "Dense", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                __builder2.AddComponentParameter(30, "Hover", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                __builder2.AddComponentParameter(31, "Elevation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                __builder2.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(33, "tbody");
                    // One row per entry: the description takes the left 60%, and the chord chip is
                    // right-aligned in the remaining 40%.
                    foreach (var shortcut in group)
                    {
                        __builder3.OpenElement(34, "tr");
                        __builder3.OpenElement(35, "td");
                        __builder3.AddAttribute(36, "style", "width: 60%");
                        __builder3.AddContent(37, shortcut.Description);
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(38, "\r\n                        ");
                        __builder3.OpenElement(39, "td");
                        __builder3.AddAttribute(40, "style", "width: 40%; text-align: right;");
                        __builder3.OpenComponent<MudBlazor.MudChip<string>>(41);
                        __builder3.AddComponentParameter(42, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size?>(MudBlazor.Size.Small));
                        __builder3.AddComponentParameter(43, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant?>(MudBlazor.Variant.Outlined));
                        __builder3.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(45, shortcut.Keys);
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.AddAttribute(46, "DialogActions", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // Footer button, the second way to reach Close.
            __builder2.OpenComponent<MudBlazor.MudButton>(47);
            __builder2.AddComponentParameter(48, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, Close)));
            __builder2.AddAttribute(49, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(50, "Close");
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Cancel closes the dialog with a cancelled result, so a caller awaiting it receives no data.
    /// </summary>
    private void Close() => MudDialog.Cancel();

    /// <summary>
    /// Row model shared by both sources. Category selects the table, Description fills the left
    /// cell and Keys is the chip text. Grouping keys only on Category, so record equality plays no
    /// part.
    /// </summary>
    private record ShortcutEntry(string Category, string Description, string Keys);
}
