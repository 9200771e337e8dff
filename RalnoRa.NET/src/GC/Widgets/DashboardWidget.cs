using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// A widget placed on a cloud dashboard. Stored through ConfigProvider under the fixed config id
    /// "DashboardWidget", one entry per widget id. WidgetTypeName names the registered cloud widget
    /// factory; ReportId names the report of the generic table and chart widgets.
    /// </summary>
    public class DashboardWidget : IConfig
    {
        public const string IConfigId = "DashboardWidget";

        public string Id { get; set; }
        public string WidgetTypeName { get; set; }
        public WidgetLayout Layout { get; set; }
        public string ReportId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Parameter name to its configured value; a function value names a DateTimeFunctions
        /// member that is resolved to a date when the widget is built.
        /// </summary>
        public Dictionary<string, DashboardWidgetParameter> ParametersConfig { get; set; }
        public Dictionary<string, string> ParametersValues { get; set; }

        string IConfig.Id => IConfigId;

        string IConfig.SecondaryId => Id;

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var loaded = JsonConvert.DeserializeObject<DashboardWidget>(objectString);
                if (loaded == null)
                    return false;

                Id = loaded.Id;
                WidgetTypeName = loaded.WidgetTypeName;
                Layout = loaded.Layout;
                ReportId = loaded.ReportId;
                Description = loaded.Description;
                ParametersConfig = loaded.ParametersConfig;
                ParametersValues = loaded.ParametersValues;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A configured parameter value: a literal, or (IsFunction) the name of a date function.
    /// </summary>
    public class DashboardWidgetParameter
    {
        public bool IsFunction { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Place of a widget on the dashboard grid and the cells it spans.
    /// </summary>
    public class WidgetLayout
    {
        public int Colspan { get; set; }
        public int Rowspan { get; set; }
        public WidgetPosition Position { get; set; }
    }

    /// <summary>
    /// Grid cell of a widget; rows and columns count from 1 (0, 0 means not placed).
    /// </summary>
    public class WidgetPosition
    {
        public WidgetPosition()
        {
        }

        public WidgetPosition(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; set; }
        public int Column { get; set; }
    }
}
