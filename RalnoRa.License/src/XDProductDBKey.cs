/*
 * Holds twenty item key ids for a product, each kept per language in an MString and reached
 * through a plain string property that reads or writes the entry for the current language. The
 * current language lives in _appLang, starts as "PT" unless the constructor is given another, and
 * changes through SetLang. It is not serialized, so an object built by the parameterless
 * constructor, as Json.NET does when reading, starts at "PT". Json.NET writes only Id and the
 * MString properties, under names without the M prefix. CopyConfig and DeleteConfig act on one
 * language across all twenty MStrings at once.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalnoRa.License
{
    /// <summary>
    /// Every language-facing property indexes its MString with _appLang, so the same object gives
    /// different ids after SetLang; call SetLang before reading if another language is wanted.
    /// </summary>
    public class XDProductDBKey
    {
        /// <summary>
        /// Shared key for all twenty string properties; it is a private field, so Json.NET neither
        /// writes nor reads it.
        /// </summary>
        private string _appLang = "PT";           

        /// <summary>
        /// Ignored by Json.NET so the id is stored only inside MItemKeyId; without the attribute,
        /// both members would claim the JSON name "ItemKeyId", which Json.NET rejects.
        /// </summary>
        [JsonIgnore]
        public string ItemKeyId { get { return MItemKeyId[_appLang]; } set { MItemKeyId[_appLang] = value; } }
        /// <summary>
        /// Each property down to YearSubscriptionAsExtraTerminalItemKeyId follows this pattern: get
        /// and set both go through _appLang, so after SetLang("ES") setting RenewItemKeyId writes
        /// the "ES" entry of MRenewItemKeyId.
        /// </summary>
        [JsonIgnore]
        public string RenewItemKeyId { get { return MRenewItemKeyId[_appLang]; } set { MRenewItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewInactiveItemKeyId { get { return MRenewInactiveItemKeyId[_appLang]; } set { MRenewInactiveItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string ExtraTerminalItemKeyId { get { return MExtraTerminalItemKeyId[_appLang]; } set { MExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewExtraTerminalItemKeyId { get { return MRenewExtraTerminalItemKeyId[_appLang]; } set { MRenewExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewInactiveExtraTerminalItemKeyId { get { return MRenewInactiveExtraTerminalItemKeyId[_appLang]; } set { MRenewInactiveExtraTerminalItemKeyId[_appLang] = value; } }
        /// <summary>
        /// The twelve ids before the subscription ones come in four triples, each a plain id with
        /// Renew and RenewInactive forms; this DiffAddress triple is the third.
        /// </summary>
        [JsonIgnore]
        public string ExtraTerminalItemDiffAddressKeyId { get { return MExtraTerminalItemDiffAddressKeyId[_appLang]; } set { MExtraTerminalItemDiffAddressKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewExtraTerminalItemDiffAddressKeyId { get { return MRenewExtraTerminalItemDiffAddressKeyId[_appLang]; } set { MRenewExtraTerminalItemDiffAddressKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewInactiveExtraTerminalItemDiffAddressKeyId { get { return MRenewInactiveExtraTerminalItemDiffAddressKeyId[_appLang]; } set { MRenewInactiveExtraTerminalItemDiffAddressKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string AsExtraTerminalItemKeyId { get { return MAsExtraTerminalItemKeyId[_appLang]; } set { MAsExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewAsExtraTerminalItemKeyId { get { return MRenewAsExtraTerminalItemKeyId[_appLang]; } set { MRenewAsExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string RenewInactiveAsExtraTerminalItemKeyId { get { return MRenewInactiveAsExtraTerminalItemKeyId[_appLang]; } set { MRenewInactiveAsExtraTerminalItemKeyId[_appLang] = value; } }
        /// <summary>
        /// The Subscription and YearSubscription groups have four ids each and, unlike the triples
        /// above, no Renew or RenewInactive forms.
        /// </summary>
        [JsonIgnore]
        public string SubscriptionItemKeyId { get { return MSubscriptionItemKeyId[_appLang]; } set { MSubscriptionItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string SubscriptionExtraTerminalItemKeyId { get { return MSubscriptionExtraTerminalItemKeyId[_appLang]; } set { MSubscriptionExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string SubscriptionExtraTerminalItemDiffAddressKeyId { get { return MSubscriptionExtraTerminalItemDiffAddressKeyId[_appLang]; } set { MSubscriptionExtraTerminalItemDiffAddressKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string SubscriptionAsExtraTerminalItemKeyId { get { return MSubscriptionAsExtraTerminalItemKeyId[_appLang]; } set { MSubscriptionAsExtraTerminalItemKeyId[_appLang] = value; } }       
        [JsonIgnore]
        public string YearSubscriptionItemKeyId { get { return MYearSubscriptionItemKeyId[_appLang]; } set { MYearSubscriptionItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string YearSubscriptionExtraTerminalItemKeyId { get { return MYearSubscriptionExtraTerminalItemKeyId[_appLang]; } set { MYearSubscriptionExtraTerminalItemKeyId[_appLang] = value; } }
        [JsonIgnore]
        public string YearSubscriptionExtraTerminalItemDiffAddressKeyId { get { return MYearSubscriptionExtraTerminalItemDiffAddressKeyId[_appLang]; } set { MYearSubscriptionExtraTerminalItemDiffAddressKeyId[_appLang] = value; } }       
        [JsonIgnore]
        public string YearSubscriptionAsExtraTerminalItemKeyId { get { return MYearSubscriptionAsExtraTerminalItemKeyId[_appLang]; } set { MYearSubscriptionAsExtraTerminalItemKeyId[_appLang] = value; } }



        /// <summary>
        /// Serialized under its own name, unlike the language-keyed ids, and not tied to any
        /// language.
        /// </summary>
        public int Id { get; set; }        
        /// <summary>
        /// Chains to the parameterless constructor first so all twenty MStrings exist before the
        /// language is set; without the chaining, every string property would throw
        /// NullReferenceException on first use.
        /// </summary>
        public XDProductDBKey(string appLang) : this()
        {
            _appLang = appLang;
        }
        /// <summary>
        /// Creates an empty MString for each of the twenty ids so the string properties can index
        /// them at once; _appLang keeps its "PT" initializer here.
        /// </summary>
        public XDProductDBKey() {
            MItemKeyId = new MString();
            MRenewItemKeyId = new MString();
            MRenewInactiveItemKeyId = new MString();
            MExtraTerminalItemKeyId = new MString();
            MRenewExtraTerminalItemKeyId = new MString();
            MRenewInactiveExtraTerminalItemKeyId = new MString();
            MExtraTerminalItemDiffAddressKeyId = new MString();
            MRenewExtraTerminalItemDiffAddressKeyId = new MString();
            MRenewInactiveExtraTerminalItemDiffAddressKeyId = new MString();
            MAsExtraTerminalItemKeyId = new MString();
            MRenewAsExtraTerminalItemKeyId = new MString();
            MRenewInactiveAsExtraTerminalItemKeyId = new MString();
            MSubscriptionItemKeyId = new MString();
            MSubscriptionExtraTerminalItemKeyId = new MString();
            MSubscriptionExtraTerminalItemDiffAddressKeyId = new MString();
            MSubscriptionAsExtraTerminalItemKeyId = new MString();
            MYearSubscriptionItemKeyId = new MString();
            MYearSubscriptionExtraTerminalItemKeyId = new MString();
            MYearSubscriptionExtraTerminalItemDiffAddressKeyId = new MString();
            MYearSubscriptionAsExtraTerminalItemKeyId = new MString();
        }

        /// <summary>
        /// The JSON name drops the M prefix, and it is what stored JSON binds to; changing the
        /// attribute's text means JSON written under the old name no longer loads into this
        /// property.
        /// </summary>
        [JsonProperty("ItemKeyId")]
        public MString MItemKeyId { get; set; }
        [JsonProperty("RenewItemKeyId")]
        public MString MRenewItemKeyId { get; set; }
        [JsonProperty("RenewInactiveItemKeyId")]
        public MString MRenewInactiveItemKeyId { get; set; }
        [JsonProperty("ExtraTerminalItemKeyId")]
        public MString MExtraTerminalItemKeyId { get; set; }
        [JsonProperty("RenewExtraTerminalItemKeyId")]
        public MString MRenewExtraTerminalItemKeyId { get; set; }
        [JsonProperty("RenewInactiveExtraTerminalItemKeyId")]
        public MString MRenewInactiveExtraTerminalItemKeyId { get; set; }
        [JsonProperty("ExtraTerminalItemDiffAddressKeyId")]
        public MString MExtraTerminalItemDiffAddressKeyId { get; set; }
        [JsonProperty("RenewExtraTerminalItemDiffAddressKeyId")]
        public MString MRenewExtraTerminalItemDiffAddressKeyId { get; set; }
        [JsonProperty("RenewInactiveExtraTerminalItemDiffAddressKeyId")]
        public MString MRenewInactiveExtraTerminalItemDiffAddressKeyId { get; set; }
        [JsonProperty("AsExtraTerminalItemKeyId")]
        public MString MAsExtraTerminalItemKeyId { get; set; }
        [JsonProperty("RenewAsExtraTerminalItemKeyId")]
        public MString MRenewAsExtraTerminalItemKeyId { get; set; }
        [JsonProperty("RenewInactiveAsExtraTerminalItemKeyId")]
        public MString MRenewInactiveAsExtraTerminalItemKeyId { get; set; }
        [JsonProperty("SubscriptionItemKeyId")]
        public MString MSubscriptionItemKeyId { get; set; }
        [JsonProperty("SubscriptionExtraTerminalItemKeyId")]
        public MString MSubscriptionExtraTerminalItemKeyId { get; set; }
        [JsonProperty("SubscriptionExtraTerminalItemDiffAddressKeyId")]
        public MString MSubscriptionExtraTerminalItemDiffAddressKeyId { get; set; }
        [JsonProperty("SubscriptionAsExtraTerminalItemKeyId")]
        public MString MSubscriptionAsExtraTerminalItemKeyId { get; set; }
        [JsonProperty("YearSubscriptionItemKeyId")]
        public MString MYearSubscriptionItemKeyId { get; set; }
        [JsonProperty("YearSubscriptionExtraTerminalItemKeyId")]
        public MString MYearSubscriptionExtraTerminalItemKeyId { get; set; }
        [JsonProperty("YearSubscriptionExtraTerminalItemDiffAddressKeyId")]
        public MString MYearSubscriptionExtraTerminalItemDiffAddressKeyId { get; set; }
        /// <summary>
        /// Last of the twenty. A new id needs a property here, a string accessor above and a line
        /// in the constructor, CopyConfig and DeleteConfig, or those operations will skip it.
        /// </summary>
        [JsonProperty("YearSubscriptionAsExtraTerminalItemKeyId")]
        public MString MYearSubscriptionAsExtraTerminalItemKeyId { get; set; }


        /// <summary>
        /// Only moves the shared key; stored values stay as they are, and all twenty string
        /// properties switch together to the entries for lang.
        /// </summary>
        public void SetLang(string lang)
        {
            _appLang = lang;
        }

        /// <summary>
        /// Copies the from-language entry into the to-language entry for each of the twenty ids,
        /// leaving from in place. For example, CopyConfig("PT", "ES") followed by SetLang("ES")
        /// makes ItemKeyId return what it returned under "PT".
        /// </summary>
        public void CopyConfig(string from, string to)
        {
            // Reads and writes go through the MString indexers directly, so _appLang plays no part
            // and is left unchanged.
            this.MItemKeyId[to] = MItemKeyId[from];
            this.MRenewItemKeyId[to] = MRenewItemKeyId[from];
            this.MRenewInactiveItemKeyId[to] = MRenewInactiveItemKeyId[from];
            this.MExtraTerminalItemKeyId[to] = MExtraTerminalItemKeyId[from];
            this.MRenewExtraTerminalItemKeyId[to] = MRenewExtraTerminalItemKeyId[from];
            this.MRenewInactiveExtraTerminalItemKeyId[to] = MRenewInactiveExtraTerminalItemKeyId[from];
            this.MExtraTerminalItemDiffAddressKeyId[to] = MExtraTerminalItemDiffAddressKeyId[from];
            this.MRenewExtraTerminalItemDiffAddressKeyId[to] = MRenewExtraTerminalItemDiffAddressKeyId[from];
            this.MRenewInactiveExtraTerminalItemDiffAddressKeyId[to] = MRenewInactiveExtraTerminalItemDiffAddressKeyId[from];
            this.MAsExtraTerminalItemKeyId[to] = MAsExtraTerminalItemKeyId[from];
            this.MRenewAsExtraTerminalItemKeyId[to] = MRenewAsExtraTerminalItemKeyId[from];
            this.MRenewInactiveAsExtraTerminalItemKeyId[to] = MRenewInactiveAsExtraTerminalItemKeyId[from];
            this.MSubscriptionItemKeyId[to] = MSubscriptionItemKeyId[from];
            this.MSubscriptionExtraTerminalItemKeyId[to] = MSubscriptionExtraTerminalItemKeyId[from];
            this.MSubscriptionExtraTerminalItemDiffAddressKeyId[to] = MSubscriptionExtraTerminalItemDiffAddressKeyId[from];
            this.MSubscriptionAsExtraTerminalItemKeyId[to] = MSubscriptionAsExtraTerminalItemKeyId[from];
            this.MYearSubscriptionItemKeyId[to] = MYearSubscriptionItemKeyId[from];
            this.MYearSubscriptionExtraTerminalItemKeyId[to] = MYearSubscriptionExtraTerminalItemKeyId[from];
            this.MYearSubscriptionExtraTerminalItemDiffAddressKeyId[to] = MYearSubscriptionExtraTerminalItemDiffAddressKeyId[from];
            this.MYearSubscriptionAsExtraTerminalItemKeyId[to] = MYearSubscriptionAsExtraTerminalItemKeyId[from];
        }

        /// <summary>
        /// Removes one language's entry, despite the parameter's name, from each of the twenty
        /// MStrings. _appLang is not touched, so if keyId is the current language, the string
        /// properties then refer to an entry that was just removed.
        /// </summary>
        public void DeleteConfig(string keyId) 
        {
            // Each Remove is independent and none reads another's result, so the order of these
            // lines does not matter.
            this.MItemKeyId.Remove(keyId);
            this.MRenewItemKeyId.Remove(keyId);
            this.MRenewInactiveItemKeyId.Remove(keyId);
            this.MExtraTerminalItemKeyId.Remove(keyId);
            this.MRenewExtraTerminalItemKeyId.Remove(keyId);
            this.MRenewInactiveExtraTerminalItemKeyId.Remove(keyId);
            this.MExtraTerminalItemDiffAddressKeyId.Remove(keyId);
            this.MRenewExtraTerminalItemDiffAddressKeyId.Remove(keyId);
            this.MRenewInactiveExtraTerminalItemDiffAddressKeyId.Remove(keyId);
            this.MAsExtraTerminalItemKeyId.Remove(keyId);
            this.MRenewAsExtraTerminalItemKeyId.Remove(keyId);
            this.MRenewInactiveAsExtraTerminalItemKeyId.Remove(keyId);
            this.MSubscriptionItemKeyId.Remove(keyId);
            this.MSubscriptionExtraTerminalItemKeyId.Remove(keyId);
            this.MSubscriptionExtraTerminalItemDiffAddressKeyId.Remove(keyId);
            this.MSubscriptionAsExtraTerminalItemKeyId.Remove(keyId);
            this.MYearSubscriptionItemKeyId.Remove(keyId);
            this.MYearSubscriptionExtraTerminalItemKeyId.Remove(keyId);
            this.MYearSubscriptionExtraTerminalItemDiffAddressKeyId.Remove(keyId);
            this.MYearSubscriptionAsExtraTerminalItemKeyId.Remove(keyId);
        }

    }
}
