namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// The link with the Sage database, kept as one JSON config: when it was last synchronised
    /// and which Sage taxable group each tax of this program maps to.
    /// </summary>
    public class SageConfigBE : IConfig
    {
        public SageConfigBE()
        {
            XDToSageTaxes = new Dictionary<int, int>();
        }

        public DateTime LastSync { get; set; }
        public Dictionary<int, int> XDToSageTaxes { get; set; }

        #region IConfig Members

        public string Id
        {
            get { return "SageConfigBE"; }
        }

        public string SecondaryId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        #endregion
    }
}
