/*
 * Turns a stored dynamic chart definition, looked up by GUID, into a drag-chart dashboard widget.
 * The DynamicWidgetDynamicChart constructor loads the definition and builds a DynamicChart from
 * it. It then derives one editable parameter configuration per visible report parameter. Values
 * flattens every series point into a dictionary keyed by the report's argument and value members
 * plus "serie". ValuesConfiguration declares a single chart entry on that "serie" key, so the
 * dashboard splits the series itself.
 */
using System;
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
    /// Same shape as the holder above: the session date starts as today.
    /// </summary>
    public class DynamicWidgetDynamicChartReport : ICloudWidgetDataHolder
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

    [ClassTranslation(40520)]
    public class DynamicWidgetDynamicChart : CloudWidgetBase
    {
        private string _name;

        private DynamicChart _report;
        public DynamicWidgetDynamicChart(Guid reportGuid, string name)
        {
            this._name = name;
            // The GUID is looked up in its string form; when data is found, its SettingsEntity is
            // passed to ConfigProvider.Get before the chart is built, and the return value is not
            // kept.
            var reportData = new DynamicReportProvider<DynamicChartData>().Get(reportGuid.ToString());

            if (reportData != null)
            {
                new ConfigProvider().Get(reportData.SettingsEntity);
            }

            // The chart is created whether or not the lookup found data.
            _report = new DynamicChart(reportData);

            List<WidgetParameterConfiguration> parametersConfigList = new List<WidgetParameterConfiguration>();

            // Runs after _report is set, since Report returns it. Every visible parameter of every
            // group becomes a string-typed, enabled, editable entry with an empty custom option
            // list.
            foreach (var p in this.Report.ParameterGroups)
            {
                foreach (var par in p.Parameters)
                {
                    if (par.IsVisible)
                    {
                        parametersConfigList.Add(new WidgetParameterConfiguration
                        {
                            Name = par.Name,
                            DataType = WidgetValueDataKind.String,
                            DisplayName = par.Caption,
                            IsEnabled = true,
                            IsReadonly = false,
                            IsVisible = true,
                            Options = new Dictionary<string, string>(),
                            OptionsKind = WidgetParameterConfigurationOptionsKind.Custom
                        });
                    }
                }
            }

            this.ParametersConfiguration = parametersConfigList;
        }

        public override ReportBase Report => _report;

        private DynamicWidgetDynamicChartReport _widgetReport = new DynamicWidgetDynamicChartReport();

        /// <summary>
        /// Uses the same name fallback as DynamicWidgetChart: the given name, then the report
        /// Title, then the translated default.
        /// </summary>
        public override string Name => string.IsNullOrEmpty(_name) ? (this._report == null ? Language.Translate(40520) : _report.Title) : _name;
        public override Framework.WidgetTypeId Type => Framework.WidgetTypeId.DragChart;

        /// <summary>
        /// SupportsConfig is true when some group holds a parameter whose name differs from
        /// SESSIONDATE ignoring case. A report whose only parameter is the session date offers no
        /// configuration, and null ParameterGroups gives false.
        /// </summary>
        public override IWidgetConfiguration Configuration => new ChartWidgetConfiguration
        {
            ShowLabel = true,
            SupportsConfig = this.Report.ParameterGroups == null ? false : this.Report.ParameterGroups.Any(x => x.Parameters.Any(p => !p.Name.Equals(SESSIONDATE, StringComparison.CurrentCultureIgnoreCase))),
            SupportsRefresh = true,
            DiagramType = _report.DiagramType,
            SeriesType = _report.SeriesType,
            ArgumentDataMember = _report.ArgumentDataMember,
            ValueDataMember = _report.ValueDataMember,
            MyPointView = _report.MyPointView,
            IsDynamicSeries = true
        };

        public override List<Dictionary<string, object>> Values
        {
            get
            {
                List<Dictionary<string, object>> rtn = new List<Dictionary<string, object>>();

                // Each point is cast to DynamicChartReportData and its argument turned into a
                // string; members Region and Amount with a point (North, 120) in series A give
                // {Region: North, Amount: 120, serie: A}.
                foreach (ChartSeries serie in this._report.Values)
                {
                    foreach (DynamicChartReportData d in (List<object>)serie.Values)
                    {

                        var rowValues = new Dictionary<string, object>();

                        string argumentKey = d.Argument.ToString();
                        object valueKey = d.Value;
                        object serieKey = d.Serie;

                        // When both member names match ignoring case, only the argument string is
                        // stored; adding the same key twice would make Dictionary.Add throw.
                        if (_report.ArgumentDataMember.Equals(_report.ValueDataMember, StringComparison.CurrentCultureIgnoreCase))
                        {
                            rowValues.Add(_report.ArgumentDataMember, argumentKey);
                        }
                        else
                        {
                            rowValues.Add(_report.ArgumentDataMember, argumentKey);
                            rowValues.Add(_report.ValueDataMember, valueKey);
                        }

                        rowValues.Add("serie", serieKey);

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
                // Returns a single group with one entry named "serie", matching the key that
                // Values adds, whatever the number of series.
                List<List<IWidgetValueConfiguration>> rtn = new List<List<IWidgetValueConfiguration>>();

                var values = new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueChartConfiguration
                        {
                            Name = "serie",
                            value = _report.ValueDataMember,
                            argument = _report.ArgumentDataMember,
                            type = _report.SeriesType
                        }
                    };

                rtn.Add(values);

                return rtn;
            }
        }
    }

}
