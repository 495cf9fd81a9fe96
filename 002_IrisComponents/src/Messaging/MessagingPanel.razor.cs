/*
 * Renders a fixed panel from top to bottom: a full-width link-style button, a divider, and a
 * centred block with an icon, a short description and a "New Message" button. Both buttons use
 * OpenMessagingPage as their click handler, so either one navigates to the messaging page. The
 * panel takes no parameters and keeps no state of its own. Its only dependency is the injected
 * NavigationManager, which it uses just for that navigation.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Messaging
{
    public class MessagingPanel : ComponentBase
    {
        /// <summary>
        /// Shown after the top button's label.
        /// </summary>
        private const string OpenInNewIcon = Icons.Material.Filled.Launch;

        /// <summary>
        /// Injected by the framework and used only by OpenMessagingPage.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer stack has zero spacing, so the gaps between sections come from the
            // divider's my-2 class and the margins on the inner elements.
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Class", "pa-2 w-100");
            builder.AddComponentParameter(2, "Spacing", 0);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudButton>(4);
                stack.AddComponentParameter(5, "Variant", Variant.Text);
                stack.AddComponentParameter(6, "Color", Color.Primary);
                stack.AddComponentParameter(7, "FullWidth", true);
                stack.AddComponentParameter(8, "EndIcon", OpenInNewIcon);
                // Creating the callback with this component as receiver means a click also
                // triggers this component's normal post-event re-render.
                stack.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMessagingPage));
                stack.AddAttribute(10, "ChildContent", (RenderFragment)(button =>
                {
                    // The line breaks and indentation around the label render as ordinary HTML
                    // whitespace, which the browser collapses.
                    button.AddMarkupContent(11, "\r\n        Open Messaging Page\r\n    ");
                }));
                stack.CloseComponent();
                // Whitespace-only markup between sections, with no layout effect beyond normal
                // HTML whitespace.
                stack.AddMarkupContent(12, "\r\n\r\n    ");

                stack.OpenComponent<MudDivider>(13);
                stack.AddComponentParameter(14, "Class", "my-2");
                stack.CloseComponent();
                stack.AddMarkupContent(15, "\r\n\r\n    ");

                // The inner stack grows to fill the remaining height and centres its content both
                // horizontally and vertically.
                stack.OpenComponent<MudStack>(16);
                stack.AddComponentParameter(17, "AlignItems", AlignItems.Center);
                stack.AddComponentParameter(18, "Justify", Justify.Center);
                stack.AddComponentParameter(19, "Class", "w-100 flex-grow-1");
                stack.AddAttribute(20, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenComponent<MudIcon>(21);
                    // The same Send icon appears again as the start icon of the New Message button
                    // below.
                    inner.AddComponentParameter(22, "Icon", IrisIcons.Send);
                    inner.AddComponentParameter(23, "Size", Size.Large);
                    inner.AddComponentParameter(24, "Class", "mud-text-secondary mb-2");
                    inner.CloseComponent();
                    inner.AddMarkupContent(25, "\r\n        ");

                    inner.OpenComponent<MudText>(26);
                    inner.AddComponentParameter(27, "Typo", Typo.body2);
                    inner.AddComponentParameter(28, "Align", Align.Center);
                    inner.AddComponentParameter(29, "Class", "mud-text-secondary mb-3");
                    inner.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(31, "\r\n            Compose and send messages to your connected broker endpoints.\r\n        ");
                    }));
                    inner.CloseComponent();
                    inner.AddMarkupContent(32, "\r\n        ");

                    inner.OpenComponent<MudButton>(33);
                    inner.AddComponentParameter(34, "Variant", Variant.Filled);
                    inner.AddComponentParameter(35, "Color", Color.Primary);
                    inner.AddComponentParameter(36, "Size", Size.Small);
                    inner.AddComponentParameter(37, "StartIcon", IrisIcons.Send);
                    // Same handler as the top button, so both buttons lead to the same page.
                    inner.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMessagingPage));
                    inner.AddAttribute(39, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(40, "\r\n            New Message\r\n        ");
                    }));
                    inner.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// NavigateTo is called without forceLoad, so the framework's default of not forcing a full
        /// page reload applies.
        /// </summary>
        private void OpenMessagingPage()
        {
            // Navigation is relative to the app base path, so "Messaging" resolves under whatever
            // base the host sets.
            NavigationManager.NavigateTo("Messaging");
        }
    }
}
