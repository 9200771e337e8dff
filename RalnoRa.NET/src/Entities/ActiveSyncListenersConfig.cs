using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The terminals that listen for LAN sync on a port other than the default, kept in Config so
    /// that the others can find them.
    /// </summary>
    public class ActiveSyncListenersConfig : IConfig
    {
        public ActiveSyncListenersConfig()
        {
            ActiveListeners = new List<SyncListener>();
        }

        public List<SyncListener> ActiveListeners { get; set; }

        [JsonIgnore]
        public string Id => "ACTIVESYNCLISTENERS";

        [JsonIgnore]
        public string SecondaryId => "";

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// False on text that is not this configuration; the list is then left as it was.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var stored = JsonConvert.DeserializeObject<ActiveSyncListenersConfig>(objectString);
                if (stored == null)
                    return false;
                ActiveListeners = stored.ActiveListeners ?? new List<SyncListener>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
