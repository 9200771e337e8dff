using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Treasury settings stored as one JSON config under the fixed Id "XConfigTreasury" with an
    /// empty SecondaryId: the account headings that sales and purchase documents are booked under
    /// when they belong to no business account.
    /// </summary>
    public class XConfigTreasury : IConfig
    {
        #region Properties

        public int DocumentsSellHeading { get; set; }

        public int DocumentsBuyHeading { get; set; }

        #endregion

        #region IConfig Members

        public string Id
        {
            get { return "XConfigTreasury"; }
        }

        public string SecondaryId
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns false when the JSON cannot be parsed or parses to null; the headings are then
        /// left as they were.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            XConfigTreasury config;
            try
            {
                config = JsonConvert.DeserializeObject<XConfigTreasury>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (config != null)
            {
                this.DocumentsSellHeading = config.DocumentsSellHeading;
                this.DocumentsBuyHeading = config.DocumentsBuyHeading;
                return true;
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
