using System;
using System.Linq;
using Newtonsoft.Json;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Writes a System.Type as its full name, with the assembly name (no version) for types
    /// outside the framework, and reads it back from any loaded assembly, so stored settings keep
    /// working across versions of the program.
    /// </summary>
    public class StandardTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Type).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var type = value as Type;
            if (type == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(type.Assembly == typeof(object).Assembly ? type.FullName : type.FullName + ", " + type.Assembly.GetName().Name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            string name = reader.Value as string;
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            Type type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }

            // A name written with a version, or an assembly loaded under another name: look the
            // full name up in the loaded assemblies.
            string fullName = name.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(fullName, false))
                .FirstOrDefault(t => t != null);
        }
    }
}
