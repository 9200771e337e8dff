/*
 * Describes a table of extra fields attached to a type: name, type name, order, permission value
 * and document or multi-registry flags. GetFullTableName builds the key used to find the field
 * definitions in GlobalVars.GlobalDictionaryExtraFieldsByTable. GetCustomFields turns those
 * definitions into CustomField columns prefixed with the table name and led by an Id column,
 * caching the list in _customFields. Clone is shallow, so a copy shares that cached list and
 * AllowedValuesKeys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ExtraFieldsTable
    {
        #region PRIVATE
        private string _guid;
        private int _order;
        private string _name;
        private string _typeName;
        private int _permissionType;
        private string _description;
        private bool _allowInDocuments;
        private bool _allowMultipleRegistries;
        private List<CustomField> _customFields;
        private List<object> _allowedValuesKeys;
        #endregion

        #region PROPERTIES
        [Browsable(false)]
        public string Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31603)]
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(35168)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Browsable(false)]
        public int PermissionType
        {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        [Browsable(false)]
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31072)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        public bool AllowInDocuments
        {
            get { return _allowInDocuments; }
            set { _allowInDocuments = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31072)]
        public bool AllowMultipleRegistries
        {
            get => _allowMultipleRegistries;
            set => _allowMultipleRegistries = value;
        }

        [Browsable(false)]
        public List<object> AllowedValuesKeys
        {
            get { return _allowedValuesKeys; }
            set { _allowedValuesKeys = value; }
        }
        #endregion


        public string GetFullTableName()
        {
            // Example: Name "Orders" and TypeName "Client" give "Orders_Client_extrafields".
            return _name + "_" + _typeName + "_extrafields";
        }


        public ExtraFieldsTable Clone()
        {
            return (ExtraFieldsTable)MemberwiseClone();
        }


        /// <summary>
        /// Returns an empty list when the table has no definitions in the global dictionary or when
        /// AllowMultipleRegistries is true.
        /// </summary>
        public List<CustomField> GetCustomFields()
        {
            List<CustomField> res = new List<CustomField>();

            if (GlobalVars.GlobalDictionaryExtraFieldsByTable.ContainsKey(this.GetFullTableName()) && !_allowMultipleRegistries)
            {
                // The Id column is always first, named "<Name>.Id" and typed int.
                CustomField defaultField = new CustomField(_name + ".Id", typeof(int));
                res.Add(defaultField);
                Dictionary<string, EntityExtraField> extraFields = GlobalVars.GlobalDictionaryExtraFieldsByTable[this.GetFullTableName()];
                // The cache is reused only when its count equals the number of definitions plus
                // one for the Id column. Example: 3 definitions need a 4-entry cache; otherwise
                // the list is rebuilt.
                if (_customFields == null || _customFields.Count != extraFields.Values.Count + 1)
                {
                    foreach (EntityExtraField extraField in extraFields.Values)
                    {
                        Type customType;
                        // LongText and Bitmap fields become string columns. Every other field
                        // keeps its own FieldType.
                        if (extraField.FieldType == typeof(LongText))
                            customType = typeof(string);
                        else if (extraField.FieldType == typeof(System.Drawing.Bitmap))
                            customType = typeof(string);
                        else
                            customType = extraField.FieldType;

                        defaultField = new CustomField(_name + "." + extraField.Name, customType);
                        res.Add(defaultField);
                    }
                    // The returned list is the cached instance itself, so a caller that changes it
                    // also changes what later calls return.
                    _customFields = res;
                }
                else
                    res = _customFields;
            }
            return res;
        }
    }
}
