/*
 * Holds one license's settings as settable properties, read and written with Json.NET;
 * RevisionDate alone goes through DataJsonConverter, which decides how that date appears in the
 * JSON.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.License.Utils;

namespace RalnoRa.License
{
    public class LicenseObject
    {
        public string KeyId { get; set; }

        public string CountryKey { get; set; }

        public int BusinessModel { get; set; }

        public bool AllowDownload { get; set; }

        public bool AllowAutomaticDownload { get; set; }

        public int Revision { get; set; }

        [JsonConverter(typeof(DataJsonConverter))]
        public DateTime RevisionDate { get; set; }

        public string XDLicenseVersion { get; set; }

        public string VersionKey { get; set; }

        public string LicenseData { get; set; }

        public int MaxActiveXDOrders { get; set; }
    }
}
