using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities.TaxFree
{
    /// <summary>
    /// The settings of a tax-free refund provider; each provider keeps its own under its own Id.
    /// </summary>
    public abstract class TaxFreeSettings : IConfig
    {
        [JsonIgnore]
        public abstract string Id { get; }

        [JsonIgnore]
        public virtual string SecondaryId => "";

        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the values of the JSON onto this instance; false when the text is not valid JSON.
        /// </summary>
        public virtual bool Deserialize(string objectString)
        {
            if (string.IsNullOrEmpty(objectString))
                return false;
            try
            {
                JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
