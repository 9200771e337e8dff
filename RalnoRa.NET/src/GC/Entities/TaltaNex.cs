using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The shop's cloud account, stored through ConfigProvider under the fixed config id "TaltaNex":
    /// the account (the licence number) and its password, the store name and id the cloud gave it,
    /// the main store's password and the time of day the cloud takes accumulated totals.
    /// </summary>
    public class TaltaNex : IConfig
    {
        public const string IConfigId = "TaltaNex";

        public string Account { get; set; }
        public string Pass { get; set; }
        public string Store { get; set; }
        public int StoreId { get; set; }
        public string MainStorePass { get; set; }
        /// <summary>
        /// Stored as UTC; only its time of day is read.
        /// </summary>
        public DateTime AccumulatedSyncTime { get; set; }

        string IConfig.Id => IConfigId;

        string IConfig.SecondaryId => string.Empty;

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the stored values into this instance; false on malformed text.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var loaded = JsonConvert.DeserializeObject<TaltaNex>(objectString);
                if (loaded == null)
                    return false;

                Account = loaded.Account;
                Pass = loaded.Pass;
                Store = loaded.Store;
                StoreId = loaded.StoreId;
                MainStorePass = loaded.MainStorePass;
                AccumulatedSyncTime = loaded.AccumulatedSyncTime;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
