using System;
using System.Drawing;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The company's own details, kept as one Config row (Id COMPANYINFO); the details beyond the
    /// logo are extra fields in the custom values. Logo is the picture of LogoId, read apart.
    /// </summary>
    public class CompanyInfo : ExtendableObject, IConfig
    {
        public Guid LogoId { get; set; }

        [JsonIgnore]
        public Bitmap Logo { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return "COMPANYINFO"; }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            get { return string.Empty; }
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies LogoId and the custom values of the JSON; false when the text is not valid.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var stored = JsonConvert.DeserializeObject<CompanyInfo>(objectString);
                if (stored == null)
                    return false;
                LogoId = stored.LogoId;
                CustomValues = stored.CustomValues;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
