namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using RalnoRa.Utils;

    /// <summary>
    /// A filter: its items (FilterCriteria or nested FilterCriteriaGroup) joined by Operator.
    /// Stored as JSON (AdvancedDiscount.TargetObject) and read back with FilterCriteriaGroupConverter,
    /// which tells a nested group from a criterion.
    /// </summary>
    public class FilterCriteriaGroup
    {
        public FilterCriteriaGroup()
        {
            Items = new List<object>();
        }

        public CriteriaOperatorType Operator { get; set; }
        public List<object> Items { get; set; }
    }

    /// <summary>
    /// One condition of a FilterCriteriaGroup: the field, how it is compared and with what value.
    /// </summary>
    public class FilterCriteria
    {
        public string Field { get; set; }
        public Conditions Condition { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Reads a FilterCriteriaGroup: an item holding "Items" is a nested group, any other object a
    /// FilterCriteria. Writing is left to the default serializer.
    /// </summary>
    public class FilterCriteriaGroupConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FilterCriteriaGroup);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            return ReadGroup(JObject.Load(reader), serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static FilterCriteriaGroup ReadGroup(JObject json, JsonSerializer serializer)
        {
            FilterCriteriaGroup group = new FilterCriteriaGroup();

            JToken op = json["Operator"];
            if (op != null && op.Type != JTokenType.Null)
                group.Operator = op.ToObject<CriteriaOperatorType>(serializer);

            JArray items = json["Items"] as JArray;
            if (items == null)
                return group;

            foreach (JToken token in items)
            {
                JObject item = token as JObject;
                if (item == null)
                    continue;

                if (item["Items"] != null)
                    group.Items.Add(ReadGroup(item, serializer));
                else
                    group.Items.Add(item.ToObject<FilterCriteria>(serializer));
            }
            return group;
        }
    }
}
