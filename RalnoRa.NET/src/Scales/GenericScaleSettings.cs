using Newtonsoft.Json;
using System;
using RalnoRa.Entities;

namespace RalnoRa.Scales {
    /// <summary>
    /// This class is used to store the settings of a given generic scale. Allows multiple scales from the same company, without having to reconfigure it each time.
    /// </summary>
    public class GenericScaleSettings : IConfig {

        public string IdDriver { get; set; }
        public Guid ScaleGuid { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// Settings are keyed by driver id (Id) and scale guid (SecondaryId), so one driver can
        /// hold settings for several scales.
        /// </summary>
        public string Id {
            get {
                return IdDriver;
            }
        }

        public string SecondaryId {
            get {
                return ScaleGuid.ToString();
            }
        }

        /// <summary>
        /// Copies the parsed fields into this instance and returns true. Returns false and leaves
        /// this instance unchanged when the text is not valid JSON or parses to null, as "null"
        /// does.
        /// </summary>
        public bool Deserialize(string objectString) {
            GenericScaleSettings config;

            try {
                config = JsonConvert.DeserializeObject<GenericScaleSettings>(objectString);
            } catch (Exception) {
                return false;
            }

            if (config != null) {
                this.IdDriver = config.IdDriver;
                ScaleGuid = config.ScaleGuid;
                Data = config.Data;
                return true;
            }

            return false;
        }

        public string Serialize() {
            if (this != null) {
                return JsonConvert.SerializeObject(this);
            }

            return "";
        }
    }
}
