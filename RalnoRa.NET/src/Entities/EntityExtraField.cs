/*
 * Describes one user-defined extra field: its name, owning table, CLR type, length, required and
 * inactive flags, display formatting and an int-keyed map of values. FieldName joins TableName and
 * Name into "Table.Name". Setting FormatType clears Formatting and IsRegex, so format details must
 * be assigned after it. Clone copies the object and rebuilds the Values dictionary so a copy can
 * change its value list on its own. PropertyChanged is raised only when a caller invokes
 * RaisePropertyChanged; no setter here raises it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{


    public class EntityExtraField : ICloneable, INotifyPropertyChanged
    {

        #region PRIVATE
        private string guid;
        private int _order;
        private int _length;
        private int _groupId;
        private string _name;
        private bool _isRegex;
        private bool _required;
        private bool _inactive;
        private Type _fieldType;
        private Type _entityType;
        private Type _ownerType;
        private string _tableName;
        private string _description;
        /// <summary>
        /// Starts empty. The Formatting setter also turns null into empty, so the field is never
        /// null.
        /// </summary>
        private string _formatting = String.Empty;        
        private Dictionary<int, string> _values;
        /// <summary>
        /// Values are editable unless a caller turns this off.
        /// </summary>
        private bool _canEditValues = true;
        private ExtraFieldsDataSource _dataSource = ExtraFieldsDataSource.Default;
        private string _selectedDynamicReportGuid;
        private ExtraFieldFormatType _formatType;
        #endregion

        #region PROPERTIES
        [Browsable(false)]
        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31603)]
        [ColumnWidth(50)]
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(35168)]
        [ColumnWidth(100)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31072)]
        [ColumnWidth(100)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31575)]
        [ColumnWidth(100)]
        public Type FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(2039)]
        [ColumnWidth(80)]
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(14317)]
        [ColumnWidth(80)]
        public bool Required
        {
            get { return _required; }
            set { _required = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(30975)]
        [ColumnWidth(50)]
        public bool Inactive
        {
            get { return _inactive; }
            set { _inactive = value; }
        }

        [Browsable(false)]
        public ExtraFieldFormatType FormatType
        {
            get { return _formatType; }
            set
            {
                // Changing the format type drops any earlier pattern and regex flag. Example: set
                // Formatting and IsRegex first, then FormatType, and both are lost.
                _formatType = value;
                _formatting = String.Empty;
                _isRegex = false;
            }
        }

        [Browsable(false)]
        public string Formatting
        {
            get { return _formatting; }
            // Because null is stored as empty, HasFormatting only needs an emptiness check.
            set { _formatting = (value == null) ? String.Empty : value; }
        }

        [Browsable(false)]
        public bool IsRegex
        {
            get { return _isRegex; }
            set { _isRegex = value; }
        }

        [Browsable(false)]
        public ExtraFieldsDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }
        
        [Browsable(false)]
        public string SelectedDynamicReportGuid
        {
            get => _selectedDynamicReportGuid;
            set { _selectedDynamicReportGuid = value; }
        }

        [Browsable(false)]
        public Dictionary<int, string> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public List<string> BindingValues
        {
            get {
                // Builds a new list on every read, in the dictionary's enumeration order. Editing
                // the list does not change Values.
                return new List<string>(_values.Select(x => x.Value));
            }
        }

        #endregion

        public bool HasFormatting
        {
            get { return !String.IsNullOrEmpty(_formatting); }
        }

        public bool IsDynamicReportLookup
        {
            // True whenever a report guid is set, whatever DataSource holds.
            get => !String.IsNullOrEmpty(_selectedDynamicReportGuid);
        }


        public int GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [DisplayNameLocalized(30017)]
        [Browsable(false)]
        public Type EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        [Browsable(false)]
        public Type OwnerType
        {
            get { return _ownerType; }
            set { _ownerType = value; }
        }

        [Browsable(false)]
        public string FieldName
        {
            // Example: TableName "Orders" and Name "Code" give "Orders.Code". A null part
            // concatenates as empty, giving ".Code".
            get { return _tableName + "." + _name; }
        }

        [Browsable(false)]
        public bool CanEditValues
        {
            get { return _canEditValues; }
            set { _canEditValues = value; }
        }


        public object Clone()
        {
            // The shallow copy shares Type references and strings with the original. Only Values
            // is replaced below.
            EntityExtraField res = (EntityExtraField)MemberwiseClone();

            // Reads _values.Count, so Values must be assigned before Clone is called. The new
            // dictionary keeps the original comparer so key lookups behave the same.
            Dictionary<int, string> extraFieldDictionary = new Dictionary<int, string>(_values.Count, _values.Comparer);
            foreach (KeyValuePair<int, string> keyValue in _values)
            {
                extraFieldDictionary.Add(keyValue.Key, keyValue.Value == null ? null : (string)keyValue.Value.Clone());
            }

            // The clone gets its own dictionary, so adding or removing entries on one object does
            // not affect the other.
            res.Values = extraFieldDictionary;

            return res;
        }


        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
