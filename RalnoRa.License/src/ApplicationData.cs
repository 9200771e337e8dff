/*
 * Holds an application's reported details as a plain property bag for Newtonsoft.Json, with both
 * DateTime properties read and written through DataJsonConverter rather than the default date
 * handling; it has no logic of its own.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.License.Utils;

namespace RalnoRa.License
{
    public class ApplicationData
    {
        public string KeyId { get; set; }
        public string CountryKey { get; set; }
        public string ApplicationVersion { get; set; }
        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime ApplicationLastAccessDate { get; set; }
        public int ApplicationDatabaseType { get; set; }
        public string ApplicationLastErrorlog { get; set; }
        public string OSVersion { get; set; }
        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime LastMobileSync { get; set; }
        public string ExternalApp { get; set; }
        public string MyXDPassword { get; set; }
    }
}
