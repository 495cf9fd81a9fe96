/*
 * An Amazon connection form that writes a region, an access key and a secret access key straight
 * into the ConnectionData passed in as Data. Payload returns that same object, so whoever holds it
 * sees the entered values without a separate copy step. The region field is an autocomplete over
 * RegionEndpoint.Regions, filtered by RegionSearch. OnInitialized lines up the shown region with
 * Data before the first render.
 */
using Iris.Contracts.Brokers.Models;
using Iris.Contracts.Brokers.Models.Amazon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Components.Input;

namespace Iris.Components.Brokers;

public class AmazonConnectionData : ComponentBase, IConnectionDataProvider
{
    /// <summary>
    /// Fixed key identifying this form's provider.
    /// </summary>
    public string ProviderName => "amazon";

    [Parameter] public ConnectionData Data { get; set; } = null!;
    
    public ConnectionData Payload => Data;

    /// <summary>
    /// Starts from a default endpoint. OnInitialized shows the region Data already holds, or copies
    /// the default's SystemName into Data, so Data has a region before the user picks one.
    /// </summary>
    private RegionEndpoint _regionEndpoint { get; set; } = new RegionEndpoint();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAutocomplete<RegionEndpoint>>(0);
        builder.AddComponentParameter(1, "Label", "Region");
        builder.AddComponentParameter(2, "Value", _regionEndpoint);
        builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<RegionEndpoint>(this, (RegionEndpoint x) =>
        {
            _regionEndpoint = x;
            // Data.Region changes only when the incoming endpoint has a SystemName; a null value,
            // such as the one ResetValueOnEmptyText produces when the text is cleared, leaves the
            // previous region in Data.
            if (Data != null && x?.SystemName != null)
            {
                Data.Region = x.SystemName;
            }
        }));
        builder.AddComponentParameter(4, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<RegionEndpoint>>>(RegionSearch));
        // Regions are shown by DisplayName, the same text RegionSearch matches against.
        builder.AddComponentParameter(5, "ToStringFunc", new Func<RegionEndpoint, string>(x => x.DisplayName));
        builder.AddComponentParameter(6, "ResetValueOnEmptyText", true);
        // With CoerceText false, typed text is not replaced by the selected value's text.
        builder.AddComponentParameter(7, "CoerceText", false);
        builder.AddComponentParameter(8, "Dense", true);
        builder.AddComponentParameter(9, "AdornmentIcon", Icons.Material.Filled.Search);
        builder.AddComponentParameter(10, "AdornmentColor", Color.Primary);
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n");
        builder.OpenComponent<ProtectedTextField>(12);
        builder.AddComponentParameter(13, "Dense", true);
        builder.AddComponentParameter(14, "Label", "Access Key");
        // The access key is stored in Data.Username and the secret key in Data.Password.
        builder.AddComponentParameter(15, "Value", Data.Username);
        builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
        {
            Data.Username = value;
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(17, "\r\n");
        builder.OpenComponent<ProtectedTextField>(18);
        builder.AddComponentParameter(19, "Dense", true);
        builder.AddComponentParameter(20, "Label", "Secret Access Key");
        builder.AddComponentParameter(21, "Value", Data.Password);
        builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
        {
            Data.Password = value;
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        if (Data != null && string.IsNullOrEmpty(Data.Region))
        {
            Data.Region = _regionEndpoint.SystemName;
        }
        else if (Data != null && RegionEndpoint.Regions.TryGetValue(Data.Region, out var stored))
        {
            _regionEndpoint = stored;
        }
    }

    /// <summary>
    /// A blank query returns every region; otherwise it keeps those whose DisplayName contains the
    /// query ignoring case, so "eu" also matches "EU". The token is unused and results are computed
    /// synchronously.
    /// </summary>
    public Task<IEnumerable<RegionEndpoint>> RegionSearch(string value, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return Task.FromResult(RegionEndpoint.Regions.Values as IEnumerable<RegionEndpoint>);
        }
        return Task.FromResult(RegionEndpoint.Regions.Values.Where(x => x.DisplayName.Contains(value, StringComparison.OrdinalIgnoreCase)));
    }
}
