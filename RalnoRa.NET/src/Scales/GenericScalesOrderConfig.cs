/*
 * Holds the ordered list of scale driver configurations and converts it to and from JSON through
 * IConfig. Id is a fixed text and SecondaryId is the terminal number from IniFile. Deserialize
 * parses into a temporary copy and takes only its Scales list, so the current list stays as it is
 * when parsing fails.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Scales {
    public class GenericScalesOrderConfig : IConfig {

        List<ScaleDriverConfig> _scales;
        public GenericScalesOrderConfig() { }

        public List<ScaleDriverConfig> Scales {
            get { return _scales; }
            set { _scales = value; }
        }


        public string Id {
            get {
                return "GenericScalesOrderConfig";
            }
        }

        public string SecondaryId {
            get {
                return IniFile.Terminal.ToString();
            }
        }


        public string Serialize() {
            if (this != null) {
                return JsonConvert.SerializeObject(this);
            }

            return "";
        }

        public bool Deserialize(string objectString) {
            GenericScalesOrderConfig config;

            try {
                config = JsonConvert.DeserializeObject<GenericScalesOrderConfig>(objectString);
            } catch (Exception) {
                return false;
            }

            // JSON text "null" parses to a null config and returns false without touching _scales,
            // while an object with no Scales member sets _scales to null.
            if (config != null) {
                this._scales = config.Scales;
                return true;
            }

            return false;
        }
    }
}
