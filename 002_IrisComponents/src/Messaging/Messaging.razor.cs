/*
 * Shows a messaging page where the user picks a provider and endpoint, edits a JSON message and
 * sends it. Startup loads endpoints from the broker service, builds one provider entry per
 * distinct endpoint address, applies any provider and endpoint given in the query string, then
 * loads templates. Picking an endpoint loads its message structure into the editor. The editor can
 * also be filled from a type in a loaded package, from a type chosen in a dialog, or from a
 * template raised by the templates state. Sending validates the provider selection and passes the
 * editor text and both selections to the send orchestrator, which reports results through a
 * progress callback.
 */
using Iris.Components.Brokers;
using Iris.Components.Shared;
using Iris.Components.Shared.Snackbar;
using Iris.Components.Theme;
using Iris.Components.Templates;
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Messaging.Models;
using Iris.Contracts.Templates.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using FluentUI = Microsoft.FluentUI.AspNetCore.Components;

namespace Iris.Components.Messaging;

[Route("/Messaging")]
public class Messaging : IrisPageBase, IDisposable
{
    [Inject]
    public IMessageService MessageService { get; set; }
    
    [Inject]
    public IBrokerService BrokerService { get; set; }
    
    [Inject]
    public ITemplatesState TemplatesState { get; set; }
    
    [Inject]
    public MessageState MessageState { get; set; }

    [Inject]
    public IMessageSendOrchestrator SendOrchestrator { get; set; }

    [Inject]
    public Iris.Contracts.Assemblies.ISampleJsonGenerator SampleGenerator { get; set; }

    [Inject]
    public Iris.Components.PackageManagement.IPackageService PackageService { get; set; }

    [Inject]
    public IDialogService DialogService { get; set; }

    [Inject]
    public Iris.Components.Templates.ITemplateResolver TemplateResolver { get; set; }

    private OptionsPanel OptionPanel { get; set; }

    /// <summary>
    /// Bound from the query string; it is matched against a provider's Address, not its Name, while
    /// Endpoint below is matched against an endpoint's Name.
    /// </summary>
    [SupplyParameterFromQuery]
    public string Provider { get; set; }
    
    [SupplyParameterFromQuery]
    public string Endpoint { get; set; }
    
#region State

    /// <summary>
    /// Filled once at startup and shared by the endpoint selector, provider building and
    /// query-string lookup.
    /// </summary>
    private List<EndpointDetails> _endpoints;
    private List<Provider> _providers;
    /// <summary>
    /// Assigned by reference capture during rendering; startup selection and SendClicked call into
    /// it.
    /// </summary>
    private ProviderSelector _providerSelect;
    private Provider? _selectedProvider;
    private EndpointDetails? _selectedEndpoint;
    
    /// <summary>
    /// True only while SendClicked awaits the orchestrator; drives the Send button's loading state.
    /// </summary>
    private bool _loading;
    
    /// <summary>
    /// Assigned by reference capture; every path that writes or reads message JSON goes through it.
    /// </summary>
    private MessageEditor _editor;

