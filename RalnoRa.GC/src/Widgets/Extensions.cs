/*
 * Extension helpers that turn a data row or any object into a name-to-value dictionary, and that
 * fill a widget's parameter values from its dashboard configuration. FillWidgetParamValues reads
 * the ParametersConfig entries and turns each date-function entry into a date through
 * ReportUtils.GetDate and the matching report parameter. It stores the resulting text values in
 * widgetConfig.ParametersValues and then copies them into the widget's own ParametersValues.
 */
using System;
using System.Data;
using System.Collections.Generic;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Model;
using System.Linq;
using System.Reflection;
using DateTimeFunctions = RalnoRa.GC.Reports.Model.DateTimeFunctions;

namespace RalnoRa.GC.Widgets
{
	static class Extensions
	{

		/// <summary>
		/// Makes one entry per column, keyed by ColumnName and holding the raw cell value, so an
		/// empty cell comes through as DBNull.Value rather than null.
		/// </summary>
		public static Dictionary<string, object> ToDictionary(this DataRow dr)
		{
			var dictionary = new Dictionary<string, object>();
			for (int i = 0; i < dr.Table.Columns.Count; i++)
			{
				dictionary.Add(dr.Table.Columns[i].ColumnName, dr[i]);
			}
			return dictionary;
        }

        /// <summary>
        /// Reads the public properties of the runtime type, so a derived object also contributes
        /// the properties its base type lacks.
        /// </summary>
        public static Dictionary<string, object> ToDictionary(this object obj)
        {
            var dictionary = new Dictionary<string, object>();
            foreach (var item in obj.GetType().GetProperties())
            {
                dictionary.Add(item.Name, item.GetValue(obj, null));
            }

            return dictionary;
        }

        /// <summary>
        /// Rebuilds widgetConfig.ParametersValues from ParametersConfig and then mirrors it into
        /// cloudWidget.ParametersValues. Function entries are resolved to a date through
        /// ReportUtils.GetDate; other entries are copied as they are. Nothing happens when
        /// widgetConfig or its ParametersConfig is null. isMiddleWare names the widget variant the
        /// factory built; the fill reads no database in either variant, so it changes nothing here.
        /// </summary>
        public static void FillWidgetParamValues(this CloudWidgetBase cloudWidget, DashboardWidget widgetConfig, bool all = false, bool isMiddleWare = false)
        {
            // With all set, entries follow the report's parameter order and keep only names found
            // in ParametersConfig. Without it, entries follow ParametersConfig, and plain values
            // are kept even when the report has no parameter of that name.
            if (widgetConfig != null && widgetConfig.ParametersConfig != null)
            {
                if (all)
                {
                    if (cloudWidget != null && cloudWidget.Report != null)
                    {
                        var report = cloudWidget.Report;
                        widgetConfig.ParametersValues = new Dictionary<string, string>();
                        
                        foreach (var group in report.ParameterGroups)
                        {
                            if (group.Parameters != null)
                            {
                                foreach (var param in group.Parameters)
                                {
                                    if (!string.IsNullOrEmpty(param.Name) && widgetConfig.ParametersConfig.ContainsKey(param.Name))
                                    {
                                        if (widgetConfig.ParametersConfig[param.Name].IsFunction)
                                        {
                                            // Enum.IsDefined on a string matches member names
                                            // exactly. A name that differs only in case, or a
                                            // numeric string, therefore leaves function at None,
                                            // and GetDate(None) is still applied.
                                            DateTimeFunctions function = DateTimeFunctions.None;
                                            if (Enum.IsDefined(typeof(DateTimeFunctions), widgetConfig.ParametersConfig[param.Name].Value))
                                            {
                                                Enum.TryParse<DateTimeFunctions>(widgetConfig.ParametersConfig[param.Name].Value, out function);
                                            }
                                            param.SetParameterValue(ReportUtils.GetDate(function));
                                            // The stored text is the parameter's ParamValue after
                                            // SetParameterValue, so its format comes from the
                                            // report parameter rather than directly from the date.
                                            widgetConfig.ParametersValues.Add(param.Name, param.ParamValue);
                                        }
                                        else
                                        {
                                            widgetConfig.ParametersValues.Add(param.Name, widgetConfig.ParametersConfig[param.Name].Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    widgetConfig.ParametersValues = new Dictionary<string, string>();
                    // The name-to-parameter map is built at most once, and only when the first
                    // function entry appears. A configuration with only plain values never touches
                    // the report.
                    Dictionary<string, ReportParameter> reportParameters = null;
                    foreach (var paramValue in widgetConfig.ParametersConfig)
                    {
                        if (paramValue.Value.IsFunction)
                        {
                            if (reportParameters == null && cloudWidget.Report != null && cloudWidget.Report.ParameterGroups != null && cloudWidget.Report.ParameterGroups.Count > 0)
                            {
                                reportParameters = new Dictionary<string, ReportParameter>();
                                foreach (var group in cloudWidget.Report.ParameterGroups)
                                {
                                    if (group.Parameters != null)
                                    {
                                        foreach (var param in group.Parameters)
                                        {
                                            if (!string.IsNullOrEmpty(param.Name))
                                            {
                                                reportParameters.Add(param.Name, param);
                                            }
                                        }
                                    }
                                }
                            }

                            // A function entry with no matching report parameter is dropped.
                            // Example: ParametersConfig {From: function, Shop: "3"} on a report
                            // without parameter groups gives ParametersValues {Shop: "3"}.
                            if (reportParameters != null && reportParameters.ContainsKey(paramValue.Key))
                            {
                                DateTimeFunctions function = DateTimeFunctions.None;
                                if (Enum.IsDefined(typeof(DateTimeFunctions), paramValue.Value.Value))
                                {
                                    Enum.TryParse<DateTimeFunctions>(paramValue.Value.Value, out function);
                                }
                                reportParameters[paramValue.Key].SetParameterValue(ReportUtils.GetDate(function));
                                widgetConfig.ParametersValues.Add(paramValue.Key, reportParameters[paramValue.Key].ParamValue);
                            }
                        }
                        else
                        {
                            widgetConfig.ParametersValues.Add(paramValue.Key, paramValue.Value.Value);
                        }
                    }
                }                
                // The widget's dictionary is cleared and refilled instead of being replaced, so
                // anything holding that dictionary instance sees the new values.
                cloudWidget.ParametersValues.Clear();
                if (widgetConfig.ParametersValues != null && widgetConfig.ParametersValues.Count > 0)
                {
                    widgetConfig.ParametersValues.ToList().ForEach(x =>
                    {
                        cloudWidget.ParametersValues.Add(x.Key, x.Value);
                    });
                }
            }
        }
    }
}
