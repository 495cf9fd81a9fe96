/*
 * A MudBlazor dialog, built directly with a RenderTreeBuilder, that lets the user pick a broker
 * provider, fill in that provider's connection details and ask the broker service to create the
 * connection. The provider list comes from the SupportedProviders parameter or, when that is null,
 * is fetched during initialization. Picking a provider renders a DynamicConnectionDataProvider for
 * it, whose captured reference lets ConnectAsync pull the entered ConnectionData. ConnectAsync
 * validates the selector, stamps the provider name onto the data, calls the service and closes the
 * dialog with the result, while Cancel closes it without one.
 */
using Iris.Components.Shared;
using Iris.Contracts;
using Iris.Contracts.Brokers.Endpoints.CreateConnection;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Results;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Brokers
{
    public class AddConnectionDialog : ComponentBase
    {
        /// <summary>
        /// Replaced in ConnectAsync by the child form's data before each call, so it holds the
        /// payload last sent.
        /// </summary>
        private ConnectionData _data = new ConnectionData();
        
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

        [Inject]
        public IBrokerService BrokerService { get; set; } = null!;

        [Parameter]
        public List<SupportedProvider>? SupportedProviders { get; set; } = null;

        /// <summary>
        /// Set only by the select's ValueChanged; while it is null no connection form is rendered.
        /// </summary>
        private SupportedProvider? _selectedProvider;
        /// <summary>
        /// Filled by AddComponentReferenceCapture once the select has rendered; it stays null!
        /// until then.
        /// </summary>
        private MudSelect<SupportedProvider> _providerSelector = null!;

        /// <summary>
        /// Captured only after a provider is selected, because the form component is rendered only
        /// then.
        /// </summary>
        private DynamicConnectionDataProvider _providerConnectionData = null!;
        
        /// <summary>
        /// Drives the Connect button's Loading state while CreateConnectionAsync is awaited.
        /// </summary>
        private bool _connecting;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Class", "glassmorphic-bg pa-4 mud-width-full box-shadow-primary");
            builder.AddComponentParameter(2, "Style", "width:33dvw;");
            builder.AddAttribute(3, "DialogContent", (RenderFragment)RenderDialogContent);
            // Sequence numbers continue across the fragments (content 4–32, actions 34–49) and
            // must stay fixed per position so the renderer can match frames between renders.
            builder.AddAttribute(33, "DialogActions", (RenderFragment)RenderDialogActions);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<SupportedProvider>>(4);
            builder.AddComponentParameter(5, "Required", true);
            builder.AddComponentParameter(6, "Label", "Connection Provider");
            builder.AddComponentParameter(7, "Value", _selectedProvider);
            // ValueChanged pairs with Value as a two-way binding; a callback created with this as
            // receiver re-renders the dialog, which brings in the matching connection form.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<SupportedProvider>(this, (SupportedProvider value) =>
            {
                _selectedProvider = value;
            }));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                // Null while OnInitializedAsync is still fetching, so the select starts empty and
                // fills on a later render.
                if (SupportedProviders == null)
                {
                    return;
                }

                foreach (var provider in SupportedProviders)
                {
                    itemsBuilder.OpenComponent<MudSelectItem<SupportedProvider>>(10);
                    itemsBuilder.AddComponentParameter(11, "Value", provider);
                    // The lambda captures the loop's own provider, so each option renders its own
                    // icon and name.
                    itemsBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder => RenderProviderItem(itemBuilder, provider)));
                    itemsBuilder.CloseComponent();
                }
            }));
            // Kept so ConnectAsync can run the select's Required validation.
            builder.AddComponentReferenceCapture(24, value => _providerSelector = (MudSelect<SupportedProvider>)value);
            builder.CloseComponent();
            builder.AddMarkupContent(25, "\r\n\r\n        ");
            builder.OpenComponent<MudStack>(26);
            builder.AddComponentParameter(27, "Row", true);
            builder.AddComponentParameter(28, "Class", "pt-2");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                if (_selectedProvider != null)
                {
                    stackBuilder.OpenComponent<DynamicConnectionDataProvider>(30);
                    // Passes the current selection down, so switching providers hands the form a
                    // new Provider parameter.
                    stackBuilder.AddComponentParameter(31, "Provider", _selectedProvider);
                    stackBuilder.AddComponentReferenceCapture(32, value => _providerConnectionData = (DynamicConnectionDataProvider)value);
                    stackBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one option as icon plus name, adding the Product in muted text only when it is
        /// not blank.
        /// </summary>
        private static void RenderProviderItem(RenderTreeBuilder builder, SupportedProvider provider)
        {
            builder.OpenComponent<MudStack>(13);
            builder.AddComponentParameter(14, "Row", true);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudIcon>(16);
                stackBuilder.AddComponentParameter(17, "Style", "min-width:24px;");
                stackBuilder.AddComponentParameter(18, "Icon", provider.Icon);
                stackBuilder.CloseComponent();
                stackBuilder.AddMarkupContent(19, "\r\n                        ");
                stackBuilder.AddContent(20, provider.Name);
                if (!string.IsNullOrWhiteSpace(provider.Product))
                {
                    stackBuilder.OpenElement(21, "span");
                    stackBuilder.AddAttribute(22, "class", "text-muted");
                    stackBuilder.AddContent(23, provider.Product);
                    stackBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        private void RenderDialogActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(34);
            builder.AddComponentParameter(35, "Row", true);
            builder.AddComponentParameter(36, "AlignItems", AlignItems.End);
            builder.AddComponentParameter(37, "Justify", Justify.FlexEnd);
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudButton>(39);
                stackBuilder.AddComponentParameter(40, "Variant", Variant.Text);
                stackBuilder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseClicked));
                stackBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(43, "\r\n            Cancel\r\n        ");
                }));
                stackBuilder.CloseComponent();
                stackBuilder.AddMarkupContent(44, "\r\n\r\n        ");
                stackBuilder.OpenComponent<IrisLoadingButton>(45);
                stackBuilder.AddComponentParameter(46, "Loading", _connecting);
                stackBuilder.AddComponentParameter(47, "Text", "Connect");
                stackBuilder.AddComponentParameter(48, "LoadingText", "Connecting");
                // ConnectAsync is the Connect button's click handler.
                stackBuilder.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create(this, ConnectAsync));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A list supplied by the caller is kept; the service is asked only when none was passed.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (SupportedProviders == null)
            {
                SupportedProviders = await BrokerService.GetSupportedProvidersAsync();
            }
        }

        protected void CloseClicked()
        {
            // Closes as canceled, so the caller receives no Result.
            MudDialog.Cancel();
        }

        protected async Task ConnectAsync()
        {
            // With nothing selected, Required produces an error and the method returns before
            // touching _providerConnectionData, which is still null in that case.
            await _providerSelector.ValidateAsync();
            if (_providerSelector.HasErrors)
            {
                return;
            }
            
            // The flag is set and a render requested before the await, so the button shows
            // Connecting during the call.
            _connecting = true;
            _data = _providerConnectionData.GetData();
            // The provider name comes from the selection, overwriting whatever the child form set;
            // it falls back to an empty string.
            _data.Provider = _selectedProvider?.Name ?? "";
            StateHasChanged();
            
            // The result is not inspected here; success and failure are both handed on.
            Result<CreateConnectionResponse> result = await BrokerService.CreateConnectionAsync(_data);
            
            _connecting = false;
            StateHasChanged();
            
            // The dialog closes with Ok even when the Result holds a failure, so the caller has to
            // check it.
            MudDialog.Close(DialogResult.Ok(result));
        }
    }
}
