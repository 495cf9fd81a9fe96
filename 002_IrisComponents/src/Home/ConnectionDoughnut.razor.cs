/*
 * Shows how many distinct connection addresses exist. It also draws a Chart.js doughnut with one
 * slice per address, sized by how many connections share that address, and a row of chips, one per
 * address, that raise ConnectionClicked. GetConfig builds the chart options, labels and dataset,
 * and along the way GetDefaultDataSets fills _dataIndexToProviderLookup, which maps a slice index
 * to its raw address; chip rendering and chart clicks both read that map. The config and map are
 * rebuilt only in OnInitializedAsync and Refresh, so after Connections changes a caller must call
 * Refresh for the chart and chips to follow, while the header count updates on every render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using PSC.Blazor.Components.Chartjs;
using PSC.Blazor.Components.Chartjs.Interfaces;
using PSC.Blazor.Components.Chartjs.Models.Common;
using PSC.Blazor.Components.Chartjs.Models.Doughnut;

namespace Iris.Components.Home;

public class ConnectionDoughnut : ComponentBase
{
    private Chart doughnutChart;
    private DoughnutChartConfig _config;

    [Parameter]
    public List<EndpointDetails> Connections { get; set; } = new();

    [Parameter]
    public string SelectedConnectionAddress { get; set; } = "";

    [Parameter]
    public EventCallback<string> ConnectionClicked { get; set; }

    [Parameter]
    public EventCallback AddConnectionClicked { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    private static Random rng = new Random();

    private string Height { get; set; } = "200px";

    /// <summary>
    /// Base colors as "r, g, b" strings. A chip takes the entry at key % length, and
    /// IrisBackgroundColors holds the same entries in the same order passed through Opacity with
    /// 0.8, so a chip and its slice share a color.
    /// </summary>
    private static string[] IrisColors = new[]
    {
        "13, 110, 253", "52, 152, 219", "0, 255, 255", "147, 16, 242", "75, 0, 130", "238, 130, 238", "0, 188, 140",
        "253, 126, 20", "232, 62, 140"
    };

    private string[] IrisBackgroundColors = new[]
    {
        Iris.Components.Theme.IrisColors.Opacity(IrisColors[0], .8), Iris.Components.Theme.IrisColors.Opacity(IrisColors[1], .8),
        Iris.Components.Theme.IrisColors.Opacity(IrisColors[2], .8), Iris.Components.Theme.IrisColors.Opacity(IrisColors[3], .8),
        Iris.Components.Theme.IrisColors.Opacity(IrisColors[4], .8), Iris.Components.Theme.IrisColors.Opacity(IrisColors[5], .8),
        Iris.Components.Theme.IrisColors.Opacity(IrisColors[6], .8), Iris.Components.Theme.IrisColors.Opacity(IrisColors[7], .8),
        Iris.Components.Theme.IrisColors.Opacity(IrisColors[8], .8)
    };

    private string[] backgroundColors = new[]
    {
        "rgba(13,110,253, 0.8)", "rgba(102, 16, 242, 0.8)", "rgba(75, 192, 192, 0.8)", "rgba(255, 99, 132, 0.8)",
        "rgba(255, 206, 86, 0.8)", "rgba(255, 159, 64, 0.8)"
    };

    /// <summary>
    /// Maps a 0-based slice index, in distinct-address order, to the raw address; it is filled in
    /// GetDefaultDataSets and cleared in Refresh.
    /// </summary>
    private Dictionary<int, string> _dataIndexToProviderLookup = new();
    private Random random = new Random();

    /// <summary>
    /// Puts the header above the chip row; each helper opens its own region so its sequence numbers
    /// can start at 0 without clashing with the ones here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 1);
        builder.AddComponentParameter(2, "Style", "margin-top:-0.5rem;");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            RenderHeader(content);
            content.AddMarkupContent(4, "\r\n    ");
            RenderChips(content);
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenRegion(10);
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenElement(3, "h1");
            // Counts distinct addresses with the default case-sensitive comparison, the same rule
            // that sets the slice count; three connections on two addresses show 2.
            row.AddContent(4, Connections.Select(x => x.Address).Distinct().Count());
            row.CloseElement();
            row.AddMarkupContent(5, "\r\n        ");
            row.OpenComponent<MudSpacer>(6);
            row.CloseComponent();

            // The chart is drawn only when there is at least one connection; otherwise the
            // placeholder with the Add Connection button takes its place.
            if (Connections.Count > 0)
            {
                row.OpenComponent<Chart>(7);
                row.AddComponentParameter(8, "Height", Height);
                row.AddComponentParameter(9, "Config", _config);
                row.AddComponentReferenceCapture(10, value => doughnutChart = (Chart)value);
                row.CloseComponent();
            }
            else
            {
                RenderNoConnections(row);
            }

            row.OpenComponent<MudSpacer>(30);
            row.CloseComponent();
            row.AddMarkupContent(31, "\r\n        <div style=\"width:26px;\"></div>");
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderNoConnections(RenderTreeBuilder builder)
    {
        builder.OpenRegion(20);
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "w-75");
        builder.AddComponentParameter(2, "Justify", Justify.Center);
        builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
        // Derives the placeholder height from the chart height by swapping digits: "200px" becomes
        // "300px".
        builder.AddComponentParameter(4, "Style", "height:" + Height.Replace("2", "3") + ";");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIcon>(6);
            content.AddComponentParameter(7, "Size", Size.Large);
            content.AddComponentParameter(8, "Icon", IrisIcons.NoConnections);
            content.CloseComponent();
            content.AddMarkupContent(9, "\r\n                ");

            content.OpenComponent<MudText>(10);
            content.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "No Connections")));
            content.CloseComponent();
            content.AddMarkupContent(13, "\r\n                ");

            content.OpenComponent<MudButton>(14);
            content.AddComponentParameter(15, "Variant", Variant.Outlined);
            content.AddComponentParameter(16, "Color", Color.Primary);
            content.AddComponentParameter(17, "Class", "btn-sm");
            // The button forwards straight to the parent's AddConnectionClicked callback.
            content.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddConnectionClicked));
            content.AddAttribute(19, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudIcon>(20);
                button.AddComponentParameter(21, "Size", Size.Small);
                button.AddComponentParameter(22, "Icon", IrisIcons.AddConnection);
                button.CloseComponent();
                button.AddMarkupContent(23, "\r\n                    ");
                button.AddMarkupContent(24, "<span class=\"px-2\">Add Connection</span>");
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderChips(RenderTreeBuilder builder)
    {
        builder.OpenRegion(40);
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex bg-transparent flex-nowrap gap-1 overflow-auto");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(chips =>
        {
            // Chips follow the lookup built with the chart config rather than Connections, so
            // their order and colors match the slices; the address match below ignores case.
            foreach (var pair in _dataIndexToProviderLookup)
            {
                var details = Connections.FirstOrDefault(x => x.Address.Equals(pair.Value, StringComparison.OrdinalIgnoreCase));

                chips.OpenComponent<IrisChip>(4);
                // If no connection matches the address or its Provider is null, the icon name is
                // just "icon-".
                chips.AddComponentParameter(5, "Icon", "icon-" + details?.Provider);
                chips.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<string>(this, HandleConnectionClicked));
                // A chip is highlighted when its address equals SelectedConnectionAddress,
                // ignoring case.
                chips.AddComponentParameter(7, "Active", pair.Value.Equals(SelectedConnectionAddress, StringComparison.OrdinalIgnoreCase));
                chips.AddComponentParameter(8, "Color", IrisColors[pair.Key % IrisColors.Length]);
                chips.AddComponentParameter(9, "Text", pair.Value);
                chips.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        _config = await GetConfig();
    }

    /// <summary>
    /// Chart clicks reach HandleClickAsync through OnClickAsync; the legend is hidden and the chips
    /// list the addresses instead.
    /// </summary>
    private async Task<DoughnutChartConfig> GetConfig()
    {
        var config = new DoughnutChartConfig
        {
            Options = new Options()
            {
                OnClickAsync = HandleClickAsync,
                Responsive = true,
                MaintainAspectRatio = false,
                Plugins = new Plugins()
                {
                    Legend = new Legend()
                    {
                        Display = false,
                        Position = LegendPosition.Bottom
                    }
                }
            }
        };

        config.Data.Labels = Connections.Select(x => x.Address).Distinct().Select(x => x.Replace("https:", "").Replace("/", ""))
            .ToList();
        // Building the dataset also fills _dataIndexToProviderLookup, so the map must be empty
        // before this call.
        config.Data.Datasets = await GetDefaultDataSets(1);

        return config;
    }

    /// <summary>
    /// The work is synchronous; the result is wrapped in a completed task.
    /// </summary>
    private Task<List<DoughnutDataset>> GetDefaultDataSets(int numberOfDatasets)
    {
        var datasets = new List<DoughnutDataset>();

        var overallDistinctCount = Connections.Select(x => x.Address).Distinct().Count();

        for (int j = 0; j < numberOfDatasets; ++j)
        {
            var labelValues = new List<decimal?>();

            var i = 0;

            foreach (var address in Connections.Select(x => x.Address).Distinct())
            {
                // Dictionary.Add throws on an existing key, so the map must be cleared before a
                // rebuild; keys run 0, 1, 2 in the same order as labels and slices.
                _dataIndexToProviderLookup.Add(i++, address);
                // Each value is the number of connections with exactly this address
                // (case-sensitive), so addresses A, A, B give data [2, 1].
                labelValues.Add(Connections.Where(y => y.Address.Equals(address)).Count());
            }


            datasets.Add(new DoughnutDataset
            {
                Label = "Endpoints",
                Data = labelValues,
                BackgroundColor = labelValues.Select((_, k) => IrisBackgroundColors[k % IrisBackgroundColors.Length]).ToList(),
                HoverOffset = 2
            });
        }

        return Task.FromResult(datasets);
    }

    public async ValueTask HandleClickAsync(CallbackGenericContext value)
    {
        // An unknown index leaves selectedAddress null, which HandleConnectionClicked ignores.
        _dataIndexToProviderLookup.TryGetValue(value.DataIndex, out var selectedAddress);

        await HandleConnectionClicked(selectedAddress);

        await ValueTask.CompletedTask;
    }

    /// <summary>
    /// Shared by chip clicks and chart clicks; a null or blank address is dropped, and nothing is
    /// raised when no parent handler is attached.
    /// </summary>
    public async Task HandleConnectionClicked(string address)
    {
        if (!string.IsNullOrWhiteSpace(address))
        {
            if (ConnectionClicked.HasDelegate)
                await ConnectionClicked.InvokeAsync(address);
        }
    }

    /// <summary>
    /// Clears the map first so GetDefaultDataSets can add keys from 0 again, then rebuilds labels
    /// and data and requests a render so the Chart receives the new config.
    /// </summary>
    public async Task Refresh()
    {
        _dataIndexToProviderLookup.Clear();

        _config = await GetConfig();

        StateHasChanged();
    }
}
