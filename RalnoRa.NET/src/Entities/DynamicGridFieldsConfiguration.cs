using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The dynamic fields of one report grid that a user sees (OwnerUserId); each field is stored
    /// as its own Config row (DynamicGridFieldConfiguration) under the grid's Id.
    /// </summary>
    public class DynamicGridFieldsConfiguration : IConfig
    {
        public DynamicGridFieldsConfiguration()
        {
            DynamicFields = new List<DynamicGridFieldConfiguration>();
        }

        public DynamicGridFieldsConfiguration(Type entityType, Guid dynamicReportGuid, int ownerUserId) : this()
        {
            EntityType = entityType;
            DynamicReportGuid = dynamicReportGuid;
            OwnerUserId = ownerUserId;
        }

        /// <summary>
        /// "DGF_" and the type name, then "_" and the dynamic report's Guid when there is one.
        /// </summary>
        public static string GridId(Type entityType, Guid dynamicReportGuid)
        {
            string id = "DGF_" + (entityType == null ? string.Empty : entityType.Name);
            if (dynamicReportGuid != Guid.Empty)
                id += "_" + dynamicReportGuid;
            return id;
        }

        [JsonIgnore]
        public Type EntityType { get; set; }

        public Guid DynamicReportGuid { get; set; }

        public int OwnerUserId { get; set; }

        public List<DynamicGridFieldConfiguration> DynamicFields { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return GridId(EntityType, DynamicReportGuid); }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            get { return OwnerUserId.ToString(); }
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(DynamicFields);
        }

        public bool Deserialize(string objectString)
        {
            try
            {
                var fields = JsonConvert.DeserializeObject<List<DynamicGridFieldConfiguration>>(objectString);
                if (fields == null)
                    return false;
                foreach (var field in fields)
                    field.EntityType = EntityType;
                DynamicFields = fields;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
