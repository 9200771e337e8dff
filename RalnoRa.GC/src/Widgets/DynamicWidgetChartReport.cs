/*
 * Wraps an existing chart report, created by type at run time, as a drag-chart dashboard widget.
 * DynamicWidgetChart builds the ChartReport in its constructor and then answers the dashboard from
 * it. Configuration copies the report's chart settings, Values flattens the report's data into
 * dictionaries tagged with a "serie" key, and ValuesConfiguration describes one value group per
 * series. Both getters accept report data either as ChartSeries objects or as plain rows split by
 * the report's first series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// Holds only a session date, starting as today, and an empty value list.
    /// </summary>
    public class DynamicWidgetChartReport : ICloudWidgetDataHolder
    {
        private ReportParameter<Framework.Date> _sessionDate = new ReportParameter<Framework.Date> { Value = (Framework.Date)DateTime.Now.Date };

        public DateTime SessionDate
        {
            get { return (DateTime)_sessionDate.Value; }
            set { _sessionDate.Value = (Framework.Date)value; }
        }

        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        public List<Dictionary<string, object>> WidgetValues => this._widgetValues;

    }

    [ClassTranslation(40518)]
    public class DynamicWidgetChart : CloudWidgetBase
    {
        private string _name;

        private ChartReport _report;
        public DynamicWidgetChart(Type reportType, string name)
        {
            this._name = name;
            // The as-cast yields null when the created object is not a ChartReport, in which case
            // Name falls back to the translated default.
            this._report = DynamicInitializer.NewInstance(reportType, false) as ChartReport;
        }

        public override ReportBase Report => _report;

        private DynamicWidgetChartReport _widgetReport = new DynamicWidgetChartReport();

        /// <summary>
        /// Prefers the name passed in, then the report's Title, and uses the translated default
        /// when there is no report.
        /// </summary>
        public override string Name => string.IsNullOrEmpty(_name) ? (this._report == null ? Language.Translate(40518) : _report.Title) : _name;

        public override Framework.WidgetTypeId Type => Framework.WidgetTypeId.DragChart;

        /// <summary>
        /// Built anew on each read from the report's current chart settings; IsDynamicSeries is
        /// always true here.
        /// </summary>
        public override IWidgetConfiguration Configuration => new ChartWidgetConfiguration
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true,
            DiagramType = _report.DiagramType,
            SeriesType = _report.SeriesType,
            IsDynamicSeries = true,
            ArgumentDataMember = _report.ArgumentDataMember,
            ValueDataMember = _report.ValueDataMember,
            MyPointView = _report.MyPointView
        };

        public override List<Dictionary<string, object>> Values
        {
            get
            {
                if (this._report.Values == null) return null;

                List<Dictionary<string, object>> rtn = new List<Dictionary<string, object>>();

                // Single() requires the collection's runtime type to have exactly one generic
                // argument, as List<T> does; that argument decides between the two layouts.
                if (this._report.Values.GetType().GetGenericArguments().Single() == typeof(ChartSeries))
                {
                    // ChartSeries layout: every point of every series becomes one dictionary, with
                    // "serie" set to the series' DisplayName, so two series of three points give
                    // six rows.
                    foreach (ChartSeries serie in this._report.Values as IEnumerable<ChartSeries>)
                    {
                        foreach (var d in (List<object>)serie.Values)
                        {

                            var rowValues = d.ToDictionary();
                            rowValues.Add("serie", serie.DisplayName);

                            rtn.Add(rowValues);
                        }
                    }
                }
                else
                {
                    // Plain-row layout: each row becomes a dictionary, and its "serie" comes from
                    // the report's first configured series. That is the series' DisplayName or,
                    // when that is empty, the row's own value under that series' SerieMember, so
                    // one table splits into series by that column.
                    foreach (var serie in this._report.Values)
                    {

                        var rowValues = serie.ToDictionary();
                        if (!string.IsNullOrEmpty(this._report.Series.First().DisplayName))
                        {
                            rowValues.Add("serie", this._report.Series.First().DisplayName);
                        }
                        else
                        {
                            // The indexer throws KeyNotFoundException when the row has no key
                            // named by SerieMember.
                            rowValues.Add("serie", rowValues[this._report.Series.First().SerieMember]);
                        }

                        rtn.Add(rowValues);
                    }
                }

                return rtn;
            }
        }

        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                List<List<IWidgetValueConfiguration>> rtn = new List<List<IWidgetValueConfiguration>>();

                // The same type check as in Values; here a null Values gives an empty list instead
                // of null.
                if (this._report.Values == null) return rtn;

                if (this._report.Values.GetType().GetGenericArguments().Single() == typeof(ChartSeries))
                {
                    // Builds one configuration group per ChartSeries in the data, each naming the
                    // series and its own value and argument members.
                    foreach (var serie in _report.Values as IEnumerable<ChartSeries>)
                    {
                        var values = new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueChartConfiguration
                        {
                            Name = serie.DisplayName,
                            value = serie.ValueDataMember,
                            argument = serie.ArgumentDataMember,
                            type = _report.SeriesType
                        }
                    };

                        rtn.Add(values);
                    }
                }
                else
                {
                    // For plain rows the groups come from the report's Series definitions instead
                    // of from the data.
                    foreach (var serie in this._report.Series)
                    {
                        var values = new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueChartConfiguration
                        {
                            Name = serie.DisplayName,
                            value = serie.ValueDataMember,
                            argument = serie.ArgumentDataMember,
                            type = _report.SeriesType
                        }
                    };

                        rtn.Add(values);
                    }
                }

                return rtn;
            }
        }
    }

}
