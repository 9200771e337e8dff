/*
 * Keeps connection and synchronisation settings and round-trips them as JSON via Newtonsoft.Json:
 * database server, name and credentials, a general client number, the last sync time, an interval,
 * active and customers-updated flags, and an int-to-int series map. Deserialize copies the values
 * of a parsed instance onto this one.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PHCConfig : IConfig
    {
        public string Id
        {
            get
            {
                return "PHCCONFIG";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public Dictionary<int,int> XDToPHCSeries { get; set; }

        public string DbUser { get; set; }

        public string DbPassword { get; set; }

        public string DbName { get; set; }

        public string DbServer { get; set; }

        public int PHCGeneralClient { get; set; }

        public DateTime LastSync { get; set; }

        public int SyncInterval { get; set; }

        public bool Active { get; set; }

        public bool CustomersUpdated{get; set;}


        /// <summary>
        /// Starting with an empty dictionary means a newly built instance never exposes a null
        /// XDToPHCSeries.
        /// </summary>
        public PHCConfig()
        {
            XDToPHCSeries = new Dictionary<int, int>();
        }

        #region IConfig Members

        public string Serialize()
        {
            return this != null ? Newtonsoft.Json.JsonConvert.SerializeObject(this) : "";
        }

        /// <summary>
        /// Every property except Id and SecondaryId is copied. Parse errors and a null result
        /// return false before anything is assigned.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                PHCConfig p = Newtonsoft.Json.JsonConvert.DeserializeObject<PHCConfig>(objectString);
                if (p != null)
                {
                    DbName = p.DbName;
                    DbPassword = p.DbPassword;
                    DbServer = p.DbServer;
                    DbUser = p.DbUser;
                    LastSync = p.LastSync;
                    PHCGeneralClient = p.PHCGeneralClient;
                    // The map is taken by reference from the parsed instance, so it replaces the
                    // existing dictionary rather than merging into it.
                    XDToPHCSeries = p.XDToPHCSeries;
                    SyncInterval = p.SyncInterval;
                    Active = p.Active;
                    CustomersUpdated = p.CustomersUpdated;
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
