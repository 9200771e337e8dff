using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Whether a forced cloud sync of a date range may send the entities at once (Valid); when
    /// not, they are only marked and go with the next regular sync.
    /// </summary>
    public class CloudSyncFiniteConfig : IConfig
    {
        public bool Valid { get; set; }

        [JsonIgnore]
        public string Id => "CLOUDSYNCFINITE";

        [JsonIgnore]
        public string SecondaryId => "";

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                var stored = JsonConvert.DeserializeObject<CloudSyncFiniteConfig>(objectString);
                if (stored == null)
                    return false;
                Valid = stored.Valid;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
