using RalnoRa.Framework.Charts;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// What the dashboard may do with a widget: open its settings, refresh it, show its label.
    /// </summary>
    public class WidgetConfiguration : IWidgetConfiguration
    {
        public bool SupportsConfig { get; set; }
        public bool SupportsRefresh { get; set; }
        public bool ShowLabel { get; set; }
    }

    /// <summary>
    /// Widget configuration of a chart: how the dashboard draws the series of the chart report.
    /// </summary>
    public class ChartWidgetConfiguration : WidgetConfiguration
    {
        public DiagramType DiagramType { get; set; }
        public SeriesType SeriesType { get; set; }
        /// <summary>
        /// The series come from the values (their "serie" key) rather than from a fixed list.
        /// </summary>
        public bool IsDynamicSeries { get; set; }
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public MyPointView MyPointView { get; set; }
    }
}
