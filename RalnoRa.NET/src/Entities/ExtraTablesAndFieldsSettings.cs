using Newtonsoft.Json;
using System;
using System.ComponentModel;

using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Class to store information about a preset of extra fields/tables show at end of each form in XD Free.
    /// </summary>
    public class ExtraTablesAndFieldsSettings
    {

        /// <summary>
        /// Hash of the field values captured at construction, compared by HasChanges.
        /// </summary>
        private int _initialHashCode;
        private string _guid;
        private int _userId;
        private string _data;
        private string _typeName;
        private string _description;
        private int _permissionType;
        private AssetsType _assetsType;
        private bool _allowInDocuments;
        /// <summary>
        /// A Type is included in JSON serialization unless ignored elsewhere, since only Label
        /// carries JsonIgnore.
        /// </summary>
        private Type _ownerType;

        /// <summary>
        /// Default builder for class ExtraTablesAndFieldsSettings.
        /// </summary>
        public ExtraTablesAndFieldsSettings()
        {
            _initialHashCode = ComputeStateHash();
        }

        /// <summary>
        /// The Guid of the filter and view. 
        /// </summary>
        public string Guid { get { return _guid; } set { _guid = value; } }

        /// <summary>
        /// The UserId who created the filter and view. 
        /// </summary>
        public int UserId { get { return _userId; } set { _userId = value; } }

        /// <summary>
        /// The Json data for the filter and view. 
        /// </summary>
        public string Data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// The type name. 
        /// </summary>
        public string TypeName { get { return _typeName; } set { _typeName = value; } }

        /// <summary>
        /// The description of the setting. 
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// The permission type. 
        /// </summary>
        public int PermissionType { get { return _permissionType; } set { _permissionType = value; } }

        /// <summary>
        /// The AssetType of the object reffered. 
        /// </summary>
        public AssetsType AssetsType { get { return _assetsType; } set { _assetsType = value; } }

        /// <summary>
        /// AllowInDocuments field
        /// </summary>
        public bool AllowInDocuments { get { return _allowInDocuments; } set { _allowInDocuments = value; } }

        /// <summary>
        /// Preset label
        /// </summary>
        [JsonIgnore]
        public string Label { get; set; }

        /// <summary>
        /// Indicates the type of object the setting is linked to
        /// </summary>
        [Browsable(false)]
        public Type OwnerType { get { return _ownerType; } set { _ownerType = value; } }

        /// <summary>
        /// Clone object
        /// </summary>
        public ExtraTablesAndFieldsSettings Clone() => (ExtraTablesAndFieldsSettings)MemberwiseClone();

        /// <summary>
        /// Check if something has changed in object
        /// </summary>
        public bool HasChanges() => (_initialHashCode == ComputeStateHash()) ? false : true;

        private int ComputeStateHash()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (_guid?.GetHashCode() ?? 0);
                hash = hash * 31 + _userId.GetHashCode();
                hash = hash * 31 + (_data?.GetHashCode() ?? 0);
                hash = hash * 31 + (_typeName?.GetHashCode() ?? 0);
                hash = hash * 31 + (_description?.GetHashCode() ?? 0);
                hash = hash * 31 + _permissionType.GetHashCode();
                hash = hash * 31 + _assetsType.GetHashCode();
                hash = hash * 31 + _allowInDocuments.GetHashCode();
                hash = hash * 31 + (_ownerType?.GetHashCode() ?? 0);
                hash = hash * 31 + (Label?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