    private List<Template> _templates;

#endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals because Blazor's diffing matches frames by them;
        // they must stay constant for each call site and must not be computed at run time.
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "MaxWidth", MaxWidth.Large);
        builder.AddComponentParameter(2, "Class", "d-flex gap-4 mud-height-full");
        builder.AddComponentParameter(3, "Style", "flex-direction:column;height: 82dvh;");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudGrid>(5);
            container.AddComponentParameter(6, "Class", "mud-height-full");
            container.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(8);
                grid.AddComponentParameter(9, "xs", 12);
                grid.AddAttribute(10, "ChildContent", (RenderFragment)(toolbarItem =>
                {
                    toolbarItem.OpenComponent<MudToolBar>(11);
                    toolbarItem.AddComponentParameter(12, "Class", "darkmorphic gap-4");
                    toolbarItem.AddAttribute(13, "ChildContent", (RenderFragment)(toolbar =>
                    {
                        toolbar.OpenComponent<ProviderSelector>(14);
                        toolbar.AddComponentParameter(15, "Providers", _providers);
                        toolbar.AddComponentParameter(16, "Value", _selectedProvider);
                        toolbar.AddComponentParameter(17, "ValueChanged",
                            EventCallback.Factory.Create<Provider>(this, (Provider value) => _selectedProvider = value));
                        toolbar.AddComponentReferenceCapture(18, reference => _providerSelect = (ProviderSelector)reference);
                        toolbar.CloseComponent();
                        toolbar.AddMarkupContent(19, "\r\n                \r\n                ");

                        toolbar.OpenComponent<EndpointSelector>(20);
                        toolbar.AddComponentParameter(21, "Endpoints", _endpoints);
                        toolbar.AddComponentParameter(22, "SelectedProviderAddress", _selectedProvider?.Address);
                        toolbar.AddComponentParameter(23, "SelectedEndpointChanged",
                            EventCallback.Factory.Create<string>(this, TrySetMessageStructure));
                        toolbar.AddComponentParameter(24, "Value", _selectedEndpoint);
                        toolbar.AddComponentParameter(25, "ValueChanged",
                            EventCallback.Factory.Create<EndpointDetails>(this, (EndpointDetails value) => _selectedEndpoint = value));
                        toolbar.CloseComponent();
                        toolbar.AddMarkupContent(26, "\r\n\r\n                ");

                        toolbar.OpenComponent<FlexSpacer>(27);
                        toolbar.CloseComponent();
                        toolbar.AddMarkupContent(28, "\r\n                \r\n                ");

                        toolbar.OpenComponent<IrisLoadingButton>(29);
                        toolbar.AddComponentParameter(30, "Loading", _loading);
                        toolbar.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create(this, SendClicked));
                        toolbar.AddComponentParameter(32, "Icon", IrisIcons.Send);
                        toolbar.AddComponentParameter(33, "Text", "Send");
                        toolbar.AddComponentParameter(34, "LoadingText", "Sending");
                        toolbar.CloseComponent();
                    }));
                    toolbarItem.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(35, "\r\n\r\n        ");

                grid.OpenComponent<MudItem>(36);
                grid.AddComponentParameter(37, "xs", 12);
                grid.AddComponentParameter(38, "Class", "mud-height-full");
                grid.AddAttribute(39, "ChildContent", (RenderFragment)(editorItem =>
                {
                    editorItem.OpenComponent<IrisSplitter>(40);
                    editorItem.AddComponentParameter(41, "SplitterOrientation", FluentUI.Orientation.Horizontal);
                    editorItem.AddAttribute(42, "Panel1", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<MessageEditor>(43);
                        panel.AddComponentParameter(44, "OnCreateSampleData",
                            EventCallback.Factory.Create(this, CreateSampleMessageDataAsync));
                        panel.AddComponentParameter(45, "OnImportFromPackage",
                            EventCallback.Factory.Create(this, ImportFromPackageAsync));
                        panel.AddComponentParameter(46, "OnTemplateSaved",
                            EventCallback.Factory.Create<string>(this, SaveTemplateAsync));
                        panel.AddComponentReferenceCapture(47, reference => _editor = (MessageEditor)reference);
                        panel.CloseComponent();
                    }));
                    editorItem.AddAttribute(48, "Panel2", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<OptionsPanel>(49);
                        panel.CloseComponent();
                    }));
                    editorItem.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // The event is subscribed only when the injected instance is the concrete TemplatesState.
        // With any other implementation, loaded templates never reach the editor.
        if (TemplatesState is TemplatesState ts)
        {
            // += keeps any handlers already attached; Dispose removes the same
            // method group, which compares equal for this instance, so only this page's handler is
            // detached.
            ts.TemplateLoaded += LoadTemplateToEditor;
        }
        base.OnInitialized();
    }

    public void Dispose()
    {
        // Mirrors the type check in OnInitialized so only a handler that was actually attached is
        // removed.
        if (TemplatesState is TemplatesState ts)
        {
            ts.TemplateLoaded -= LoadTemplateToEditor;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Yielding returns an incomplete task, so Blazor renders the page once before the loading
        // below. The selector and editor references used later are captured by a render.
        await Task.Yield();
        
        // Endpoints are fetched only when the list is null or empty, so a populated list is
        // reused.
        if ((_endpoints?.Count ?? 0) < 1)
        {
            _endpoints = await BrokerService.GetEndpointsAsync();
        }
        
        
        if ((_providers?.Count ?? 0) < 1)
        {
            _providers ??= new List<Provider>();
            
            // For endpoints at addresses A, A and B, this yields providers A with Endpoints 2 and
            // B with Endpoints 1. Each name is the Provider of the first endpoint at that address,
            // or "" when that is null.
            var addresses = _endpoints?.DistinctBy(x => x.Address).Select(y => y.Address);
            addresses ??= [];
            
            foreach (var address in addresses)
            {
                _providers.Add(new Provider()
                {
                    Address = address,
                    Endpoints = _endpoints?.Count(x => x.Address.Equals(address)) ?? 0,
                    Name = _endpoints?.FirstOrDefault(x => x.Address.Equals(address))?.Provider ?? ""
                });    
            }
        }

        // A Provider query value that matches no address is ignored, and no provider is selected.
        if (!string.IsNullOrWhiteSpace(Provider))
        {
            var provider = _providers?.FirstOrDefault(x => x.Address == Provider);
            if (provider is not null)
            {
                _selectedProvider = provider;

                var index = _providers?.IndexOf(provider);
                // index is a nullable int; the lifted comparison is false when it is null, so
                // SelectOption only runs for a found provider.
                if (index > -1)
                {
                    await _providerSelect.SelectOption(_providers?[index!.Value]);
                }
            }
        }

        if (!string.IsNullOrWhiteSpace(Endpoint))
        {
            var endpoint = _endpoints?.FirstOrDefault(x => x.Name == Endpoint);
            if (endpoint is not null)
            {
                _selectedEndpoint = endpoint;
                // Rerenders so the endpoint selector shows the chosen endpoint before its message
                // structure is fetched.
                StateHasChanged();
                
                var index = _endpoints?.IndexOf(endpoint);
                if (index > -1)
                {
                    await TrySetMessageStructure(endpoint.Name);
                }
            }
        }

        
        // Templates are loaded last, after any query-driven selection, followed by a final
        // rerender.
        _templates = await TemplatesState.GetTemplatesAsync();
        StateHasChanged();
    }

    private async Task TrySetMessageStructure(string name)
    {
        var json = await MessageService.GetMessageStructureAsync(name);
        await SetEditorTextAsync(json);
    }

    private async Task SetEditorTextAsync(string text)
    {
        await _editor.SetTextAsync(text);
    }

    private async Task SaveTemplateAsync(string json)
    {
        // The template name comes from the Endpoint query value, not the endpoint picked in the
        // toolbar. It falls back to "Untitled" when that value is null.
        var template = new Contracts.Templates.Models.Template { Json = json, Name = Endpoint ?? "Untitled" };
        await TemplatesState.CreateTemplateAsync(template);
    }

    protected async Task SendClicked()
    {
        // Stops before the loading state is set, so a failed validation leaves the button idle.
        if (!await _providerSelect.Validate()) return;

        _loading = true;
        StateHasChanged();

        // A null editor text is sent as an empty string.
        var json = (await _editor.GetTextAsync()) ?? "";
        // Each Result<bool> the orchestrator reports is passed to HandleResult with the "Success"
        // and "Error" captions.
        var progress = new Progress<Iris.Contracts.Results.Result<bool>>(r => this.HandleResult(r, "Success", "Error"));
        await SendOrchestrator.SendAsync(
            new SendContext { Json = json, Provider = _selectedProvider!, Endpoint = _selectedEndpoint! },
            progress);

        _loading = false;
        StateHasChanged();
    }

    protected async Task DeleteTemplate(Iris.Contracts.Templates.Models.Template template)
    {
        await TemplatesState.DeleteTemplateAsync(template);
    }
    
    protected async Task UpdateTemplate(Iris.Contracts.Templates.Models.Template template)
    {
        await TemplatesState.UpdateTemplateAsync(template, false);
    }

    /// <summary>
    /// Runs as an event handler, so it returns void. The template JSON is passed through the
    /// resolver before it replaces the editor text.
    /// </summary>
    private async void LoadTemplateToEditor(Iris.Contracts.Templates.Models.Template template)
    {
        var resolved = await TemplateResolver.ResolveAsync(template.Json);
        await _editor.SetTextAsync(resolved);
    }

    private async Task CreateSampleMessageDataAsync()
    {
        // Does nothing when no endpoint is selected or its name is blank.
        if (string.IsNullOrWhiteSpace(_selectedEndpoint?.Name)) return;

        Iris.Contracts.Assemblies.Models.TypeData? typeData;
        try
        {
            var assemblies = await PackageService.GetLoadedAssembliesAsync();
            // Colons become dots so an endpoint such as "Orders:Created" can match a type named
            // "Orders.Created". The first type across all loaded assemblies whose short or fully
            // qualified name matches is used.
            var endpointName = _selectedEndpoint.Name.Replace(":", ".");
            typeData = assemblies
                .SelectMany(a => a.ExportedTypes ?? [])
                .FirstOrDefault(t => t.Name == endpointName || t.FullyQualifiedName == endpointName);

            // A missing type or one without property data ends silently, with no notification.
            if (typeData is null || typeData.Properties is null) return;

            await GenerateSampleForType(typeData);
        }
        catch (Exception ex)
        {
            // Failures from loading assemblies or generating the sample surface as an error
            // notification instead of propagating.
            Snackbar.AddIrisNotification($"Could not create sample data: {ex.Message}", Severity.Error);
        }
    }

    private async Task ImportFromPackageAsync()
    {
        var options = new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true };
        // The dialog opens with an empty title. A null or canceled result, or data that is not
        // TypeData, leaves the editor unchanged.
        var dialog = await DialogService.ShowAsync<TypePickerDialog>(string.Empty, options);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            var typeData = result.Data as Iris.Contracts.Assemblies.Models.TypeData;
            if (typeData is not null)
            {
                await GenerateSampleForType(typeData);
            }
        }
    }

    private async Task GenerateSampleForType(Iris.Contracts.Assemblies.Models.TypeData typeData)
    {
        // The generated JSON node is written indented so the editor shows readable, multi-line
        // JSON.
        var jsonNode = SampleGenerator.GenerateSample(typeData);
        await SetEditorTextAsync(jsonNode.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
    }

    public override string Identifier => "Messaging";
}
