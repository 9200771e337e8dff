/*
 * Stores a tag, an inactive flag and a Guid as a config entry whose Id is a fixed type name and
 * whose SecondaryId is the Guid as text.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.Data {
    class InternalLayoutSettings : IConfig {
		public string Tag { get; set; }
        public bool Inactive { get; set; }
		public Guid guid { get; set; }
        public string Id { get => "InternalLayoutSettings"; }
        public string SecondaryId { get => guid.ToString(); }
        /// <summary>
        /// Parses the JSON into a new instance and copies its three properties onto this one, then
        /// returns true.
        /// </summary>
        public bool Deserialize(string objectString) {
            var newObject = JsonConvert.DeserializeObject<InternalLayoutSettings>(objectString);
            this.Tag = newObject.Tag;
            this.Inactive = newObject.Inactive;
            this.guid = newObject.guid;
            return true;
        }
        public string Serialize() {
            return this.ToJson();
        }
    }
}
