using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// A dashboard of the cloud viewer: a grid of Columns columns holding Widgets. Stored through
    /// ConfigProvider under the fixed config id "CloudDashboard", one entry per owner (user id;
    /// owner 0 is the shop's default dashboard). Only the widget ids are stored with it; the
    /// widgets are stored on their own.
    /// </summary>
    public class CloudDashboard : IConfig
    {
        public const string IConfigId = "CloudDashboard";

        public string Id { get; set; }
        public string Name { get; set; }
        public int Columns { get; set; }
        public int OwnerId { get; set; }
        public string OwnerName { get; set; }
        public List<string> WidgetsIds { get; set; } = new List<string>();

        [JsonIgnore]
        public List<DashboardWidget> Widgets { get; set; }

        string IConfig.Id => IConfigId;

        string IConfig.SecondaryId => OwnerId.ToString();

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text. Widgets are left
        /// as they are.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var loaded = JsonConvert.DeserializeObject<CloudDashboard>(objectString);
                if (loaded == null)
                    return false;

                Id = loaded.Id;
                Name = loaded.Name;
                Columns = loaded.Columns;
                OwnerId = loaded.OwnerId;
                OwnerName = loaded.OwnerName;
                WidgetsIds = loaded.WidgetsIds ?? new List<string>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
