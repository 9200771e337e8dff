/*
 * Defines the contracts that chart widgets in reports implement and the series objects they hand
 * to a chart. ChartReport describes a chart only through abstract properties. ChartTableReport
 * adds turning a DataTable into chart values, a refresh step, a selected row and two handler
 * fields for notifying listeners. A ChartSeries can be seeded from a report so that it starts with
 * that report's argument, value and display members.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Framework.Charts;

namespace RalnoRa.GC.Reports.Model
{
    public abstract class ChartReport : ReportBase
    {
        /// <summary>
        /// Backing field for Animated, so subclasses that do not override the property have
        /// animation on by default.
        /// </summary>
        private bool _animated = true;

        public abstract string ChartName { get; }
        public abstract string Description { get; }
        public abstract DiagramType DiagramType { get; }
        public abstract SeriesType SeriesType { get; }
        public abstract string ArgumentDataMember { get; }
        public abstract string ValueDataMember { get; }
        public abstract string DisplayName { get; }
        /// <summary>
        /// Series the chart draws; each ChartSeries can be built from this report so it inherits
        /// the report's data members.
        /// </summary>
        public abstract List<ChartSeries> Series { get; }
        public abstract MyNumericFormat MyNumericFormat { get; }
        public abstract bool ShowSeriesLabel { get; }
        public abstract MyPointView MyPointView { get; }
        public virtual bool ShowLegend => true;

        public virtual bool Animated
        {
            get { return _animated; }
            set { _animated = value; }
        }
        public virtual bool Rotated => false;
        public virtual string DynamicReportGuid { get; set; }
    }

    public class ChartSeries
    {
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public string DisplayName { get; set; }
        public string SerieMember { get; set; }
        public object DataSource { get; set; }
        /// <summary>
        /// Both constructors set this to an empty list, so callers can add to it without a null
        /// check.
        /// </summary>
        public List<object> Values { get; set; }

        public ChartSeries()
        {
            Values = new List<object>();
        }

        /// <summary>
        /// Copies only the argument, value and display members from the report; SerieMember and
        /// DataSource stay null until set.
        /// </summary>
        public ChartSeries(ChartReport report)
        {
            Values = new List<object>();
            ArgumentDataMember = report.ArgumentDataMember;
            ValueDataMember = report.ValueDataMember;
            DisplayName = report.DisplayName;
        }
    }

    public abstract class ChartTableReport : ReportBase
    {
        private bool _animated = true;

        public abstract string ChartName { get; }
        public abstract DiagramType DiagramType { get; }
        public abstract SeriesType SeriesType { get; }
        public abstract string ArgumentDataMember { get; }
        public abstract string ValueDataMember { get; }
        public abstract string DisplayName { get; }
        public abstract List<ChartSeries> Series { get; }
        public abstract MyNumericFormat MyNumericFormat { get; }
        public abstract bool ShowSeriesLabel { get; }
        public abstract MyPointView MyPointView { get; }
        /// <summary>
        /// Converts a table of report results into the list the chart binds to; the subclass
        /// decides the shape of each item.
        /// </summary>
        public abstract IList GetChartValuesFromDataTable(DataTable data);
        public abstract void RefreshChart();

        public virtual bool ShowLegend => true;

        public virtual bool Animated
        {
            get { return _animated; }
            set { _animated = value; }
        }
        public virtual bool Rotated => false;
        public virtual string DynamicReportGuid { get; set; }
        /// <summary>
        /// Typed as object because each subclass decides the row type; SelectedRowChanged is the
        /// field listeners attach to for this.
        /// </summary>
        public object SelectedRow { get; set; }

        public System.EventHandler ReportChartRefreshed;
        public System.EventHandler SelectedRowChanged;

        ~ChartTableReport()
        {
            ReportChartRefreshed = null;
            SelectedRowChanged = null;
        }
    }
}
