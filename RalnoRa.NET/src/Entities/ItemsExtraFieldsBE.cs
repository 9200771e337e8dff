/*
 * Holds the extra fields of an item, keyed by ItemKeyId: ten numbered name texts, ten numbered
 * value texts and a dictionary of external references. ToJson turns the whole object into a JSON
 * text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemsExtraFieldsBE
    {
        /// <summary>
        /// This property is not initialised, so it stays null until it is set, and ToJson then
        /// writes null for it.
        /// </summary>
        public Dictionary<string, string> ExternalReferences { get; set; }
        public string ItemKeyId { get; set; }
        public string PropertyName1 { get; set; }
        public string PropertyName10 { get; set; }
        public string PropertyName2 { get; set; }
        public string PropertyName3 { get; set; }
        public string PropertyName4 { get; set; }
        public string PropertyName5 { get; set; }
        public string PropertyName6 { get; set; }
        public string PropertyName7 { get; set; }
        public string PropertyName8 { get; set; }
        public string PropertyName9 { get; set; }
        public string PropertyValue1 { get; set; }
        public string PropertyValue10 { get; set; }
        public string PropertyValue2 { get; set; }
        public string PropertyValue3 { get; set; }
        public string PropertyValue4 { get; set; }
        public string PropertyValue5 { get; set; }
        public string PropertyValue6 { get; set; }
        public string PropertyValue7 { get; set; }
        public string PropertyValue8 { get; set; }
        public string PropertyValue9 { get; set; }
        /// <summary>
        /// Uses Newtonsoft's default settings. Every public property is written, unset ones as
        /// null, and ExternalReferences becomes a JSON object of its keys and values.
        /// </summary>
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
