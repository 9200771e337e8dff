/*
 * Holds the consent question texts, keyed by integer, as one configuration record that is read and
 * written as JSON through the IConfig members. Those members are implemented explicitly, so they
 * are reachable only through an IConfig reference. The DataSyncProvider attribute names
 * EntityConsentmentQuestionSynchronizer as the synchronizer type for this record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.DataSync.Syncers;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(EntityConsentmentQuestionSynchronizer))]
    public class EntityConsentmentQuestion : IConfig
    {
        /// <summary>
        /// Starts empty, so a fresh instance serializes an empty question map.
        /// </summary>
        private Dictionary<int, string> _questions = new Dictionary<int, string>();

        public Dictionary<int,string> Questions { get => _questions; set => _questions = value; }

        #region Implementation of IConfig

        [JsonIgnore]
        string IConfig.Id => "ENTITYCONSENTMENTQUESTIONS";

        [JsonIgnore]
        string IConfig.SecondaryId => "";

        bool IConfig.Deserialize(string objectString)
        {
            try
            {
                // Parses into a separate instance and then takes only its dictionary, so a failed
                // parse leaves the current questions in place.
                var config = JsonConvert.DeserializeObject<EntityConsentmentQuestion>(objectString);
                if (config != null)
                {
                    _questions = config.Questions;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Parse errors are logged and reported as false rather than thrown.
                Log.Write(ex);
                return false;
            }
        }

        string IConfig.Serialize()
        {
            try
            {
                return JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // On a serialization error the exception is logged and an empty string is
                // returned.
                return "";
            }
        }

        #endregion
    }
}
