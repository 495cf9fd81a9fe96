/*
 * Builds a MudSelect whose options come from child components at runtime rather than from markup
 * inside the select. The component cascades itself to its ChildContent so that children can find
 * it and register through AddItem and RemoveItem. Each call re-renders, and the select then emits
 * one MudSelectItem for every entry in _items, in registration order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Aldania.Framework.Components.Input
{
    /// <summary>
    /// MudSelect whose options are the MtSelectItem children that registered themselves; the
    /// children render nothing, this renders one MudSelectItem per registered item.
    /// </summary>
    public class MtSelect<T> : MudComponentBase
    {
        /// <summary>
        /// Kept in registration order. Adding the same item twice lists it twice, and Remove drops
        /// only the first match.
        /// </summary>
        private readonly List<MtSelectItem<T>> _items = new();

        [Parameter]
        public T Value { get; set; }

        [Parameter]
        public EventCallback<T> ValueChanged { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        public void AddItem(MtSelectItem<T> item)
        {
            _items.Add(item);
            // Registration happens outside the parameter flow, so without this call the option
            // list would not be rebuilt.
            StateHasChanged();
        }

        public void RemoveItem(MtSelectItem<T> item)
        {
            _items.Remove(item);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<CascadingValue<MtSelect<T>>>(0);
            __builder.AddComponentParameter(1, "Value", this);
            // IsFixed marks the cascaded instance as never changing, so children are not notified
            // of updates to it.
            __builder.AddComponentParameter(2, "IsFixed", true);
            __builder.AddComponentParameter(3, "ChildContent", ChildContent);
            __builder.CloseComponent();
            __builder.OpenComponent<MudSelect<T>>(4);
            __builder.AddComponentParameter(5, "Value", Value);
            __builder.AddComponentParameter(6, "ValueChanged", ValueChanged);
            __builder.AddComponentParameter(7, "Label", Label);
            __builder.AddComponentParameter(8, "Class", Class);
            __builder.AddComponentParameter(9, "Style", Style);
            __builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(options =>
            {
                foreach (var item in _items)
                {
                    options.OpenComponent<MudSelectItem<T>>(11);
                    // Keying by the item instance keeps each MudSelectItem tied to its own item
                    // when the list shrinks or changes.
                    options.SetKey(item);
                    options.AddComponentParameter(12, "Value", item.Value);
                    options.AddComponentParameter(13, "Disabled", item.Disabled);
                    // Child content takes precedence; without it the item's DisplayText is shown
                    // as plain text.
                    options.AddComponentParameter(14, "ChildContent", item.ChildContent ?? (text => text.AddContent(15, item.DisplayText)));
                    options.CloseComponent();
                }
            }));
            __builder.CloseComponent();
        }
    }
}
