// Stand-in for the chart package PSC.Blazor.Components.Chartjs, which no registry serves: only the config types and
// members that the Home charts (ConnectionDoughnut, ProviderEndpointBarChart) use.
using PSC.Blazor.Components.Chartjs.Models.Common;

namespace PSC.Blazor.Components.Chartjs.Interfaces
{
    public interface IChartConfig
    {
        string Type { get; }
        Options? Options { get; }
        List<string> Labels { get; }
        IEnumerable<Dataset> Datasets { get; }
    }
}

namespace PSC.Blazor.Components.Chartjs.Models.Common
{
    public class Options
    {
        public Func<CallbackGenericContext, ValueTask>? OnClickAsync { get; set; }
        public bool Responsive { get; set; }
        public bool MaintainAspectRatio { get; set; }
        public string? IndexAxis { get; set; }
        public Plugins? Plugins { get; set; }
        public Dictionary<string, Axis>? Scales { get; set; }
    }

    public class Plugins { public Legend? Legend { get; set; } }

    public class Legend
    {
        public bool Display { get; set; }
        public LegendPosition? Position { get; set; }
        public Align? Align { get; set; }
    }

    public record LegendPosition(string Value)
    {
        public static LegendPosition Bottom => new("bottom");
        public static LegendPosition Right => new("right");
    }

    public record Align(string Value) { public static Align Center => new("center"); }

    public static class Scales
    {
        public const string XAxisId = "x";
        public const string YAxisId = "y";
    }

    public class Axis
    {
        public bool Stacked { get; set; }
        public Ticks? Ticks { get; set; }
    }

    public class Ticks
    {
        public int MaxRotation { get; set; }
        public int MinRotation { get; set; }
    }

    public record struct CallbackGenericContext(int DatasetIndex, int DataIndex, decimal? Value);

    public class Dataset
    {
        public string? Label { get; set; }
        public List<decimal?> Data { get; set; } = [];
        public List<string>? BackgroundColor { get; set; }
    }

    public class ChartData<T> where T : Dataset
    {
        public List<string> Labels { get; set; } = [];
        public List<T> Datasets { get; set; } = [];
    }

    public abstract class ChartConfig<T>(string type) : Interfaces.IChartConfig where T : Dataset
    {
        public string Type => type;
        public Options? Options { get; set; }
        public ChartData<T> Data { get; set; } = new();
        public List<string> Labels => Data.Labels;
        public IEnumerable<Dataset> Datasets => Data.Datasets;
    }
}

namespace PSC.Blazor.Components.Chartjs.Models.Doughnut
{
    public class DoughnutDataset : Dataset { public int HoverOffset { get; set; } }

    public class DoughnutChartConfig() : ChartConfig<DoughnutDataset>("doughnut");
}

namespace PSC.Blazor.Components.Chartjs.Models.Bar
{
    public class BarDataset : Dataset
    {
        public List<string>? BorderColor { get; set; }
        public int BorderWidth { get; set; }
    }

    public class BarChartConfig() : ChartConfig<BarDataset>("bar");
}
