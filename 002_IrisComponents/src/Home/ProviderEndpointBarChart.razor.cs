/*
 * Renders a horizontal stacked bar chart that counts endpoints per type, with a row of
 * multi-select chips below it, one chip per type. When FilterSelectedProvider is true and
 * SelectedProvider is not blank, only endpoints whose Address equals SelectedProvider, ignoring
 * case, feed the header count, the chart and the chips. OnInitializedAsync builds the chart
 * config, and RefreshAsync rebuilds it. Chips get colors from a four-entry palette by order of
 * first appearance and are recorded in EndpointTypeToColor and ChipLookup. Chip clicks toggle
 * entries in _activeFilters and report the whole list through EndpointFiltersUpdated.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Iris.Components.Home;

using Iris.Components.Theme;
using Iris.Contracts.Brokers.Models;
using PSC.Blazor.Components.Chartjs;
using PSC.Blazor.Components.Chartjs.Models.Bar;
using PSC.Blazor.Components.Chartjs.Models.Common;

public class ProviderEndpointBarChart : ComponentBase
{
    /// <summary>
    /// RGB triplets that serve as chip colors and, through Opacity, as the chart's background and
    /// border colors; chip colors cycle through these four entries.
    /// </summary>
    private static string[] IrisColors = new[]
    {
        "220, 53, 69", "232, 62, 140", "253, 126, 20", "0, 188, 140"
    };
    
    /// <summary>
    /// Instance initializers can read the static palette because static fields are initialized
    /// before any instance is created.
    /// </summary>
    private string[] IrisBackgroundColors = new[]
    {
        IrisColors[0].Opacity(0.8),
        IrisColors[1].Opacity(0.8),
        IrisColors[2].Opacity(0.8),
        IrisColors[3].Opacity(0.8)
    };

    private static double borderOpacity = 0.9;
    private string[] IrisBorderColors = new[]
    {
        IrisColors[0].Opacity(borderOpacity),
        IrisColors[1].Opacity(borderOpacity),
        IrisColors[2].Opacity(borderOpacity),
        IrisColors[3].Opacity(borderOpacity)
    };
    
    /// <summary>
    /// Assigned in OnInitializedAsync before its first await, so it is already set when the first
    /// render reads it.
    /// </summary>
    private BarChartConfig _config = null!;
    private Chart _chart = null!;
    private MudChipSet<string> _chipset = null!;

    [Parameter]
    public List<EndpointDetails> Endpoints { get; set; } = [];
    [Parameter]
    public string? Name { get; set; }

    [Parameter]
    public bool FilterSelectedProvider { get; set; } = false;
    
    [Parameter]
    public string SelectedProvider { get; set; } = "";
    [Parameter]
    public EventCallback<IReadOnlyCollection<string>> EndpointFiltersUpdated { get; set; }
    private IReadOnlyCollection<string>? _filters { get; set; }
    private List<string> _activeFilters { get; set; } = [];
    
    
    public Dictionary<string, string> EndpointTypeToColor { get; set; } = new();
    public Dictionary<string, IrisChip> ChipLookup = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "d-flex flex-row gap-0");
        builder.OpenElement(5, "h1");
        // The header counts the provider-filtered endpoints, while the branch below tests the full
        // Endpoints list.
        builder.AddContent(6, FilterEndpoints(Endpoints).Count);
        builder.CloseElement();
        if (Endpoints.Count > 0)
        {
            builder.OpenComponent<Chart>(7);
            builder.AddComponentParameter(8, "Config", _config);
            builder.AddComponentReferenceCapture(9, chart => _chart = (Chart)chart);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudStack>(10);
            builder.AddComponentParameter(11, "Class", "w-100");
            builder.AddComponentParameter(12, "Justify", MudBlazor.Justify.Center);
            builder.AddComponentParameter(13, "AlignItems", MudBlazor.AlignItems.Center);
            builder.AddComponentParameter(14, "Style", "height:245px;");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(empty =>
            {
                empty.OpenComponent<MudIcon>(16);
                empty.AddComponentParameter(17, "Size", MudBlazor.Size.Large);
                empty.AddComponentParameter(18, "Icon", IrisIcons.NoEndpoints);
                empty.CloseComponent();
                empty.OpenComponent<MudText>(20);
                empty.AddAttribute(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, "No Endpoints")));
                empty.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<MudSpacer>(24);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(26);
        builder.AddComponentParameter(27, "Class", "d-flex bg-transparent flex-nowrap gap-1 overflow-auto");
        builder.AddComponentParameter(28, "Elevation", 0);
        builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildFilterChips);
        builder.CloseComponent();
    }

    private void BuildFilterChips(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChipSet<string>>(30);
        builder.AddComponentParameter(31, "Class", "d-flex");
        builder.AddComponentParameter(32, "SelectionMode", MudBlazor.SelectionMode.MultiSelection);
        builder.AddComponentParameter(33, "CheckMark", true);
        builder.AddComponentParameter(34, "SelectedValues", _filters);
        // Keeps _filters in step with the chip set's selection by hand, since SelectedValues is
        // passed as a plain parameter.
        builder.AddComponentParameter(35, "SelectedValuesChanged",
            EventCallback.Factory.Create<IReadOnlyCollection<string>>(this, values => _filters = values));
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(chips =>
        {
            // Distinct keeps first-appearance order, and the index comes after it. For example,
            // types A,B,A,C,D,E give A0,B1,C2,D3,E4, and E wraps to color 4 % 4 = 0, the same
            // color as A.
            var types = FilterEndpoints(Endpoints)
                .Select(x => x.Type)
                .Distinct()
                .Select((type, index) => new KeyValuePair<int, string>(index, type));

            foreach (var t in types)
            {
                // Entries are overwritten on each render but never removed, so types that drop out
                // keep their old color entry.
                EndpointTypeToColor[t.Value] = IrisColors[t.Key % IrisColors.Length];
                chips.OpenComponent<IrisChip>(37);
                chips.AddComponentParameter(38, "Color", IrisColors[t.Key % IrisColors.Length]);
                chips.AddComponentParameter(39, "Text", t.Value);
                chips.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<string>(this, EndpointFilterUpdated));
                // Each loop iteration gets its own t, so every captured chip is stored under its
                // own type.
                chips.AddComponentReferenceCapture(41, chip => ChipLookup[t.Value] = (IrisChip)chip);
                chips.CloseComponent();
            }
        }));
        builder.AddComponentReferenceCapture(42, chipSet => _chipset = (MudChipSet<string>)chipSet);
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        _config = new BarChartConfig()
        {
            Options = new Options
            {
                IndexAxis = "y",
                Responsive = true,
                MaintainAspectRatio = false,
                Plugins = new Plugins
                {
                    Legend = new Legend
                    {
                        Align = Align.Center,
                        Display = false,
                        Position = LegendPosition.Right
                    },
                },
                Scales = new Dictionary<string, Axis>
                {
                    {
                        Scales.XAxisId, new()
                        {
                            Stacked = true,
                            Ticks = new()
                            {
                                MaxRotation = 0,
                                MinRotation = 1
                            },
                            
                        }   
                    },
                    {
                        Scales.YAxisId, new()
                        {
                            Stacked = true
                        }
                    }
                }
            }
        };
        // Labels and the counts below line up because GroupBy over objects yields groups in order
        // of first key occurrence. For example, types [A,B,A] give labels [A,B] and data [2,1].
        _config.Data.Labels = FilterEndpoints(Endpoints).Select(x => x.Type).Distinct().ToList();
        // A fresh config is created on every call, so repeated refreshes replace the dataset
        // rather than adding to it.
        _config.Data.Datasets.Add(new BarDataset(){
            Label = "Count",
            Data = FilterEndpoints(Endpoints)
                .GroupBy(x => x.Type)
                .Select(x => (decimal?)x.Count())
                .ToList(),
            BackgroundColor = IrisBackgroundColors?.ToList(),
            BorderColor = IrisBorderColors?.ToList(),
            BorderWidth = 1
        });
        
        await base.OnInitializedAsync();
    }


    /// <summary>
    /// Reruns the config build with the current parameters; it does not call StateHasChanged
    /// itself.
    /// </summary>
    public async Task RefreshAsync()
    {
        await OnInitializedAsync();
    }

    private List<EndpointDetails> FilterEndpoints(List<EndpointDetails> e)
    {
        // Filtering needs both the flag and a non-blank provider; otherwise the same list instance
        // is returned unchanged.
        if (!FilterSelectedProvider)
            return e;
        if (string.IsNullOrWhiteSpace(SelectedProvider))
            return e;
        
        // Returns a new list, so callers never modify Endpoints through it.
        return e.Where(x => x.Address.Equals(SelectedProvider, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    private async Task EndpointFilterUpdated(string filter)
    {
        // Toggle: a type that is already active is removed, and an unknown one is added. The same
        // list instance is passed to the callback each time.
        _activeFilters ??= [];
        if (_activeFilters.Contains(filter))
            _activeFilters.Remove(filter);
        else 
            _activeFilters.Add(filter);

        await EndpointFiltersUpdated.InvokeAsync(_activeFilters);
    }

    public async Task RemoveFilterAsync(string filter)
    {
        // The ChipLookup indexer throws KeyNotFoundException when no chip was captured for this
        // type.
        await ChipLookup[filter].ClickAsync();
        StateHasChanged();
    }

    public async Task ClearFiltersAsync()
    {
        // The list is replaced instead of cleared, so a list already handed to
        // EndpointFiltersUpdated keeps its contents.
        _activeFilters = [];

        foreach (var chip in ChipLookup.Values)
        {
            await chip.ClearAsync();
        }
        
        StateHasChanged();
        
        // Reports an empty filter set after every chip has been cleared.
        await EndpointFiltersUpdated.InvokeAsync([]);
    }
}
