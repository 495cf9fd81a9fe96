/*
 * Picks a connection-data editor component by provider name and passes it the shared Data object
 * as its "Data" parameter. GetData then returns that editor's payload. When no editor matched, or
 * it has not rendered yet, GetData returns a payload that holds only a connection string.
 */
using System;

using Iris.Contracts.Brokers.Models;

using Microsoft.AspNetCore.Components;

namespace Iris.Components.Brokers;

public partial class DynamicConnectionDataProvider : ComponentBase
{
    [Inject] public Dictionary<string, Type> DataProviderLookup { get; set; }

    [Parameter] public SupportedProvider Provider { get; set; }
    protected override void OnParametersSet()
    {
        // The key drops spaces and lowercases the name: "Rabbit MQ" becomes "rabbitmq".
        // Provider.Name must not be null.
        if (Provider != null && DataProviderLookup != null && DataProviderLookup.ContainsKey(Provider.Name.Replace(" ", "").ToLower()))
        {
            _providerDataType = DataProviderLookup[Provider.Name.Replace(" ", "").ToLower()];
            _parameters = new Dictionary<string, object>()
            {
                { "Data", Data }
            };
        }
        else
        {
            _providerDataType = null;
        }

        StateHasChanged();
    }

    private ConnectionData Data { get; set; } = new()
    {
        ConnectionString = string.Empty
    };
    
    private DynamicComponent _dynamicConnectionDataComponent;
    private Type _providerDataType;
    private IDictionary<string, object> _parameters;
    private string _connectionString = "";

    public ConnectionData GetData()
    {
        // In the fallback, ConnectionString is taken from _connectionString, which starts empty.
        if (_dynamicConnectionDataComponent?.Instance == null || Provider == null || _providerDataType == null)
        {
            Data.ConnectionString = _connectionString;
            return Data; //Default data is connection string only
        }
           
        // The rendered editor must implement IConnectionDataProvider; otherwise the cast yields
        // null and reading Payload throws.
        return (_dynamicConnectionDataComponent.Instance as IConnectionDataProvider).Payload;
    }
}
