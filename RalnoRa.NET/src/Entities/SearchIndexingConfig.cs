/*
 * Stores which kinds of records are indexed for search, saved as JSON under the fixed id
 * "SEARCHINDEXINGCONFIG" with an empty SecondaryId. Id and SecondaryId are JsonIgnore, so the JSON
 * holds only the seven flags. Deserialize copies all seven flags from parsed JSON. If parsing
 * throws or yields null, it returns false and leaves this instance unchanged.
 */
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class SearchIndexingConfig : IConfig
    {
        [JsonIgnore]
        public string Id
        {
            get
            {
                return "SEARCHINDEXINGCONFIG";
            }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public bool IndexEntityContacts { get; set; }

        public bool IndexEntityExtraAddress { get; set; }

        public bool IndexItems { get; set; }
        
        public bool IndexItemGroups { get; set; }
        
        public bool IndexUsers { get; set; }
        
        public bool IndexLayouts { get; set; }

        public bool IndexDigitalArchive { get; set; }
        
        /// <summary>
        /// On a fresh instance only IndexEntityContacts is true. Newtonsoft builds its instance
        /// through this constructor, so parsing "{}" gives IndexEntityContacts true and the other
        /// six flags false.
        /// </summary>
        public SearchIndexingConfig()
        {
            this.IndexEntityContacts = true;
        }
        
        public bool Deserialize(string objectString)
        {
            SearchIndexingConfig deserialized;

            try
            {
                // JSON text "null" parses without throwing but yields null, which falls to the
                // false return below.
                deserialized = JsonConvert.DeserializeObject<SearchIndexingConfig>(objectString);
            }
            catch (System.Exception)
            {
                return false;
            }

            if (deserialized != null)
            {
                this.IndexEntityContacts = deserialized.IndexEntityContacts;
                this.IndexEntityExtraAddress = deserialized.IndexEntityExtraAddress;
                this.IndexItems = deserialized.IndexItems;
                this.IndexItemGroups = deserialized.IndexItemGroups;
                this.IndexUsers = deserialized.IndexUsers;
                this.IndexLayouts = deserialized.IndexLayouts;
                this.IndexDigitalArchive = deserialized.IndexDigitalArchive;
                    
                return true;
            }

            return false;
        }
        
        public string Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            else return "";
        }
    }
}
