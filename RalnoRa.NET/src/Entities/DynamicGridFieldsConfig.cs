using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The grid fields of a report as the versions before 403 kept them: one Config row per grid
    /// and user, Id "DGF_" and the type name (and "_" and the dynamic report's Guid), SecondaryId
    /// the user id, Data the JSON of the fields. UpdateScript403 reads them into
    /// DynamicGridFieldConfiguration rows.
    /// </summary>
    public class DynamicGridFieldsConfig : IConfig
    {
        private readonly Type _entityType;
        private readonly Guid _dynamicReportGuid;
        private string _secondaryId = string.Empty;

        public DynamicGridFieldsConfig()
        {
            DynamicFields = new List<DynamicGridField>();
        }

        /// <summary>
        /// dynamicReportId is the Guid text of the dynamic report, or empty.
        /// </summary>
        public DynamicGridFieldsConfig(Type entityType, string dynamicReportId) : this()
        {
            _entityType = entityType;
            Guid guid;
            _dynamicReportGuid = Guid.TryParse(dynamicReportId, out guid) ? guid : Guid.Empty;
        }

        public List<DynamicGridField> DynamicFields { get; set; }

        [JsonIgnore]
        public string Id
        {
            get { return DynamicGridFieldsConfiguration.GridId(_entityType, _dynamicReportGuid); }
        }

        [JsonIgnore]
        public string SecondaryId
        {
            get { return _secondaryId; }
        }

        public void SetSecondaryId(string secondaryId)
        {
            _secondaryId = secondaryId ?? string.Empty;
        }

        public Type GetEntityType()
        {
            return _entityType;
        }

        public Guid GetDynamicReportGuid()
        {
            return _dynamicReportGuid;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(DynamicFields);
        }

        /// <summary>
        /// Reads the fields, stored either as a list or as an object with DynamicFields; false
        /// when the text is neither.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            if (string.IsNullOrWhiteSpace(objectString))
                return false;
            try
            {
                List<DynamicGridField> fields;
                if (objectString.TrimStart().StartsWith("["))
                    fields = JsonConvert.DeserializeObject<List<DynamicGridField>>(objectString);
                else
                {
                    var stored = JsonConvert.DeserializeObject<DynamicGridFieldsConfig>(objectString);
                    fields = stored == null ? null : stored.DynamicFields;
                }
                if (fields == null)
                    return false;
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
