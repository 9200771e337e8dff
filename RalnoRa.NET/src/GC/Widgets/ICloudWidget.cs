/*
 * A widget's parameters are defined by ParametersConfiguration and held as strings in
 * ParametersValues; its data comes as a list of row dictionaries in Values, described by the
 * nested ValuesConfiguration lists.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;

namespace RalnoRa.GC.Widgets
{
    public interface ICloudWidget
    {
        string Name { get; }
        WidgetTypeId Type { get; }
        IWidgetConfiguration Configuration { get; }
        List<WidgetParameterConfiguration> ParametersConfiguration { get; }
        Dictionary<string, string> ParametersValues { get; }
        List<List<IWidgetValueConfiguration>> ValuesConfiguration { get; }
        List<Dictionary<string, object>> Values { get; }
        Dictionary<string, object> CustomProperties { get; }
        /// <summary>
        /// SetParameters and Refresh are the only methods; every property in this interface is
        /// get-only.
        /// </summary>
        void SetParameters(Dictionary<string, string> parameters);
        void Refresh();
    }

    public interface ICloudWidgetFactory
    {
        ICloudWidget CreateWidgetData(DashboardWidget dashboardWidget = null);
    }
}
