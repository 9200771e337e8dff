/*
 * Stores a list of plugin entries, each with a key, a bool value and a signature, together with a
 * secondary id taken from the terminal number. The settings round-trip as JSON with
 * Newtonsoft.Json, and Deserialize replaces the list with the one parsed from the input.
 */
using System;
using System.Collections.Generic;


namespace RalnoRa.Entities
{
    public class PluginIdentifier
    {
        public string Key { get; set; }
        public bool Value { get; set; }
        public string Signature { get; set; }
    }

    public class PluginManagerConfig : IConfig
    {
        public string Id
        {
            get
            {
                return "PLUGINMANAGER";
            }
        }

        public string SecondaryId
        {
            get
            {
                // Unlike the fixed Id, this reads IniFile.Terminal on every access, so the value
                // follows the terminal setting at the time it is read.
                return RalnoRa.Utils.IniFile.Terminal.ToString();
            }
        }

        public List<PluginIdentifier> PluginList { get; set; }

        public PluginManagerConfig()
        {
            PluginList = new List<PluginIdentifier>();
        }

        #region IConfig Members

        public string Serialize()
        {
            return this != null ? Newtonsoft.Json.JsonConvert.SerializeObject(this) : "";
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                PluginManagerConfig p = Newtonsoft.Json.JsonConvert.DeserializeObject<PluginManagerConfig>(objectString);
                if (p != null)
                {
                    // Takes the parsed list by reference, replacing the existing entries rather
                    // than merging them.
                    PluginList = p.PluginList;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        #endregion
    }
}
