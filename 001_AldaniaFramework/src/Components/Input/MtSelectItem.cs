/*
 * Registers an option with the enclosing MtSelect for as long as the component lives. It adds
 * itself to the cascaded parent when initialized and removes itself on dispose, and it renders no
 * markup of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Aldania.Framework.Components.Input
{
    public class MtSelectItem<T> : ComponentBase, IDisposable
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            base.BuildRenderTree(__builder);
        }

        [CascadingParameter]
        public MtSelect<T> Parent { get; set; }

        [Parameter]
        public T Value { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// A null Value gives an empty display text.
        /// </summary>
        public string DisplayText => Value?.ToString() ?? "";

        protected override void OnInitialized()
        {
            // Parent must be cascaded by an enclosing MtSelect of the same T, otherwise this call
            // has no target.
            Parent.AddItem(this);
            base.OnInitialized();
        }

        public void Dispose()
        {
            Parent.RemoveItem(this);
        }
    }
}
