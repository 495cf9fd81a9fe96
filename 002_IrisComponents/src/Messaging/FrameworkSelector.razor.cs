/*
 * Provides a tab for choosing a messaging framework and editing a list of additional key/value
 * properties; its Name and ComponentType overrides fit it into the dynamic tab layout. All state
 * lives in the injected MessageState. The select reads SelectedFramework and writes back through
 * SetFramework, and the grid lists, adds and removes entries through AdditionalProperties,
 * AddAdditionalProperty and RemoveAdditionalProperty. The property grid is rendered only while a
 * framework is selected, and every callback is created with this component as receiver, so the
 * component re-renders after each change.
 */
using Iris.Components.Shared;
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Messaging;

public partial class FrameworkSelector : DynamicTabView
{
    [Inject]
    public MessageState MessageState { get; set; }

    /// <summary>
    /// This text is what LayoutPreview lists for the tab in its zone rows.
    /// </summary>
    public override string Name { get; set; } = "Frameworks";

    /// <summary>
    /// Set to this class itself, so each instance reports its own component type.
    /// </summary>
    public override Type ComponentType { get; set; } = typeof(FrameworkSelector);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudSelect<string>>(2);
            // The select is controlled: it shows SelectedFramework, a new choice takes effect only
            // through SetFramework, and no local copy is kept here.
            stack.AddComponentParameter(3, "Value", MessageState.SelectedFramework);
            stack.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, framework => MessageState.SetFramework(framework)));
            stack.AddComponentParameter(5, "Dense", true);
            stack.AddComponentParameter(6, "Label", "Framework");
            stack.AddComponentParameter(7, "Variant", Variant.Text);
            // Clearing the select reports the cleared value through ValueChanged; whenever
            // SelectedFramework ends up null, the grid below is left out.
            stack.AddComponentParameter(8, "Clearable", true);
            stack.AddAttribute(9, "ChildContent", (RenderFragment)(select =>
            {
                // Only these two fixed strings can be picked from the list, so a picked value
                // passed to SetFramework is exactly one of them.
                select.OpenComponent<MudSelectItem<string>>(10);
                select.AddComponentParameter(11, "Value", "MassTransit");
                select.CloseComponent();
                select.OpenComponent<MudSelectItem<string>>(13);
                select.AddComponentParameter(14, "Value", "NServiceBus");
                select.CloseComponent();
            }));
            stack.CloseComponent();

            // Guards the whole grid on a selected framework, so properties can be viewed or edited
            // only once one is chosen.
            if (MessageState.SelectedFramework != null)
            {
                stack.OpenComponent<MudDataGrid<DictionaryViewModel>>(15);
                stack.AddComponentParameter(16, "Class", "iris-table");
                stack.AddComponentParameter(17, "Hover", true);
                stack.AddComponentParameter(18, "Dense", true);
                // Items is given the MessageState collection directly; additions and removals show
                // after the re-render that follows each callback.
                stack.AddComponentParameter(19, "Items", MessageState.AdditionalProperties);
                stack.AddComponentParameter(20, "ReadOnly", false);
                // Form mode edits a row in a separate form rather than inline in the grid's cells.
                stack.AddComponentParameter(21, "EditMode", DataGridEditMode.Form);
                // A row click opens its form, so the key and value of a property can be edited.
                stack.AddComponentParameter(50, "EditTrigger", DataGridEditTrigger.OnRowClick);
                stack.AddComponentParameter(22, "ColumnResizeMode", ResizeMode.Column);
                stack.AddAttribute(23, "ToolBarContent", (RenderFragment)(toolbar =>
                {
                    toolbar.OpenComponent<MudText>(24);
                    toolbar.AddComponentParameter(25, "Typo", Typo.subtitle1);
                    toolbar.AddComponentParameter(26, "Class", "mud-text-secondary");
                    toolbar.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, "Additional Properties")));
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<MudSpacer>(30);
                    toolbar.CloseComponent();
                    toolbar.OpenComponent<IconTextButton>(32);
                    // Each click adds a new entry keyed "Untitled" with an empty value. Repeated
                    // clicks add several entries with the same key, because nothing here checks
                    // for duplicates.
                    toolbar.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create(this, () => MessageState.AddAdditionalProperty(new DictionaryViewModel { Key = "Untitled", Value = "" })));
                    toolbar.AddComponentParameter(34, "Icon", IrisIcons.Add);
                    toolbar.AddComponentParameter(35, "Text", "Add Property");
                    toolbar.CloseComponent();
                }));
                stack.AddAttribute(36, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<TemplateColumn<DictionaryViewModel>>(37);
                    columns.AddComponentParameter(38, "CellClass", "grid-icon-col");
                    // In the leading icon column, the info icon and its tooltip appear only for
                    // rows with a non-blank Description; the null-conditional access leaves the
                    // cell empty when the context or the item is null.
                    columns.AddComponentParameter(39, "CellTemplate", (RenderFragment<CellContext<DictionaryViewModel>>)(context => cell =>
                    {
                        if (!string.IsNullOrWhiteSpace(context?.Item?.Description))
                        {
                            cell.OpenComponent<MudTooltip>(40);
                            cell.AddComponentParameter(41, "Text", context.Item.Description);
                            cell.AddAttribute(42, "ChildContent", (RenderFragment)(tooltip =>
                            {
                                tooltip.OpenElement(43, "span");
                                tooltip.AddAttribute(44, "style", "width:30px");
                                tooltip.OpenComponent<MudIcon>(45);
                                tooltip.AddComponentParameter(46, "Size", Size.Small);
                                tooltip.AddComponentParameter(47, "Icon", "bi bi-info-circle");
                                tooltip.AddComponentParameter(48, "Class", "mb-3");
                                tooltip.AddComponentParameter(49, "Color", Color.Info);
                                tooltip.CloseComponent();
                                tooltip.CloseElement();
                            }));
                            cell.CloseComponent();
                        }
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<DictionaryViewModel, string>>(51);
                    // Expression bindings tie these two columns to Key and Value, which the edit
                    // form lets the user change.
                    columns.AddComponentParameter(52, "Property", (System.Linq.Expressions.Expression<Func<DictionaryViewModel, string>>)(x => x.Key));
                    columns.AddComponentParameter(53, "Title", "Property");
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<DictionaryViewModel, string>>(55);
                    columns.AddComponentParameter(56, "Property", (System.Linq.Expressions.Expression<Func<DictionaryViewModel, string>>)(x => x.Value));
                    columns.AddComponentParameter(57, "Title", "Value");
                    columns.CloseComponent();

                    // In the trailing delete column, the same button is rendered in both
                    // CellTemplate and EditTemplate, so a row can still be removed while it is
                    // being edited.
                    columns.OpenComponent<TemplateColumn<DictionaryViewModel>>(59);
                    columns.AddComponentParameter(60, "CellClass", "grid-icon-col");
                    columns.AddComponentParameter(61, "CellTemplate", (RenderFragment<CellContext<DictionaryViewModel>>)(context => cell =>
                    {
                        cell.OpenElement(62, "span");
                        cell.AddAttribute(63, "style", "width:30px;float:right;");
                        cell.OpenComponent<IconButton>(64);
                        cell.AddComponentParameter(65, "Class", "icon-btn-danger");
                        cell.AddComponentParameter(66, "Style", "background-color:transparent;");
                        cell.AddComponentParameter(67, "Name", IrisIcons.Delete);
                        cell.AddComponentParameter(68, "Title", "Delete Property");
                        // The lambda captures this row's context, so the removal targets the item
                        // the button was rendered for, even if the list order changes later.
                        cell.AddComponentParameter(69, "ButtonClicked", EventCallback.Factory.Create(this, () => MessageState.RemoveAdditionalProperty(context.Item)));
                        cell.CloseComponent();
                        cell.CloseElement();
                    }));
                    columns.AddComponentParameter(70, "EditTemplate", (RenderFragment<CellContext<DictionaryViewModel>>)(context => cell =>
                    {
                        cell.OpenElement(71, "span");
                        cell.AddAttribute(72, "style", "width:30px;float:right;");
                        cell.OpenComponent<IconButton>(73);
                        cell.AddComponentParameter(74, "Class", "icon-btn-danger");
                        cell.AddComponentParameter(75, "Style", "background-color:transparent;");
                        cell.AddComponentParameter(76, "Name", IrisIcons.Delete);
                        cell.AddComponentParameter(77, "Title", "Delete Property");
                        // Removes the row being edited through the same MessageState call as the
                        // button in the normal cell.
                        cell.AddComponentParameter(78, "ButtonClicked", EventCallback.Factory.Create(this, () => MessageState.RemoveAdditionalProperty(context.Item)));
                        cell.CloseComponent();
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();
                }));
                stack.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
