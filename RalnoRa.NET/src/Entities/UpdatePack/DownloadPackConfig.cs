using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// Which update packs this installation downloads, by product id, stored as one JSON config under the fixed
    /// Id "DownloadPackConfig". A product that is not listed is downloaded.
    /// </summary>
    public class DownloadPackConfig : IConfig
    {
        public Dictionary<int, bool> ConfiguredPacks { get; set; } = new Dictionary<int, bool>();

        #region IConfig Members

        public string Id
        {
            get { return "DownloadPackConfig"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                var config = JsonConvert.DeserializeObject<DownloadPackConfig>(objectString);
                if (config != null)
                {
                    ConfiguredPacks = config.ConfiguredPacks ?? new Dictionary<int, bool>();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
