/*
 * Json.NET converter that writes bools as 1 or 0 and reads them back by their text.
 */
using System;
using Newtonsoft.Json;

namespace RalnoRa.License.Utils
{
    public class BoolToIntConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            bool v = (bool)value;
            writer.WriteValue(v ? 1 : 0);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only a token whose text is exactly "1" gives true; 0, "0" or "yes" give false.
            return (reader.Value.ToString() == "1");
        }

        public override bool CanConvert(Type objectType) { return objectType == typeof(bool); }
    }
}
