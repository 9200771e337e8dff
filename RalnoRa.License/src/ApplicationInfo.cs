/*
 * Carries an application's license and access state for JSON exchange; every DateTime property
 * passes through MicrosecondEpochConverter, so it travels as a number of milliseconds since
 * 1970-01-01 UTC and is read back as local time.
 */
using System;
using Newtonsoft.Json;

namespace RalnoRa.License
{
    public class ApplicationInfo
    {
        public string Number { get; set; }
        public string ClientVat { get; set; }
        [JsonConverter(typeof(MicrosecondEpochConverter))]
        public DateTime CreationDate { get; set; }
        [JsonConverter(typeof(MicrosecondEpochConverter))]
        public DateTime ActiveProtectionDate { get; set; }
        public string ApplicationVersion { get; set; }
        [JsonConverter(typeof(MicrosecondEpochConverter))]
        public DateTime LastAccessDate { get; set; }
        /// <summary>
        /// Boot001 to Boot003 are long here, while Boot004 is an int.
        /// </summary>
        public long Boot001 { get; set; }
        public long Boot002 { get; set; }
        public string Boot002Message { get; set; }
        public long Boot003 { get; set; }
        public int Boot004 { get; set; }
        [JsonConverter(typeof(MicrosecondEpochConverter))]
        public DateTime DateWork { get; set; }
    }
}
