namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Connection to the cash machine and where its second screen is shown.
    /// </summary>
    public class CashlogyConfig : IConfig
    {
        [Newtonsoft.Json.JsonIgnore]
        public string Id => "CASHLOGYCONFIG";

        [Newtonsoft.Json.JsonIgnore]
        public string SecondaryId => "";

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values onto this instance; false when the text is not valid.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                if (string.IsNullOrEmpty(objectString))
                    return false;
                Newtonsoft.Json.JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string IP { get; set; }
        public int Port { get; set; }
        public string ConnectorPath { get; set; }
        public bool ShowSecondScreen { get; set; }
        public int SecondScreenStartX { get; set; }
        public int SecondScreenStartY { get; set; }
        public int SecondScreenWidth { get; set; }
        public int SecondScreenHeight { get; set; }
    }
}
