/*
 * Three Json.NET converters write Price, DiscountPercentage and DocumentPrimaryKey from
 * CommonStructures as flat JSON objects with fixed property names, and read them back. Each one
 * claims both the struct and its nullable form in CanConvert. WriteJson writes the properties in a
 * fixed order through the serializer, so the serializer's settings apply to each value. ReadJson
 * returns null for a JSON null, then scans property tokens in any order while flags record which
 * required names it has seen. If any required name was not seen, ReadJson throws
 * InvalidDataException; otherwise it builds the struct. Json.NET applies these converters only
 * where they are registered.
 */
using RalnoRa.Entities.CommonStructures;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Writes and reads CommonStructures.Price as an object with exactly NetPrice and
    /// TaxIncludedPrice.
    /// </summary>
    public class PriceStructConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Also claims Price?; a null value never reaches WriteJson, because Json.NET writes
            // null itself.
            return objectType == typeof(Price) || objectType == typeof(Price?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A Price? that holds a value is boxed as a plain Price, so this unboxing cast works
            // for both types CanConvert accepts.
            Price nullableStruct = (Price)value;

            writer.WriteStartObject();
            writer.WritePropertyName("NetPrice");
            serializer.Serialize(writer, nullableStruct.NetPrice);
            writer.WritePropertyName("TaxIncludedPrice");
            serializer.Serialize(writer, nullableStruct.TaxIncludedPrice);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Entered with the reader on StartObject. The loop consumes property/value pairs and stops
        /// at the first non-property token, normally EndObject, leaving the reader there as
        /// Json.NET expects.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // These zeros are only starting values; the has* flags, not the amounts, decide
            // whether the input was complete, so an explicit 0 counts as present.
            var retailValue = 0M;
            var retailValueTax = 0M;

            bool hasRetailValue = false;
            bool hasRetailValueTax = false;

            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Holds only the name of the pair currently being read; each PropertyName token
            // overwrites it.
            var name = "";

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    name = (string)reader.Value;

                    // Moves to the value token. Unknown properties are skipped only when their
                    // value is a single primitive token; an object or array value would end the
                    // loop early.
                    if (reader.Read())
                    {
                        if ("NetPrice" == name)
                        {
                            // Deserialize reads the current value token and leaves the reader on
                            // it, so the next loop Read lands on the following property name or on
                            // EndObject. If NetPrice appears twice, the last value wins.
                            retailValue = serializer.Deserialize<Decimal>(reader);
                            hasRetailValue = true;
                        }
                        // Because the properties are matched by name, order does not matter:
                        // {"TaxIncludedPrice":12.3,"NetPrice":10} yields NetPrice 10 and
                        // TaxIncludedPrice 12.3.
                        if ("TaxIncludedPrice" == name)
                        {
                            retailValueTax = serializer.Deserialize<Decimal>(reader);
                            hasRetailValueTax = true;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            // Both properties are required; a missing one throws instead of defaulting to zero.
            if (!hasRetailValue || !hasRetailValueTax)
            {
                throw new InvalidDataException("An CommonStructures.Price must contain NetPrice and TaxIncludedPrice properties.");
            }

            // Only the two parsed amounts are set on the returned value.
            return new Price { NetPrice = retailValue, TaxIncludedPrice = retailValueTax };
        }
    }

    /// <summary>
    /// Writes TotalPercentage as well, but reading ignores it and rebuilds only from the three
    /// percentages.
    /// </summary>
    public class DiscountPercentageStructConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DiscountPercentage) || objectType == typeof(DiscountPercentage?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DiscountPercentage nullableStruct = (DiscountPercentage)value;

            writer.WriteStartObject();
            // TotalPercentage is written first. On reading, its name matches none of the checks,
            // so its value token is skipped and need not agree with the three percentages.
            writer.WritePropertyName("TotalPercentage");
            serializer.Serialize(writer, nullableStruct.TotalPercentage);
            writer.WritePropertyName("Percentage1");
            serializer.Serialize(writer, nullableStruct.Percentage1);
            writer.WritePropertyName("Percentage2");
            serializer.Serialize(writer, nullableStruct.Percentage2);
            writer.WritePropertyName("Percentage3");
            serializer.Serialize(writer, nullableStruct.Percentage3);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var percentage1 = 0M;
            var percentage2 = 0M;
            var percentage3 = 0M;

            bool hasPercentage1 = false;
            bool hasPercentage2 = false;
            bool hasPercentage3 = false;

            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var name = "";

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    name = (string)reader.Value;

                    // Unlike the Price reader, this one tracks three required names, each with its
                    // own flag.
                    if (reader.Read())
                    {
                        if ("Percentage1" == name)
                        {
                            percentage1 = serializer.Deserialize<Decimal>(reader);
                            hasPercentage1 = true;
                        }
                        if ("Percentage2" == name)
                        {
                            percentage2 = serializer.Deserialize<Decimal>(reader);
                            hasPercentage2 = true;
                        }
                        if ("Percentage3" == name)
                        {
                            percentage3 = serializer.Deserialize<Decimal>(reader);
                            hasPercentage3 = true;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            // All three percentages must be present, even when they are zero.
            if (!hasPercentage1 || !hasPercentage2 || !hasPercentage3)
            {
                throw new InvalidDataException("An CommonStructures.DiscountPercentage must contain Percentage1, Percentage2 and Percentage3 properties.");
            }

            // The returned value is built only from Percentage1 to Percentage3; no TotalPercentage
            // from the input is carried over.
            return new DiscountPercentage { Percentage1 = percentage1, Percentage2 = percentage2, Percentage3 = percentage3 };
        }
    }

    /// <summary>
    /// Document key (Number, Series, Type) as a JSON object; the property names are matched
    /// case-sensitively.
    /// </summary>
    public class DocumentPrimaryKeyStructConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DocumentPrimaryKey) || objectType == typeof(DocumentPrimaryKey?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Number, Series and Type are written in that order, and each is serialized through
            // the serializer.
            DocumentPrimaryKey nullableStruct = (DocumentPrimaryKey)value;

            writer.WriteStartObject();
            writer.WritePropertyName("Number");
            serializer.Serialize(writer, nullableStruct.Number);
            writer.WritePropertyName("Series");
            serializer.Serialize(writer, nullableStruct.Series);
            writer.WritePropertyName("Type");
            serializer.Serialize(writer, nullableStruct.Type);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The zero defaults never reach the result unless the matching flag is set, because a
            // missing name throws before the struct is built.
            int number = 0;
            int series = 0;
            int type = 0;

            bool hasNumber = false;
            bool hasSeries = false;
            bool hasType = false;

            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var name = "";

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    name = (string)reader.Value;

                    if (reader.Read())
                    {
                        if ("Number" == name)
                        {
                            // Deserialize<Int32> throws if the value is not an integer or falls
                            // outside the int range.
                            number = serializer.Deserialize<Int32>(reader);
                            hasNumber = true;
                        }
                        if ("Series" == name)
                        {
                            series = serializer.Deserialize<Int32>(reader);
                            hasSeries = true;
                        }
                        if ("Type" == name)
                        {
                            // A property named "type" or "TYPE" does not match this case-sensitive
                            // check, so it is skipped and hasType stays false, which makes the
                            // read throw.
                            type = serializer.Deserialize<Int32>(reader);
                            hasType = true;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            if (!hasNumber || !hasSeries || !hasType)
            {
                throw new InvalidDataException("An CommonStructures.DocumentPrimaryKey must contain Number, Series and Type properties.");
            }

            // The key is built only after all three flags are confirmed, so a partial key is never
            // returned.
            return new DocumentPrimaryKey { Number = number, Series = series, Type = type };
        }
    }
}
