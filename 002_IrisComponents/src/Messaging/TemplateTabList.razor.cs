/*
 * Renders a tab panel that lists the templates held by the injected TemplatesState, one row per
 * template with rename, JSON preview, load and delete controls. On initialization it subscribes to
 * TemplateStateChanged and reruns the loading routine on each change. That routine fetches the
 * templates, writes their count into the host tab's badge and pushes the tab to LayoutState. While
 * loading, or while the state has no template list, a spinner is shown instead of the rows.
 * Renames and deletes go back through TemplatesState, and Dispose removes the subscription.
 */
using Iris.Components.Templates;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Iris.Components.Shared;
using Iris.Components.Theme;
using Iris.Contracts.Templates.Models;

namespace Iris.Components.Messaging
{
    public class TemplateTabList : DynamicTabView, IDisposable
    {
        public override string Name { get; set; } = "Templates";
        public override Type ComponentType { get; set; } = typeof(TemplateTabList);

        /// <summary>
        /// The tab entry this panel belongs to. Its BadgeCount is overwritten with the template
        /// count on every load, so it must be set before initialization runs.
        /// </summary>
        [Parameter]
        public DynamicTabView Instance { get; set; }

        [Inject]
        public TemplatesState TemplatesState { get; set; }
        [Inject]
        protected LayoutState LayoutState { get; set; } = null!;

        private bool _loading;
        /// <summary>
        /// Kept in a field so Dispose can unsubscribe the same delegate instance; a fresh lambda
        /// would not match and would stay attached.
        /// </summary>
        private Action _templateStateChangedHandler;
        
        protected override void OnInitialized()
        {
            // Any template change reruns the load routine, which refreshes the badge count and the
            // spinner state.
            _templateStateChangedHandler = async () => await OnInitializedAsync();
            TemplatesState.TemplateStateChanged += _templateStateChangedHandler;
        }

        public void Dispose()
        {
            TemplatesState.TemplateStateChanged -= _templateStateChangedHandler;
        }

        private async Task DeleteTemplate(Template t)
        {
            await TemplatesState.DeleteTemplateAsync(t);
        }

        /// <summary>
        /// Looks the template up by id in the current list and ignores an id that is no longer
        /// present. The name is changed on the shared object, then TemplatesState is asked to
        /// update it with false as the second argument.
        /// </summary>
        private async Task TemplateRenamed(Guid templateId, string name)
        {
            var template = TemplatesState.Templates.FirstOrDefault(x => x.TemplateId == templateId);
            if(template == null) return;
            template.Name = name;
            await TemplatesState.UpdateTemplateAsync(template, false);
        }
        
        /// <summary>
        /// Filled by reference capture during rendering, with one text field per template id; the
        /// edit button uses it to focus that template's name field.
        /// </summary>
        private Dictionary<Guid, MudTextField<string>> _templateToField = new();
        /// <summary>
        /// Set to the template whose edit button was pressed, and reset to Guid.Empty when its name
        /// field loses focus.
        /// </summary>
        private Guid FocusedTemplate { get; set; } = Guid.Empty;
        protected override async Task OnInitializedAsync()
        {
            _loading = true;
            // Rendering before the await shows the spinner while templates are fetched; the second
            // call, after _loading is reset, shows the list.
            StateHasChanged();
            _templateCount = (await TemplatesState.GetTemplatesAsync()).Count;
            // The badge takes the count returned by GetTemplatesAsync, and UpdateTab hands the
            // changed tab back to the layout so its header can redraw.
            Instance.BadgeCount = _templateCount;
            LayoutState.UpdateTab(Instance);
            _loading = false;
            StateHasChanged();
        }
        
