/*
 * Converts DateTime values to and from a JSON number of milliseconds since 1970-01-01 UTC, which
 * may carry a fraction.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace RalnoRa
{
    public class MicrosecondEpochConverter : Newtonsoft.Json.Converters.DateTimeConverterBase
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DateTime dateTime = (DateTime)value;
            // Local times are shifted to UTC first; Utc and Unspecified values are measured as
            // they are, so 1970-01-01 00:00:01 Utc writes 1000.
            if (dateTime.Kind == DateTimeKind.Local) { dateTime = dateTime.ToUniversalTime(); }
            writer.WriteRawValue((dateTime - _epoch).TotalMilliseconds.ToString(CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null) { return null; }
            // A JSON null yields null; otherwise 1000 becomes 00:00:01 UTC, returned as local
            // time.
            return _epoch.AddMilliseconds(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture)).ToLocalTime();
        }
    }
}
