/*
 * Holds a restaurant block period as a start and end time, stored as JSON under a fixed config id
 * with an empty secondary id.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Business
{
    public class RestaurantBlockSettings : IConfig
    {
        public DateTime BlockStart { get; set; }

        public DateTime BlockEnd { get; set; }

        public string Id => "RestaurantBlockSettings";

        public string SecondaryId => string.Empty;

        /// <summary>
        /// Copies both times from the parsed JSON and returns true; any exception returns false and
        /// leaves the current values as they were.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<RestaurantBlockSettings>(objectString);
                this.BlockStart = result.BlockStart;
                this.BlockEnd = result.BlockEnd;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string Serialize()
        {
            return this.ToJson();
        }
    }
}
