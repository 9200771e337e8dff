/*
 * Holds the PrestaShop connection and sync options as an IConfig stored as JSON text. Its record
 * is keyed by Id, the IOnlineShopClient type name, and by SecondaryId, this class's own name.
 * Serialize writes every public instance property except CanUpdate, including the read-only Id and
 * SecondaryId. Deserialize parses into a temporary instance and copies its values onto this one,
 * so code holding this object sees the loaded settings. Clone gives an independent copy, and
 * IsEqual compares stored values.
 */
using RalnoRa.Entities;
using RalnoRa.Plugins;

namespace RalnoRa.Business.Prestashop
{
    class PrestashopSettings: IConfig
    {
        public string WebsiteUrl { get; set; }
        public string Protocol { get; set; }
        public string Apikey { get; set; }

        /// <summary>
        /// The option flags default to true; a stored JSON that lacks one keeps this default when
        /// parsed.
        /// </summary>
        private bool _useObsAsDescription = true;
        public bool UseObsAsDescription
        {
            get
            {
                return _useObsAsDescription;
            }
            set
            {
                _useObsAsDescription = value;
            }
        }

        private bool _useFamilyAsCategory = true;
        public bool UseFamilyAsCategory
        {
            get
            {
                return _useFamilyAsCategory;
            }
            set
            {
                _useFamilyAsCategory = value;
            }
        }

        private bool _updateFamilyAsCategory = true;
        public bool UpdateFamilyAsCategory
        {
            get
            {
                return _updateFamilyAsCategory;
            }
            set
            {
                _updateFamilyAsCategory = value;
            }
        }

        private bool _sendImages = true;
        public bool SendImages
        {
            get
            {
                return _sendImages;
            }
            set
            {
                _sendImages = value;
            }
        }

        private bool _updateDescription = true;
        public bool UpdateDescription
        {
            get
            {
                return _updateDescription;
            }
            set
            {
                _updateDescription = value;
            }
        }

        private bool _updatePrice = true;
        public bool UpdatePrice
        {
            get
            {
                return _updatePrice;
            }
            set
            {
                _updatePrice = value;
            }
        }

        /// <summary>
        /// The only option that defaults to false.
        /// </summary>
        private bool _updateImages = false;
        public bool UpdateImages
        {
            get
            {
                return _updateImages;
            }
            set
            {
                _updateImages = value;
            }
        }

        /// <summary>
        /// Computed, not stored; true if any of the description or price options is on. If all
        /// three are false it gives false, whatever the image and category flags are.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool CanUpdate {
            get
            {
                return _useObsAsDescription || _updateDescription || _updatePrice;
            }
        }

        /// <summary>
        /// Public static and not readonly, so assigning it changes Id for every instance.
        /// </summary>
        public static string IConfigId = typeof(IOnlineShopClient).Name;
        public static string IConfigSecondaryId = typeof(PrestashopSettings).Name;
        public string Id
        {
            get
            {
                return IConfigId;
            }
        }
        public string SecondaryId
        {
            get
            {
                return IConfigSecondaryId;
            }
        }

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Parses into a new instance and copies only after success, so null, empty, "null" or
        /// malformed input returns false and leaves this one unchanged. Keys absent from the JSON
        /// take the defaults of the parsed instance, not the current values here.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                PrestashopSettings parse = Newtonsoft.Json.JsonConvert.DeserializeObject<PrestashopSettings>(objectString);
                if (parse != null)
                {
                    this.WebsiteUrl = parse.WebsiteUrl;
                    this.Protocol = parse.Protocol;
                    this.Apikey = parse.Apikey;
                    this.UseObsAsDescription = parse.UseObsAsDescription;
                    this.UseFamilyAsCategory = parse.UseFamilyAsCategory;
                    this.UpdateFamilyAsCategory = parse.UpdateFamilyAsCategory;
                    this.SendImages = parse.SendImages;
                    this.UpdateDescription = parse.UpdateDescription;
                    this.UpdatePrice = parse.UpdatePrice;
                    this.UpdateImages = parse.UpdateImages;
                    return true;
                }
            }
            catch
            { }
            return false;
        }

        public PrestashopSettings Clone()
        {
            // Shallow copy; every field is a string or bool, so the copy shares nothing that can
            // change.
            return (PrestashopSettings)this.MemberwiseClone();
        }

        public bool IsEqual(object obj)
        {
            // A null argument or any other type gives false; strings compare by value.
            if (obj != null && obj is PrestashopSettings)
            {
                PrestashopSettings compare = (PrestashopSettings)obj;
                return this.WebsiteUrl == compare.WebsiteUrl && 
                    this.Protocol == compare.Protocol && 
                    this.Apikey == compare.Apikey &&
                    this.UseObsAsDescription == compare.UseObsAsDescription && 
                    this.SendImages == compare.SendImages &&
                    this.UpdateDescription == compare.UpdateDescription && 
                    this.UpdatePrice == compare.UpdatePrice &&
                    this.UpdateImages == compare.UpdateImages &&
                    this.UpdateFamilyAsCategory == compare.UpdateFamilyAsCategory;
            }
            return false;
        }
    }
}
