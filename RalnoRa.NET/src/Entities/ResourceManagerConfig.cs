/*
 * Stores one version number as a JSON config under the fixed Id "ResourceManagerConfig". Serialize
 * writes every public property, Id and SecondaryId included, and Deserialize fills the same
 * instance back.
 */
namespace RalnoRa.Entities
{
    using System;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// Which version of the resource store the database holds, kept as one JSON config.
    /// </summary>
    public class ResourceManagerConfig : IConfig
    {
        public int ResourceManagerVersion { get; set; }

        #region IConfig Members

        public string Id
        {
            get { return "ResourceManagerConfig"; }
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
                // Fills this instance in place, so properties absent from the JSON keep their
                // current values.
                JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception ex)
            {
                // Malformed JSON is logged and reported as false rather than thrown.
                Log.Write(ex);
                return false;
            }
        }

        #endregion
    }
}
