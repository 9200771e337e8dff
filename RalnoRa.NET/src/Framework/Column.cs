/*
 * Describes one grid column: its field, caption, width, visibility, order, editability, alignment,
 * sort mode and cell template. The first values given to Visible, Editable and VisibleIndex are
 * remembered as defaults, so UpdateDefaultVisility can later restore visibility. Assigning
 * CellTemplateAttribute or CustomSortMode spreads values into CellTemplate,
 * CellTemplateParameters, alignment and sometimes FieldName, so the order of assignments changes
 * the result. UpdateVisility rearranges a whole list of columns from a list of visible field
 * names, and Visible, Editable and EnterKeyFocusable raise PropertyChanged when set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;
using System.Reflection;
using System.ComponentModel;
using static RalnoRa.Utils.ColumnCustomSort;
using Newtonsoft.Json;

namespace RalnoRa.Framework
{
    public class Column : ICloneable, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Reported through CustomSort. It becomes "Custom" once CustomSortMode is set to anything
        /// but None, and nothing sets it back.
        /// </summary>
        private string _customSort = "Default";
        /// <summary>
        /// -1 means no index has been recorded yet; the VisibleIndex setter stores its first value
        /// here.
        /// </summary>
        private int _visibleIndexDefault = -1;
        private ColumnHorizontalContentAlignment _horizontalContentAlignment = ColumnHorizontalContentAlignment.Default;
        private bool _visible;
        /// <summary>
        /// Null until Visible is first set; that first value becomes the remembered default.
        /// </summary>
        private bool? _visibleDefault = null;
        private bool _editable;
        /// <summary>
        /// Null until Editable is first set; that first value becomes EditableDefault.
        /// </summary>
        private bool? _editableDefault = null;
        private int _visibleIndex;
        private bool _fixedWidth;
        private bool _sort = true;
        private ColumnCustomSortMode _customSortMode = ColumnCustomSortMode.None;
        private bool _isPhoneNumber = false;
        private bool _isEmail = false;
        private bool _enterKeyFocusable = false;
        private string _expression = null;
        private bool _isDynamicGridField = false;
        private bool _isMandatoryInGrid;
        /// <summary>
        /// Only the name-and-caption constructor fills this, so FieldCaptionDefault stays null for
        /// columns built otherwise.
        /// </summary>
        private string _fieldCaptionDefault;
        private bool _isLatitude = false;
        private bool _isLongitude = false;

        /// <summary>
        /// Chains to Column(true), so Visible, its recorded default, Editable and its recorded
        /// default all start true.
        /// </summary>
        public Column() : this(true)
        {
        }

        public Column(bool visible = true)
        {
            Visible = visible;
            Editable = true;
        }

        /// <summary>
        /// The caption is stored as both the current and the default caption. CellTemplateAttribute
        /// is assigned while PropertyType is still null, so its FieldName rewrite cannot happen
        /// here. Visible and Editable are first assigned here, which fixes their defaults, and
        /// EnterKeyFocusable follows isEditable.
        /// </summary>
        public Column(string name, string caption, bool readOnly = false, CellTemplateAttribute cellTemplateAttribute = null, double width = 0, bool isVisible = true, bool isEditable = true)
        {
            this.FieldName = name;
            this.FieldCaption = caption;
            _fieldCaptionDefault = caption;
            this.ReadOnly = readOnly;
            this.CellTemplateAttribute = cellTemplateAttribute;
            this.Width = width;
            this.Visible = isVisible;
            this.Editable = isEditable;
            this.EnterKeyFocusable = isEditable;
        }

        [Browsable(false)]
        public string FieldName { get; set; }
        [Browsable(false)]
        public double Width { get; set; }


        [Browsable(true)]
        public string FieldCaption { get; set; }

        [Browsable(false)]
        public string FieldCaptionDefault { get { return _fieldCaptionDefault; } }

        [Browsable(false)]
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set
            {
                // The first assignment becomes the default: setting 3 then 7 leaves
                // VisibleIndexDefault at 3. Assigning -1 first records nothing, so the next value
                // becomes the default.
                if (_visibleIndexDefault == -1)
                {
                    _visibleIndexDefault = value;
                }
                _visibleIndex = value;
            }
        }

        [Browsable(false)]
        public int VisibleIndexDefault
        {
            // Reports 0 when no index was ever recorded.
            get { if (_visibleIndexDefault == -1) { return 0; } else { return _visibleIndexDefault; } }
        }

        [Browsable(false)]
        public bool Visible
        {
            get { return this._visible; }
            set
            {
                // Only the first assignment is remembered as the default. Later ones, including
                // those from UpdateVisility, change only the current value.
                if (!_visibleDefault.HasValue)
                {
                    _visibleDefault = value;
                }
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        [Browsable(false)]
        public bool VisibleDefault
        {
            // An unset default reads as false. The setter lets callers replace the remembered
            // value directly.
            get { if (_visibleDefault.GetValueOrDefault()) { return true; } else { return false; } }
            set { _visibleDefault = value; }
        }

        [Browsable(false)]
        public bool ReadOnly { get; set; }

        [Browsable(false)]
        public bool Editable
        {
            get { return this._editable; }
            set
            {
                if (!this._editableDefault.HasValue)
                {
                    this._editableDefault = value;
                }
                this._editable = value;
                OnPropertyChanged("Editable");
            }
        }


        [Browsable(false)]
        public bool EnterKeyFocusable
        {
            get { return this._enterKeyFocusable; }
            set
            {
                this._enterKeyFocusable = value;
                OnPropertyChanged("EnterKeyFocusable");
            }
        }

        [Browsable(false)]
        public bool FixedWidth
        {
            get { return this._fixedWidth; }
            set
            {
                this._fixedWidth = value;
            }
        }

        [Browsable(false)]
        public bool EditableDefault
        {
            // Reads false when Editable was never assigned. There is no setter, so the first
            // assignment to Editable stays the default.
            get { if (this._editableDefault.GetValueOrDefault()) { return true; } else { return false; } }
        }

        [Browsable(true)]
        [JsonIgnore]
        public string CellTemplate { get; set; }

        [Browsable(true)]
        public object CellTemplateParameters { get; set; }

        [Browsable(false)]
        public Type PropertyType { get; set; }

        private CellTemplateAttribute _cellTemplateAttribute;


        [Browsable(true)]
        [JsonIgnore]
        public CellTemplateAttribute CellTemplateAttribute
        {
            get { return _cellTemplateAttribute; }
            set
            {
                // Three cases follow: an attribute with a DataTemplate, one with only Parameters,
                // and anything else. The last case includes null and clears the template, the
                // parameters and the stored attribute.
                if (value != null && value.DataTemplate != null)
                {
                    // A non-default alignment on the attribute overrides the column's own.
                    if (value.HorizontalContentAlignment != ColumnHorizontalContentAlignment.Default)
                    {
                        _horizontalContentAlignment = value.HorizontalContentAlignment;
                    }
                    // A cell-template attribute is spread into CellTemplate and
                    // CellTemplateParameters rather than kept. Each is filled only when empty or
                    // when CellTemplate still holds "cell_baseTemplate", so a base template set
                    // earlier by CustomSortMode gets replaced. Parameters are checked before
                    // CellTemplate changes, because that check reads the old CellTemplate.
                    if (value.IsCellTemplate)
                    {
                        if (CellTemplateParameters == null || CellTemplate == "cell_baseTemplate")
                        {
                            CellTemplateParameters = value;
                        }
                        if (CellTemplate == null || CellTemplate == "cell_baseTemplate")
                        {
                            CellTemplate = value.DataTemplate;
                        }
                        // Pushes the column's sort mode and alignment into the parameter object,
                        // so a sort mode or alignment set before this attribute is kept.
                        if (CellTemplateParameters != null && CellTemplateParameters is CellTemplateAttribute)
                        {
                            if (_customSortMode != ColumnCustomSortMode.None)
                            {
                                ((CellTemplateAttribute)CellTemplateParameters).ColumnSortMode = _customSortMode;
                            }
                            if (_horizontalContentAlignment != ColumnHorizontalContentAlignment.Default)
                            {
                                ((CellTemplateAttribute)CellTemplateParameters).HorizontalContentAlignment = _horizontalContentAlignment;
                            }
                        }
                        // After a cell-template attribute is assigned, the getter returns null.
                        _cellTemplateAttribute = null;
                    }
                    else
                    {
                        // Other attributes are stored as given. The
                        // "cell_extendableObject_customValue" template also serves as its own
                        // parameters.
                        _cellTemplateAttribute = value;
                        if (value.DataTemplate == "cell_extendableObject_customValue")
                        {
                            CellTemplateParameters = value;
                        }
                    }
                }
                else if (value != null && value.DataTemplate == null && value.Parameters != null)
                {
                    // A parameters-only attribute clears any template, then may redirect the field
                    // to a nested property.
                    CellTemplate = null;
                    CellTemplateParameters = null;
                    _cellTemplateAttribute = null;
                    if (value.Parameters is RalnoRa.Utils.ObjectDisplayPropertyParameters)
                    {
                        ObjectDisplayPropertyParameters param = (ObjectDisplayPropertyParameters)value.Parameters;
                        if (this.PropertyType != null)
                        {
                            // Rewrites the field only when PropertyType has a public property with
                            // that name. For example, FieldName "Customer" with PropName "Name"
                            // becomes "Customer.Name".
                            if (this.PropertyType.GetProperties().FirstOrDefault(x => x.Name == param.PropName) != null)
                            {
                                this.FieldName = string.Format("{0}.{1}", FieldName, param.PropName);
                            }
                        }
                    }
                }
                else
                {
                    CellTemplate = null;
                    CellTemplateParameters = null;
                    _cellTemplateAttribute = null;
                }
            }
        }

        [Browsable(true)]
        public string CustomSort { get { return _customSort; } }

        [Browsable(true)]
        public ColumnCustomSortMode CustomSortMode
        {
            get { return _customSortMode; }
            set
            {
                _customSortMode = value;
                // Any mode other than None switches CustomSort to "Custom"; choosing None later
                // leaves CustomSort as it was.
                if (_customSortMode != ColumnCustomSortMode.None)
                {
                    _customSort = "Custom";
                    // StringNumber updates existing attribute parameters with the sort mode. When
                    // no stored attribute and no parameters exist yet, it assigns a base template
                    // attribute through the CellTemplateAttribute setter above.
                    if (_customSortMode == ColumnCustomSortMode.StringNumber)
                    {
                        if (this.CellTemplateParameters != null && this.CellTemplateParameters is CellTemplateAttribute)
                        {
                            ((CellTemplateAttribute)CellTemplateParameters).ColumnSortMode = _customSortMode;
                        }
                        else
                        {
                            if (_cellTemplateAttribute == null && this.CellTemplateParameters == null)
                            {
                                this.CellTemplateAttribute = new CustomCellTemplateAttribute("cell_baseTemplate") { ColumnSortMode = _customSortMode, HorizontalContentAlignment = ColumnHorizontalContentAlignment.Right };
                            }
                        }
                        // Applied after that branch, so a StringNumber column is right-aligned
                        // whichever path ran.
                        this._horizontalContentAlignment = ColumnHorizontalContentAlignment.Right;

                    }
                }
            }
        }

        [Browsable(true)]
        public ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get { return _horizontalContentAlignment; }
            // A plain store. Unlike CellTemplateAttribute and CustomSortMode, it does not update
            // existing cell-template parameters.
            set
            {
                _horizontalContentAlignment = value;
            }
        }
        [Browsable(false)]
        [JsonIgnore]
        public string UnboundType
        {
            // Maps PropertyType to a type name, checked in order. A null PropertyType and anything
            // unmatched give "Object", including nullable types such as decimal? and other integer
            // sizes such as short.
            get
            {
                if (this.PropertyType == null)
                {
                    return "Object";
                }
                else if ((this.PropertyType == typeof(System.Decimal)) || (this.PropertyType == typeof(RalnoRa.Utils.AmountCellTemplateAttribute)))
                {
                    return "Decimal";
                }
                else if (this.PropertyType == typeof(System.DateTime))
                {
                    return "DateTime";
                }
                else if (this.PropertyType == typeof(Date))
                {
                    return "DateTime";
                }
                else if ((this.PropertyType == typeof(bool) || this.PropertyType == typeof(System.Boolean)))
                {
                    return "Boolean";
                }
                else if ((this.PropertyType == typeof(System.Int32) || this.PropertyType == typeof(System.Int64)))
                {
                    return "Integer";
                }
                else if (this.PropertyType == typeof(System.String))
                {
                    return "String";
                }
                return "Object";
            }
        }

        /// <summary>
        /// Makes a shallow copy. The clone shares CellTemplateParameters, the stored attribute,
        /// PropertyType and the current PropertyChanged subscribers, and keeps the recorded
        /// defaults.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// A null or empty visibleColumns leaves every column untouched. Listed fields become
        /// visible with their 1-based list position, and the others are hidden with index -2. For
        /// example, the list ["B","A"] gives B index 1, A index 2 and the others -2; a name listed
        /// twice takes its first position.
        /// </summary>
        public static void UpdateVisility(IList<Column> columns, List<string> visibleColumns, bool withSort = false)
        {
            if (visibleColumns != null && visibleColumns.Count > 0)
            {
                foreach (Column col in columns)
                {
                    if (visibleColumns.Contains(col.FieldName))
                    {
                        col.Visible = true;
                        col.VisibleIndex = visibleColumns.IndexOf(col.FieldName) + 1;
                    }
                    else
                    {
                        col.Visible = false;
                        col.VisibleIndex = -2;
                    }
                }
                
                // OrderBy is stable, so hidden columns (-2) come first in their original order,
                // then visible ones by list position. ToList materializes the sorted copy before
                // Clear, because OrderBy reads lazily from the same list being cleared.
                if (withSort)
                {
                    var sortedListItems = columns.OrderBy(x => x.VisibleIndex).ToList();
                    columns.Clear();

                    foreach (Column value in sortedListItems)
                    {
                        columns.Add(value);
                    }
                }
            }
        }

        /// <summary>
        /// Restores each column's visibility from the column with the same FieldName in
        /// defaultColumns, using that column's first recorded Visible value (false if none).
        /// Columns with no match keep their state. Two defaults sharing a FieldName make
        /// SingleOrDefault throw, a default with a null FieldName throws on Equals, and a
        /// non-Column item in columns fails the foreach cast.
        /// </summary>
        public static void UpdateDefaultVisility(IEnumerable columns, List<Column> defaultColumns)
        {
            foreach (Column col in columns)
            {
                Column dCol = defaultColumns.SingleOrDefault(c => c.FieldName.Equals(col.FieldName));
                if (dCol != null)
                {
                    col.Visible = dCol.VisibleDefault;
                }
            }
        }

        public bool Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }

        public bool IsPhoneNumber
        {
            get { return _isPhoneNumber; }
            set { _isPhoneNumber = value; }
        }
        public bool IsEmail
        {
            get { return _isEmail; }
            set { _isEmail = value; }
        }

        public string Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }

        [Browsable(false)]
        public bool IsDynamicGridField
        {
            get { return _isDynamicGridField; }
            set { _isDynamicGridField = value; }
        }

        [Browsable(false)]
        public bool IsMandatoryInGrid
        {
            get { return _isMandatoryInGrid; }
            set { _isMandatoryInGrid = value; }
        }
        public bool IsLatitude
        {
            get { return _isLatitude; }
            set { _isLatitude = value; }
        }
        public bool IsLongitude
        {
            get { return _isLongitude; }
            set { _isLongitude = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local, so an unsubscribe between the null check and the call
        /// cannot leave a null to invoke.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
