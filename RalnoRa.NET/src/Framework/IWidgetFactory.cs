/*
 * Factory that builds widgets and default chart or report configurations, and carries legend and
 * value flags, a title, a key and a widget type.
 */
using System;
using System.ComponentModel.Composition;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface IWidgetFactory
    {
        bool ShowLegend { get; set; }
        bool ShowValues { get; set; }
        object Thumbnail { get; set; }
        string Title { get; }
        string WidgetKeyId { get; set; }
        WidgetTypeId WidgetType { get; set; }
        IConfigExtended BuildDefaultChartConfig(Int32 chartPalette);
        IConfigExtended BuildDefaultReportConfig();
        /// <summary>
        /// ChartPalette defaults to 0 and isNew to false; the second overload starts from a given
        /// configuration.
        /// </summary>
        IWidget BuildWidget(Int32 ChartPalette = 0, Boolean isNew = false);
        IWidget BuildWidget(IConfigExtended config, Int32 ChartPalette = 0, Boolean isNew = false);
    }
}
