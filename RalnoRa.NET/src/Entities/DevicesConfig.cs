/*
 * Stores the list of authenticated devices as a configuration object with the fixed Id
 * DEVICESCONFIG and an empty SecondaryId. It writes itself out as JSON with Json.NET and reloads
 * its device list from that JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using RalnoRa.Entities.DeviceAuth;

namespace RalnoRa.Entities
{
    public class DevicesConfig : IConfig
    {
        private List<DeviceAuthentication> _devices;
        public DevicesConfig()
        {
            _devices = new List<DeviceAuthentication>();
        }

        public string Id => "DEVICESCONFIG";

        public string SecondaryId => "";

        public List<DeviceAuthentication> Devices
        {
            get { return _devices; }
            set { _devices = value; }
        }

        /// <summary>
        /// Parses into a separate instance and copies only Devices back, so malformed JSON or a
        /// literal null returns false and leaves the current list untouched.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            DevicesConfig devConf;
            try
            {
                devConf = JsonConvert.DeserializeObject<DevicesConfig>(objectString);
            }
            catch(Exception)
            {
                return false;
            }
            
            if (devConf != null)
            {
                Devices = devConf.Devices;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Id and SecondaryId are written too, but they have no setters, so Deserialize skips them
        /// when it reads the text back.
        /// </summary>
        public string Serialize()
        {
            return this is null ? "" : JsonConvert.SerializeObject(this);
        }
    }
}
