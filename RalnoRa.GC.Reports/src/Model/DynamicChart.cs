/*
 * Builds a chart report whose query and parameters come from a stored dynamic report, found by the
 * GUID held in the chart settings. The data constructor copies the settings entity into private
 * fields and then builds parameter groups from the stored report's parameter list. Refresh fills
 * the values of non-dynamic parameters and runs the report query, either through a named external
 * connection or the default provider. It then turns the returned table into one ChartSeries of
 * argument/value/serie items. The overridden chart properties only read the fields set from
 * settings, and Values and Series return the same list.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class DynamicChart : ChartReport
    {
        /// <summary>
        /// Leaves _data null, so ReportGuid falls back to the Guid.Empty string, and SetupParams
        /// never runs; the public SetChartSettings overload is the way to fill the fields
        /// afterwards.
        /// </summary>
        public DynamicChart()
        {
        }

        /// <summary>
        /// Order matters: SetChartSettings must run first, because SetupParams looks up the stored
        /// report by the _dynamicReportGuid that it sets.
        /// </summary>
        public DynamicChart(DynamicChartData data)
        {
            _data = data;
            SetChartSettings();
            SetupParams();
        }

        /// <summary>
        /// A null SettingsEntity leaves every field at its default. settings.Argument feeds both
        /// _displayName and _argumentDataMember, so the argument column name is also the shown
        /// name.
        /// </summary>
        private void SetChartSettings()
        {
            if (_data.SettingsEntity != null)
            {
                DynamicChartSettings settings = _data.SettingsEntity;
                _chartName = settings.Name;
                Animated = settings.Animate;
                _displayName = settings.Argument;
                _showLegend = settings.ShowLegend;
                _valueDataMember = settings.Value;
                _description = settings.Description;
                _showSeriesLabel = settings.ShowLabel;
                _seriesType = settings.SelectedSeries;
                _diagramType = settings.SelectedDiagram;
                _argumentDataMember = settings.Argument;
                _serieMember = settings.SerieMember;
                _addToRibbon = settings.AddToRibbon;
                _dynamicReportGuid = settings.DynamicReportGuid;
                DynamicReportGuid = settings.DynamicReportGuid;
            }
        }
        /// <summary>
        /// Held only so ReportGuid can return the data's Guid.
        /// </summary>
        private DynamicChartData _data;
        /// <summary>
        /// Shared by Values and Series; null until Refresh gets a table or SetValues is called.
        /// </summary>
        private List<ChartSeries> _values;
        private string _chartName, _description;
        private DiagramType _diagramType;
        private SeriesType _seriesType;
        private string _argumentDataMember, _valueDataMember, _serieMember;

        private string _displayName;

        private bool _showLegend;

        private MyNumericFormat _myNumericFormat;

        private bool _showSeriesLabel;

        /// <summary>
        /// Default point label view; nothing in this class changes it.
        /// </summary>
        private MyPointView _myPointView = MyPointView.ArgumentAndValues;

        private string _dynamicReportGuid;

        private bool _addToRibbon;

        public override string ChartName
        {
            get
            {
                return _chartName;
            }
        }
        public override string Description
        {
            get
            {
                return _description;
            }
        }
        public override DiagramType DiagramType
        {
            get
            {
                return _diagramType;
            }
        }
        public override SeriesType SeriesType
        {
            get
            {
                return _seriesType;
            }
        }
        public string SerieMember
        {
            get
            {
                return _serieMember;
            }
        }

        public override string ArgumentDataMember
        {
            get
            {
                return _argumentDataMember;
            }
        }
        public override string ValueDataMember
        {
            get
            {
                return _valueDataMember;
            }
        }
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        public override bool ShowLegend
        {
            get
            {
                return _showLegend;
            }
        }

        public override MyNumericFormat MyNumericFormat
        {
            get
            {
                return _myNumericFormat;
            }
        }

        public override bool ShowSeriesLabel
        {
            get
            {
                return _showSeriesLabel;
            }
        }

        public override MyPointView MyPointView
        {
            get
            {
                return _myPointView;
            }
        }

        public override string Name
        {
            get
            {
                return _chartName;
            }
        }

        /// <summary>
        /// JsonIgnore keeps query results out of the serialized chart, as it does for Series and
        /// Columns.
        /// </summary>
        [JsonIgnore]
        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        [JsonIgnore]
        public override Type ValuesType
        {
            get
            {
                return typeof(DynamicChartData);
            }
        }

        public bool AddToRibbon
        {
            get => _addToRibbon;
            set => _addToRibbon = value;
        }

        [JsonIgnore]
        public override ObservableCollection<Column> Columns
        {
            get
            {
                // Always null here, so callers that read Columns must handle a chart with no
                // column definitions.
                return null;
            }
        }

        /// <summary>
        /// Loads the stored report again on every call. Any exception is caught and shown as a
        /// warning, so Refresh does not throw, and ReportRefreshed is not raised on that path.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable values = null;
                DynamicReportData report = new DynamicReportProvider<DynamicReportData>().Get(_dynamicReportGuid);
                if (report != null)
                {
                    // Non-dynamic parameters store their ToString() result in ParamValue before
                    // the query runs; dynamic ones keep whatever ParamValue they already hold.
                    for (int i = 0; i < ParameterGroups.Count; i++)
                    {
                        for (int j = 0; j < ParameterGroups[i].Parameters.Count; j++)
                        {
                            if (ParameterGroups[i].Parameters[j].Dynamic == false)
                            {
                                ParameterGroups[i].Parameters[j].ParamValue = ParameterGroups[i].Parameters[j].ToString();
                            }
                        }
                    }
                    // A non-empty DataAccess names an external connection. If that name is missing
                    // from GlobalDictionaryExtConn, values stays null, the old series are kept,
                    // and ReportRefreshed still fires.
                    if (string.IsNullOrEmpty(report.DataAccess) == false)
                    {
                        if (GlobalVars.GlobalDictionaryExtConn.ContainsKey(report.DataAccess))
                        {
                            Entities.ExternalConnectionConfig conn = GlobalVars.GlobalDictionaryExtConn[report.DataAccess];
                            values = ReportDataProvider.GetInstance().ExecuteExternalQuery(GetQuery(), ParameterGroups, conn);
                        }
                    }
                    else
                    {
                        values = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                    }
                }
                else
                {
                    // If the GUID finds no stored report, the parameterless ExecuteQuery overload
                    // is used with GetQuery()'s result.
                    values = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                // A null table leaves both _values and ValuesTable as they were after the last
                // successful refresh.
                if (values != null)
                {
                    // The cast holds because GetValuesFromDataTable builds a List<ChartSeries>.
                    _values = (List<ChartSeries>)GetValuesFromDataTable(values);
                    ValuesTable = values;
                }

                // Raised after every pass through the try block that does not throw, even one that
                // produced no new data.
                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(34680), Language.Translate(34681) + ex.Message);
            }
        }

        /// <summary>
        /// Returns the query object of a freshly loaded report after setting its DataTableName to
        /// "Report", or null when the GUID finds no stored report.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            DynamicReportData report = new DynamicReportProvider<DynamicReportData>().Get(_dynamicReportGuid);
            if (report != null)
            {
                report.Query.DataTableName = "Report";
                return report.Query;
            }
            return null;
        }

        /// <summary>
        /// Builds a single series whose items expose the properties Argument, Value and Serie. The
        /// null checks look at column positions 0 and 1, but the values are read by the configured
        /// member names, so they match only when those columns sit first and second. For example, a
        /// row with a null first column gets an item whose Argument is left unset.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ChartSeries> chartSeries = new List<ChartSeries>();
            try
            {
                ChartSeries chartSerie = new ChartSeries();
                // The series takes its shown name from the first column's name.
                chartSerie.DisplayName = data.Columns[0].ColumnName;
                // These name item properties, not table columns; the chart binds to
                // DynamicChartReportData.Argument and .Value.
                chartSerie.ArgumentDataMember = "Argument";
                chartSerie.ValueDataMember = "Value";
                if (data != null)
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow chartItem = data.Rows[i];
                        DynamicChartReportData item = new DynamicChartReportData();
                        if (chartItem.IsNull(0) == false)
                        {
                            item.Argument = chartItem[ArgumentDataMember];
                        }
                        if (chartItem.IsNull(1) == false)
                        {
                            item.Value = chartItem[ValueDataMember];
                        }
                        // Serie is filled only when a serie member is configured and
                        // IsNullOrNotExists returns false for that row.
                        if (SerieMember != null && !chartItem.IsNullOrNotExists(SerieMember))
                        {
                            item.Serie = chartItem[SerieMember];
                        }
                        chartSerie.Values.Add(item);
                    }
                }
                else
                {
                    return null;
                }

                // Added only after the loop ends. If an exception interrupts the loop, the
                // returned list is empty.
                chartSeries.Add(chartSerie);
            }
            catch (Exception ex)
            {
                // The warning is shown and the method still returns the list, not null.
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(34680), Language.Translate(34681) + ex.Message);
            }
            return chartSeries;
        }

        [JsonIgnore]
        public override List<ChartSeries> Series
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Setting this changes only the GUID; the parameter groups built by SetupParams are not
        /// rebuilt.
        /// </summary>
        public override string DynamicReportGuid
        {
            get
            {
                return _dynamicReportGuid;
            }
            set
            {
                _dynamicReportGuid = value;
            }
        }

        /// <summary>
        /// Groups the stored report's parameters by caption. The caption is the display name of
        /// EntityType when that is set, otherwise of ParameterType, and a group is created the
        /// first time a caption appears. Parameters for which GetReportParameter gives null are
        /// skipped. GetReportParameter is called again to produce the object that is added, so the
        /// object from the null check is discarded.
        /// </summary>
        private void SetupParams()
        {
            DynamicReportData report = new DynamicReportProvider<DynamicReportData>().Get(_dynamicReportGuid);
            if (report != null)
            {
                for (int i = 0; i < report.Parameters.Count; i++)
                {
                    DynamicReportParameter currentParam = report.Parameters[i];
                    if (GetReportParameter(currentParam) == null)
                        continue;
                    if (currentParam.EntityType != null)
                    {
                        // GetClassDisplayName(false) is recomputed in each lambda; the same call
                        // builds the caption for a new group below, so lookups and creation agree.
                        if (ParameterGroups.Any(x => x.Caption == currentParam.EntityType.GetClassDisplayName(false)))
                        {
                            ParameterGroups.FirstOrDefault(x => x.Caption == currentParam.EntityType.GetClassDisplayName(false)).Parameters.Add(GetReportParameter(currentParam));
                        }
                        else
                        {
                            ReportParameterGroup group = new ReportParameterGroup(currentParam.EntityType.GetClassDisplayName(false));
                            group.Parameters = new List<ReportParameter>();
                            group.Parameters.Add(GetReportParameter(currentParam));
                            ParameterGroups.Add(group);
                        }
                    }
                    else
                    {
                        if (ParameterGroups.Any(x => x.Caption == currentParam.ParameterType.GetClassDisplayName(false)))
                        {
                            ParameterGroups.FirstOrDefault(x => x.Caption == currentParam.ParameterType.GetClassDisplayName(false)).Parameters.Add(GetReportParameter(currentParam));
                        }
                        else
                        {
                            ReportParameterGroup group = new ReportParameterGroup(currentParam.ParameterType.GetClassDisplayName(false));
                            group.Parameters = new List<ReportParameter>();
                            group.Parameters.Add(GetReportParameter(currentParam));
                            ParameterGroups.Add(group);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a report parameter to a typed UI parameter. Unlisted type names give null, and the
        /// caller skips such parameters.
        /// </summary>
        private ReportParameter GetReportParameter(DynamicReportParameter param)
        {
            try
            {
                int paramCounter;
                ReportParameter report = null;
                if (param.EntityType != null)
                {
                    // Entity-backed parameters become lookups keyed by the entity type's Name.
                    // Only the three listed names are handled; any other leaves report null.
                    switch (param.EntityType.Name)
                    {
                        case "Entity":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.EntityType.GetClassDisplayName(false));
                            report = new ReportParameterLookup<string, Entities.Entity> { Name = "Customer" + paramCounter.ToString(), Caption = Language.Translate(34682) + paramCounter.ToString(), Value = "0", ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "ItemBE":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.EntityType.GetClassDisplayName(false));
                            report = new ReportParameterLookup<string, Entities.ItemBE> { Name = "Item" + paramCounter.ToString(), Caption = Language.Translate(34683) + paramCounter.ToString(), Value = "0", ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "UserBE":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.EntityType.GetClassDisplayName(false));
                            report = new ReportParameterLookup<int, Entities.UserBE> { Name = "User" + paramCounter.ToString(), Caption = Language.Translate(34684) + paramCounter.ToString(), Value = 0, ParamHolder = param.Name, Dynamic = false };
                            break;
                    }
                }
                else
                {
                    // Plain parameters are chosen by ParameterType.Name. The three integer names
                    // all map to ReportParameter<int>, and both date kinds default to today and
                    // take their Name from the parameter name without "@p_".
                    switch (param.ParameterType.Name)
                    {
                        case "String":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<string> { Name = "String" + paramCounter.ToString(), Caption = Language.Translate(34685) + paramCounter.ToString(), Value = "", ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "Int":
                        case "Int32":
                        case "Int64":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<int> { Name = "Int " + paramCounter.ToString(), Caption = Language.Translate(34686) + paramCounter.ToString(), Value = 0, ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "Date":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<Date> { Name = param.Name.Replace("@p_", ""), Caption = Language.Translate(34687) + paramCounter.ToString(), Value = Date.Today, ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "DateTime":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<DateTime> { Name = param.Name.Replace("@p_", ""), Caption = Language.Translate(34687) + paramCounter.ToString(), Value = DateTime.Today, ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "Decimal":
                        case "decimal":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<decimal> { Name = "Decimal" + paramCounter.ToString(), Caption = Language.Translate(34688) + paramCounter.ToString(), Value = 1.0M, ParamHolder = param.Name, Dynamic = false };
                            break;
                        case "Bool":
                        case "bool":
                        case "Boolean":
                        case "boolean":
                            paramCounter = ParameterGroups.Count(x => x.Caption == param.ParameterType.GetClassDisplayName(false));
                            report = new ReportParameter<bool> { Name = "Bool" + paramCounter.ToString(), Caption = Language.Translate(34689) + paramCounter.ToString(), Value = false, ParamHolder = param.Name, Dynamic = false };
                            break;
                    }
                }
                // Replaces the translated caption built above with the parameter name minus "@p_",
                // so "@p_from" is shown as "from".
                if (report != null)
                    report.Caption = param.Name.Replace("@p_", "");
                return report;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Null settings change nothing. _chartName ends up as ChartTitle, because that assignment
        /// comes after Name. SetupParams is not rerun, so a new GUID here does not rebuild the
        /// parameter groups.
        /// </summary>
        public void SetChartSettings(DynamicChartSettings settings)
        {
            if (settings != null)
            {
                _chartName = settings.Name;
                Animated = settings.Animate;
                _chartName = settings.ChartTitle;
                _showLegend = settings.ShowLegend;
                _showSeriesLabel = settings.ShowLabel;
                _description = settings.Description;
                _addToRibbon = settings.AddToRibbon;
                _diagramType = settings.SelectedDiagram;
                _seriesType = settings.SelectedSeries;
                _argumentDataMember = settings.Argument;
                _valueDataMember = settings.Value;
                _addToRibbon = settings.AddToRibbon;
                _displayName = settings.Argument;
                _dynamicReportGuid = settings.DynamicReportGuid;
            }
        }

        /// <summary>
        /// Casts directly, so any IList that is not a List&lt;ChartSeries&gt; throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ChartSeries>)values;
        }

        /// <summary>
        /// Without _data, as after the parameterless constructor, this returns the string form of
        /// Guid.Empty.
        /// </summary>
        public override string ReportGuid
        {
            get
            {
                if (_data != null)
                {
                    return _data.Guid;
                }
                Guid value = Guid.Empty;
                return value.ToString();
            }
        }
    }
}