        private int _templateCount;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                // The early return inside the fragment renders only the spinner, skipping the
                // header and all rows.
                if (TemplatesState.Templates == null || _loading)
                {
                    content.OpenComponent<MudStack>(2);
                    content.AddComponentParameter(3, "AlignItems", AlignItems.Center);
                    content.AddAttribute(4, "ChildContent", (RenderFragment)(loading =>
                    {
                        loading.OpenComponent<MudProgressCircular>(5);
                        loading.AddComponentParameter(6, "Color", Color.Primary);
                        loading.AddComponentParameter(7, "Size", Size.Large);
                        loading.AddComponentParameter(8, "Indeterminate", true);
                        loading.CloseComponent();
                        loading.OpenComponent<MudText>(10);
                        loading.AddComponentParameter(11, "Typo", Typo.subtitle1);
                        loading.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, "Loading...")));
                        loading.CloseComponent();
                    }));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudStack>(14);
                content.AddComponentParameter(15, "Row", true);
                content.AddComponentParameter(16, "Class", "mb-2");
                content.AddAttribute(17, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudIcon>(18);
                    header.AddComponentParameter(19, "Size", Size.Small);
                    header.AddComponentParameter(20, "Icon", IrisIcons.Templates);
                    header.CloseComponent();
                    header.OpenComponent<MudText>(22);
                    header.AddComponentParameter(23, "Typo", Typo.subtitle1);
                    header.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, "Templates")));
                    header.CloseComponent();
                }));
                content.CloseComponent();

                // Each row's lambdas capture that row's template, so every callback acts on its
                // own item. Sequence numbers repeat on each iteration, so Blazor matches rows by
                // position.
                foreach (var template in TemplatesState.Templates)
                {
                    content.OpenComponent<MudStack>(26);
                    content.AddComponentParameter(27, "Row", true);
                    content.AddComponentParameter(28, "Class", "mud-width-full");
                    content.AddComponentParameter(29, "AlignItems", AlignItems.Center);
                    content.AddAttribute(30, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<IconButton>(31);
                        row.AddComponentParameter(32, "Name", IrisIcons.Edit);
                        row.AddComponentParameter(33, "Title", "Edit");
                        row.AddComponentParameter(34, "Class", "icon-btn-sm");
                        row.AddComponentParameter(35, "ButtonClicked", EventCallback.Factory.Create(this, async () =>
                        {
                            FocusedTemplate = template.TemplateId;
                            // Focuses the rename field captured for this template's id, making the
                            // name editable in place.
                            await _templateToField[template.TemplateId].FocusAsync();
                        }));
                        row.CloseComponent();

                        row.OpenComponent<MudTooltip>(37);
                        row.AddComponentParameter(38, "Color", Color.Transparent);
                        row.AddAttribute(39, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudTextField<string>>(40);
                            tooltip.AddComponentParameter(41, "Underline", false);
                            tooltip.AddComponentParameter(42, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, () => { FocusedTemplate = Guid.Empty; }));
                            tooltip.AddComponentParameter(43, "Value", template.Name);
                            // Every committed edit of the name calls TemplateRenamed, which saves
                            // the change through TemplatesState.
                            tooltip.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TemplateRenamed(template.TemplateId, value)));
                            // Records the rendered field under the template id, replacing the
                            // previous entry on each render.
                            tooltip.AddComponentReferenceCapture(45, field => { _templateToField[template.TemplateId] = (MudTextField<string>)field; });
                            tooltip.CloseComponent();
                        }));
                        // Hovering the name shows the template's FormattedJson in a pre block,
                        // which keeps its indentation.
                        row.AddAttribute(46, "TooltipContent", (RenderFragment)(tooltipContent =>
                        {
                            tooltipContent.OpenComponent<IrisCard>(47);
                            tooltipContent.AddComponentParameter(48, "Style", "text-align:left;");
                            tooltipContent.AddAttribute(49, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenElement(50, "pre");
                                card.AddContent(51, template.FormattedJson);
                                card.CloseElement();
                            }));
                            tooltipContent.CloseComponent();
                        }));
                        row.CloseComponent();

                        row.OpenComponent<IconButton>(53);
                        row.AddComponentParameter(54, "Name", IrisIcons.LoadToEditor);
                        row.AddComponentParameter(55, "Title", "Load to editor");
                        row.AddComponentParameter(56, "Class", "icon-btn-sm");
                        // Passes this row's template to TemplatesState.LoadTemplate.
                        row.AddComponentParameter(57, "ButtonClicked", EventCallback.Factory.Create(this, () => { TemplatesState.LoadTemplate(template); }));
                        row.CloseComponent();

                        row.OpenComponent<MudSpacer>(59);
                        row.CloseComponent();

                        // DeleteButton raises ItemDeleted with the row's template, and
                        // DeleteTemplate forwards it to TemplatesState.DeleteTemplateAsync.
                        row.OpenComponent<DeleteButton<Template>>(61);
                        row.AddComponentParameter(62, "Item", template);
                        row.AddComponentParameter(63, "Title", "Delete Template");
                        row.AddComponentParameter(64, "ItemDeleted", EventCallback.Factory.Create<Template>(this, DeleteTemplate));
                        row.CloseComponent();
                    }));
                    content.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
