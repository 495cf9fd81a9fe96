/*
 * Renders a MudSelect of Provider values in code and passes Value and ValueChanged straight
 * through, so a parent can two-way bind the selection. Each provider becomes a select item showing
 * an icon derived from its Name and, when present, its Address. A reference to the rendered select
 * is captured during rendering. SelectOption, Validate and HasErrors all work through that
 * reference, so they depend on the component having rendered first.
 */
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Iris.Components.Brokers
{
    public class ProviderSelector : ComponentBase
    {
        [Parameter]
        public List<Provider> Providers { get; set; }

        [Parameter]
        public Provider Value { get; set; }

        [Parameter]
        public EventCallback<Provider> ValueChanged { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree and null until the first render.
        /// </summary>
        private MudSelect<Provider> select;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<Provider>>(0);
            builder.AddComponentParameter(1, "Value", Value);
            // Forwards the parent's ValueChanged, so picking an item notifies the parent directly
            // and this component never stores the new value itself.
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<Provider>(this, ValueChanged));
            builder.AddComponentParameter(3, "Placeholder", "Select Connection");
            builder.AddComponentParameter(4, "Required", true);
            builder.AddComponentParameter(5, "Margin", Margin.Dense);
            builder.AddComponentParameter(6, "Variant", Variant.Text);
            builder.AddComponentParameter(7, "Clearable", true);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(items =>
            {
                // With no provider list the select still renders, just with no items.
                if (Providers is null)
                {
                    return;
                }

                foreach (var provider in Providers)
                {
                    // Sequence numbers repeat on each loop pass because they mark source
                    // positions, not instances. The items carry no key, so diffing matches them by
                    // position.
                    items.OpenComponent<MudSelectItem<Provider>>(9);
                    items.AddComponentParameter(10, "Value", provider);
                    items.AddAttribute(11, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudStack>(12);
                        item.AddComponentParameter(13, "Row", true);
                        item.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<MudIcon>(15);
                            row.AddComponentParameter(16, "Style", "min-width:24px;");
                            // The icon value is built from the provider name. For example, Name
                            // "alpha" gives "icon-alpha".
                            row.AddComponentParameter(17, "Icon", "icon-" + provider.Name);
                            row.CloseComponent();
                            // Address text is added only when it has non-whitespace characters, so
                            // a blank address shows the icon alone.
                            if (!string.IsNullOrWhiteSpace(provider.Address))
                            {
                                row.OpenElement(18, "span");
                                row.AddAttribute(19, "class", "mud-typography-subtitle2 grey-text text-darken-1");
                                row.AddContent(20, provider.Address);
                                row.CloseElement();
                            }
                        }));
                        item.CloseComponent();
                    }));
                    items.CloseComponent();
                }
            }));
            builder.AddComponentReferenceCapture(21, value => select = (MudSelect<Provider>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Selects the option programmatically through the captured select, calls SelectAsync on
        /// it, then re-renders this component.
        /// </summary>
        public async Task SelectOption(Provider option)
        {
            await select.SelectOption(option);
            await select.SelectAsync();
            StateHasChanged();
        }


        /// <summary>
        /// Runs the select's validation, where Required is set so an empty selection can fail, and
        /// reports success as the absence of errors.
        /// </summary>
        public async Task<bool> Validate()
        {
            await select.ValidateAsync();
            return !HasErrors;
        }

        /// <summary>
        /// False when the select has not been captured yet.
        /// </summary>
        public bool HasErrors => select?.HasErrors ?? false;
    }
}
