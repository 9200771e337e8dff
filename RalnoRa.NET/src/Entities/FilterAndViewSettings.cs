using Newtonsoft.Json;
using System;
using System.ComponentModel;

using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Represents the default filter to show when open the admin grid. Can be by user or company
    /// if permission is set to user, Company is the default.
    /// PermissionType: 1 for user, 2 for company
    /// </summary>
    public class FilterAndViewSettings
    {
        #region Members

        /// <summary>
        /// Hash of the field values taken at construction, compared by HasChanges.
        /// </summary>
        private int _initialHashCode;
        private string _guid;
        private string _description;
        private int _userId;
        private string _typeName;
        private int _permissionType;
        private string _filterAndViewData;
        private AssetsType _assetsType;
        private string _saveId;

        #endregion

        /// <summary>
        /// Default builder for class FilterAndViewSettings.
        /// </summary>
        public FilterAndViewSettings()
        {
            _initialHashCode = ComputeStateHash();
        }

        #region Public Methods

        /// <summary>
        /// The Guid of the filter and view. 
        /// </summary>
        public string Guid { get { return _guid; } set { _guid = value; } }

        /// <summary>
        /// The description. 
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// The UserId who created the filter and view. 
        /// </summary>
        public int UserId { get { return _userId; } set { _userId = value; } }

        /// <summary>
        /// The type name. 
        /// </summary>
        public string TypeName { get { return _typeName; } set { _typeName = value; } }

        /// <summary>
        /// The permission type. 
        /// </summary>
        public int PermissionType { get { return _permissionType; } set { _permissionType = value; } }

        /// <summary>
        /// The Json data for the filter and view. 
        /// </summary>
        public string FilterAndViewData { get { return _filterAndViewData; } set { _filterAndViewData = value; } }

        /// <summary>
        /// The AssetType of the object reffered. 
        /// </summary>
        public AssetsType AssetsType { get { return _assetsType; } set { _assetsType = value; } }

        /// <summary>
        /// The SaveId of the configuration. 
        /// </summary>
        public string SaveId { get { return _saveId; } set { _saveId = value; } }

        /// <summary>
        /// Clone object
        /// </summary>
        public FilterAndViewSettings Clone()
        {
            return (FilterAndViewSettings)MemberwiseClone();
        }

        /// <summary>
        /// Check if something has changed in object
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;

        }

        private int ComputeStateHash()
        {
            return Hash.OfValues(_guid, _description, _userId, _typeName, _permissionType, _filterAndViewData, _assetsType,
                _saveId);
        }

        #endregion
    }
}
