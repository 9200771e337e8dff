/*
 * Stores the list sorting options as one JSON config. Serialize writes the public properties to
 * JSON, and Deserialize copies JSON values back onto this same instance.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// How lists are sorted, kept as one JSON config.
    /// </summary>
    public class SortConfig : IConfig
    {
        public bool SortCustomerKeyIdAsNumber { get; set; }

        #region IConfig Members

        public string Id
        {
            get { return "SortConfig"; }
        }

        /// <summary>
        /// Id is fixed, while SecondaryId is settable and is serialized along with the options.
        /// </summary>
        public string SecondaryId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                // PopulateObject overwrites only the properties present in the JSON, so missing
                // ones keep their current values. A parse error is logged and gives false.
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
