/*
 * Chart widget contract: the allowed series types and whether a legend is shown.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework.Charts
{
    public interface IChartWidget
    {
        List<SeriesType> AllowedSeriesType { get; }
        Boolean ShowLegend { get; }
    }
}
