using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{

    /// <summary>
    /// Holds a session date parameter and the rows handed to the widget.
    /// </summary>
    public class DynamicWidgetTableReport : ICloudWidgetDataHolder
    {
        private ReportParameter<Date> _sessionDate = new ReportParameter<Date> { Value = DateTime.Now.Date };

        /// <summary>
        /// Converts between DateTime and the framework Date on each access; the session date starts
        /// as today.
        /// </summary>
        public DateTime SessionDate { get => (DateTime)_sessionDate.Value; set => _sessionDate.Value = (Date)value; }

        public List<Dictionary<string, object>> WidgetValues => _widgetValues;
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
    }
}
