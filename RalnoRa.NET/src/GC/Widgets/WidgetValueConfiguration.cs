using RalnoRa.Framework.Charts;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// How the dashboard shows one value of a widget: Name is the key of the value in the widget's
    /// value dictionaries.
    /// </summary>
    public class WidgetValueConfiguration : IWidgetValueConfiguration
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public WidgetValueDataKind DataType { get; set; }
        public string DataFormat { get; set; }
        public bool Sortable { get; set; }
        public WidgetValueDisplayKind DisplayType { get; set; }
        public bool ShowEmpty { get; set; }
        public string Link { get; set; }
    }

    /// <summary>
    /// One chart series: Name is the series, value and argument name the keys of the point values.
    /// </summary>
    public class WidgetValueChartConfiguration : WidgetValueConfiguration
    {
        public string value { get; set; }
        public string argument { get; set; }
        public SeriesType type { get; set; }
    }
}
