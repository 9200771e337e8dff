/*
 * Exposes a stored dynamic report as a dashboard table widget. The constructor loads the report by
 * its guid and turns its visible parameters into widget parameter settings. Every property then
 * reads that loaded report on each access, so nothing is cached between calls. Values yields one
 * dictionary per data row. ValuesConfiguration yields one column description per report column,
 * with data kinds chosen by the private mapping helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    [ClassTranslation(40519)] //Dynamic table
    public class DynamicWidgetDynamicTable : CloudWidgetBase
    {
        /// <summary>
        /// Name given by the creator; when non-empty it overrides the report title.
        /// </summary>
        private string _name;

        private DynamicReport _report;
        private DynamicWidgetDynamicTableReport _widgetReport = new DynamicWidgetDynamicTableReport();

        public DynamicWidgetDynamicTable(Guid reportGuid, string name)
        {
            _name = name;

            // The provider looks the report up by the guid's default string form; a null result
            // leaves _report unset.
            var reportProvider = new DynamicReportProvider<DynamicReportData>();
            var report = reportProvider.Get(reportGuid.ToString());
            if (report != null)
                _report = new DynamicReport(report);

            List<WidgetParameterConfiguration> parametersConfiguration = new List<WidgetParameterConfiguration>();

            // When the provider found no report, the widget is built without parameters.
            if (_report != null)
            foreach (ReportParameterGroup parameterGroup in _report.ParameterGroups)
            {
                foreach (ReportParameter widgetParameter in parameterGroup.Parameters)
                {
                    // Hidden parameters get no widget setting at all, so the widget cannot show or
                    // edit them.
                    if (widgetParameter.IsVisible)
                    {
                        // Every parameter is offered as an enabled, editable, visible String with
                        // no option list, whatever its own type.
                        parametersConfiguration.Add(new WidgetParameterConfiguration
                        {
                            Name = widgetParameter.Name,
                            DataType = WidgetValueDataKind.String,
                            DisplayName = widgetParameter.Caption,
                            IsEnabled = true,
                            IsReadonly = false,
                            IsVisible = true,
                            Options = new Dictionary<string, string>(),
                            OptionsKind = WidgetParameterConfigurationOptionsKind.Default,
                        });
                    }
                }
            }

            this.ParametersConfiguration = parametersConfiguration;
        }

        public override ReportBase Report => _report;

        public override string Name
        {
            get
            {
                // Order of choice: the name from the constructor, then the report title, then the
                // translated text with the same id as the class attribute.
                if (!string.IsNullOrEmpty(_name))
                    return _name;
                if (_report == null)
                    return Language.Translate(40519);
                else
                    return _report.Title;
            }
        }

        public override RalnoRa.Framework.WidgetTypeId Type => RalnoRa.Framework.WidgetTypeId.Table;

        /// <summary>
        /// A new configuration object is built on each read, so changes to the report's parameters
        /// show up on the next access.
        /// </summary>
        public override IWidgetConfiguration Configuration => new WidgetConfiguration()
        {
            ShowLabel = true,
            SupportsConfig = _report.ParameterGroups != null ? _report.ParameterGroups.Any(x => x.Parameters.Any(p => !p.Name.Equals(SESSIONDATE, StringComparison.CurrentCultureIgnoreCase))) : false,
            SupportsRefresh = true
        };

        public override List<Dictionary<string, object>> Values
        {
            get
            {
                List<Dictionary<string, object>> values = new List<Dictionary<string, object>>();

                if (_report.ValuesTable != null)
                {
                    foreach (var row in _report.ValuesTable.Rows)
                    {
                        var item = new Dictionary<string, object>();

                        // Columns come from the report's field list and are read from the row by
                        // name; only visible fields are copied.
                        foreach (var column in _report.Data.Fields)
                        {
                            string fieldName = column.Name;
                            if (column.IsVisible)
                            {
                                // A repeated field name keeps its first value, e.g. fields A,
                                // hidden B, A give {A: row["A"]}.
                                if (!item.ContainsKey(fieldName))
                                    item.Add(fieldName, (row as System.Data.DataRow)[column.Name]);
                            }

                        }

                        values.Add(item);
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Returns a single inner list with one entry per report column, in column order.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                List<List<IWidgetValueConfiguration>> valuesConfiguration = new List<List<IWidgetValueConfiguration>>();

                List<IWidgetValueConfiguration> mainValues = new List<IWidgetValueConfiguration>();
                foreach (var widgetColumn in _report.Columns)
                {
                    // Fields are matched to columns by name, ignoring case under invariant
                    // culture; a column with no match gets a null field here.
                    var dynamicField = _report.Data.Fields.FirstOrDefault(x => x.Name.Equals(widgetColumn.FieldName, StringComparison.InvariantCultureIgnoreCase));
                    mainValues.Add(new WidgetValueConfiguration
                    {
                        DataFormat = "",
                        DataType = WidgetValueDataKindFromDynamicReportField(dynamicField),
                        DisplayName = widgetColumn.FieldCaption,
                        DisplayType = WidgetValueDisplayKind.Text,
                        Name = widgetColumn.FieldName,
                        ShowEmpty = false,
                        Sortable = false
                    });
                }
                valuesConfiguration.Add(mainValues);

                return valuesConfiguration;
            }
        }

        private WidgetValueDataKind WidgetValueDataKindFromDynamicReportField(DynamicReportField reportField)
        {
            // Called with null when no field matched; that falls back to String.
            if (reportField == null)
                return WidgetValueDataKind.String;
            // The numeric check runs first, so any type IsNumeric accepts, fractional or not, is
            // reported as Integer.
            if (reportField.FieldType.IsNumeric())
                return WidgetValueDataKind.Integer;
            if (reportField.FieldType == typeof(DateTime))
                return WidgetValueDataKind.DateAndTime;
            if (reportField.FieldType == typeof(global::RalnoRa.Framework.Date))
                return WidgetValueDataKind.Date;
            return WidgetValueDataKind.String;
        }
    }
}
