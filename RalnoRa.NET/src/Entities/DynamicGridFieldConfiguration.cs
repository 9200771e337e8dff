using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One dynamic field of a report grid as it is stored in Config: Id names the grid ("DGF_"
    /// and the report type, then "_" and the dynamic report's Guid when there is one), SecondaryId
    /// is the field's Guid. Who sees it: PermissionType with UserId or the groups in GroupsId.
    /// </summary>
    public class DynamicGridFieldConfiguration : IConfigExtended
    {
        public DynamicGridFieldConfiguration()
        {
            DynamicField = new DynamicGridField();
            GroupsId = new List<int>();
        }

        public DynamicGridFieldConfiguration(Type entityType, Guid dynamicReportGuid) : this()
        {
            EntityType = entityType;
            DynamicReportGuid = dynamicReportGuid;
        }

        /// <summary>
        /// Not stored with the field; the grid's configuration sets it after loading.
        /// </summary>
        [JsonIgnore]
        public Type EntityType { get; set; }

        public Guid DynamicReportGuid { get; set; }

        public DynamicGridField DynamicField { get; set; }

        public List<int> GroupsId { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return DynamicGridFieldsConfiguration.GridId(EntityType, DynamicReportGuid); }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            get { return DynamicField == null ? string.Empty : DynamicField.Guid.ToString(); }
        }

        [JsonIgnore]
        public string Description { get; set; }

        [JsonIgnore]
        public PermissionTypes PermissionType { get; set; }

        [JsonIgnore]
        public int UserId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// False when the text is not a field; the entity type is kept.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var stored = JsonConvert.DeserializeObject<DynamicGridFieldConfiguration>(objectString);
                if (stored == null)
                    return false;
                DynamicReportGuid = stored.DynamicReportGuid;
                DynamicField = stored.DynamicField ?? new DynamicGridField();
                GroupsId = stored.GroupsId ?? new List<int>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
