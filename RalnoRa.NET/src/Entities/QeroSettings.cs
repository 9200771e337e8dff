namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Access to the loyalty service: its address, the keys and the store name, kept in the Config
    /// table and loaded by the start into GlobalVars.GlobalQeroSettings.
    /// </summary>
    public class QeroSettings : IConfig
    {
        public string Id => "QeroSettings";
        public string SecondaryId => null;

        public string ApiUrl { get; set; }
        public string QeroApiKey { get; set; }
        public string ExternalApiKey { get; set; }
        public string StoreName { get; set; }

        public bool Deserialize(string objectString)
        {
            try
            {
                JsonConvert.PopulateObject(objectString, this);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
