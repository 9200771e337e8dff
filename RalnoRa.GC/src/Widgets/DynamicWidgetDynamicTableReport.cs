/*
 * Holds a session date, starting as today's date, and a list of widget rows that starts empty;
 * nothing in this class adds rows to it.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// A date and value holder only; the session date starts as today.
    /// </summary>
    public class DynamicWidgetDynamicTableReport : ICloudWidgetDataHolder
    {
        private ReportParameter<Framework.Date> _sessionDate = new ReportParameter<Framework.Date> { Value = (Framework.Date)DateTime.Now.Date };

        public DateTime SessionDate
        {
            get { return (DateTime)_sessionDate.Value; }
            set { _sessionDate.Value = (Framework.Date)value; }
        }

        /// <summary>
        /// WidgetValues returns this same list object, so rows a caller adds to it land in this
        /// holder.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        public List<Dictionary<string, object>> WidgetValues => this._widgetValues;
    }
}
