/*
 * Lets a chart return a child chart for a selected series and point value.
 */
using System;
using System.ComponentModel.Composition;

using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public interface IDrillDownChart
    {
        ChartReport GetChildChart(ChartSeries selectedSeries, object value);
    }
}
