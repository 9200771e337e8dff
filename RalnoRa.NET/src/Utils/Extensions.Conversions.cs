using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Conversions the providers and entities call on values: Unix times and JSON text.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// The local time of a Unix time (seconds since 1970-01-01 UTC); the receiver only selects
        /// the method, as with ToUnix.
        /// </summary>
        public static DateTime FromUnix(this DateTime date, long seconds)
        {
            return _unixEpoch.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// The object as JSON text (Json.NET defaults); a contract resolver, when given, chooses
        /// what is written.
        /// </summary>
        public static string ToJson(this object value, IContractResolver resolver = null)
        {
            if (resolver == null)
            {
                return JsonConvert.SerializeObject(value);
            }
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { ContractResolver = resolver });
        }

        /// <summary>
        /// The object JSON text describes; default(T) for blank text.
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
