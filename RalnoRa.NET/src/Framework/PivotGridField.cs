/*
 * Plain data holder describing one pivot grid field: its name, caption, bound field name, area and
 * cell format. Each property simply reads and writes its private backing field, with no validation
 * or change notification.
 */
namespace RalnoRa.Framework
{
    public class PivotGridField
    {
        /// <summary>
        /// The string fields stay null until set, and _area holds the enum's zero value until set.
        /// </summary>
        private string _name;
        private string _caption;
        private string _fieldName;
        private PivotFieldArea _area;
        private string _cellFormat;

        /// <summary>
        /// Name of the field
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Caption
        /// </summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }
        
        /// <summary>
        /// Field Name
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// Area
        /// </summary>
        public PivotFieldArea Area
        {
            get { return _area; }
            set { _area = value; }
        }

        /// <summary>
        /// Cell Format
        /// </summary>
        public string CellFormat
        {
            get { return _cellFormat; }
            set { _cellFormat = value; }
        }
    }
}
