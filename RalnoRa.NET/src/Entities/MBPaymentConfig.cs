/*
 * Stores a single LastUpdate timestamp as JSON through IConfig, under the fixed Id
 * "MBPaymentConfig" and an empty SecondaryId. Deserialize parses into a temporary instance and
 * copies only LastUpdate. It returns false, keeping the current value, when the text cannot be
 * parsed or parses to null.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.Framework;

namespace RalnoRa.Entities
{
    public class MBPaymentConfig : IConfig
    {
        #region Properties

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        public string Id
        {
            get { return "MBPaymentConfig"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        #endregion

        private DateTime _lastUpdate;

        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }

            return "";

        }

        /// <summary>
        /// JSON without a LastUpdate field yields DateTime.MinValue, the default of the temporary's
        /// backing field.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            MBPaymentConfig mbPaymentConfig;
            try
            {
                mbPaymentConfig = JsonConvert.DeserializeObject<MBPaymentConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }


            if (mbPaymentConfig != null)
            {
                LastUpdate = (mbPaymentConfig.LastUpdate);
                return true;
            }

            return false;

        }

    }
}
