using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of a report widget whose report takes parameters, stored as JSON through IConfig.
    /// </summary>
    public class ReportWithParamWidgetConfig : IConfigExtended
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
        /// Tells apart widgets that share the constant IConfig.Id.
        /// </summary>
        public string SecondaryId => Id.ToString();

        string IConfig.Id => "ReportWithParamWidgetConfig";

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            ReportWithParamWidgetConfig loaded;
            try
            {
                loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<ReportWithParamWidgetConfig>(objectString);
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
            return true;
        }
    }
}
