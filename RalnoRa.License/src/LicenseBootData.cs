/*
 * Holds boot-time license state exchanged as JSON, with its three DateTime properties converted by
 * DataJsonConverter.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.License.Utils;

namespace RalnoRa.License
{
    public class LicenseBootData
    {
        public string KeyId { get; set; }
        public string CountryKey { get; set; }
        public string ClientVat { get; set; }
        public string LastVerificationCode { get; set; }
        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime XDDateWork { get; set; }
        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime XDActiveProtectionDate { get; set; }
        /// <summary>
        /// Keys absent from the JSON leave properties at their defaults: false for Canceled and
        /// LicPartnerBlock, 0 for the Boot counters and DateTime.MinValue for dates.
        /// </summary>
        public bool Canceled { get; set; }
        public int Boot001 { get; set; }
        public int Boot002 { get; set; }
        public string Boot002Message { get; set; }
        public int Boot003 { get; set; }
        public int Boot004 { get; set; }
        public bool LicPartnerBlock { get; set; }
        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime LicPartnerBlockDate { get; set; }
    }
}
