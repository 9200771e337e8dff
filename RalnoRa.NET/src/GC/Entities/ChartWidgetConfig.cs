using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of a chart widget on the desktop dashboard, stored as JSON through IConfig.
    /// </summary>
    public class ChartWidgetConfig : IConfigExtended
    {
        public Guid Id { get; set; } = Guid.Empty;
        public PermissionTypes PermissionType { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Milliseconds between refreshes; 0 means the 30-minute default.
        /// </summary>
        public int RefreshRate { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Kind of chart widget (a WidgetTypeId value).
        /// </summary>
        public int ChartType { get; set; }
        /// <summary>
        /// Index into the chart palettes.
        /// </summary>
        public int ChartPalette { get; set; }
        public bool ShowLegend { get; set; } = true;
        public bool ShowValues { get; set; }

        /// <summary>
        /// Tells apart widgets that share the constant IConfig.Id.
        /// </summary>
        public string SecondaryId => Id.ToString();

        string IConfig.Id => "ChartWidgetConfig";

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            ChartWidgetConfig loaded;
            try
            {
                loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<ChartWidgetConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            if (loaded == null)
                return false;

            Id = loaded.Id;
            PermissionType = loaded.PermissionType;
            UserId = loaded.UserId;
            RefreshRate = loaded.RefreshRate;
            Description = loaded.Description;
            ChartType = loaded.ChartType;
            ChartPalette = loaded.ChartPalette;
            ShowLegend = loaded.ShowLegend;
            ShowValues = loaded.ShowValues;
            return true;
        }
    }
}
