/*
 * Holds a lightweight description of one displayed column: field, caption, visibility, position,
 * width, alignment and format. A System.Data DataColumn converts to it implicitly.
 */
using System.Data;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class BasicColumn
    {
        private bool _visible = true;
        public bool Visible { get { return _visible; } set { _visible = value; } }

        private string _fieldName;
        /// <summary>
        /// Setting the name also fills a blank caption, so a column named "Qty" with no caption
        /// shows "Qty". A caption set later replaces it.
        /// </summary>
        public string FieldName { get { return _fieldName; } set { _fieldName = value; if (string.IsNullOrWhiteSpace(_fieldCaption)) { _fieldCaption = _fieldName; } } }
        private string _fieldCaption;
        public string FieldCaption { get { return _fieldCaption; } set { _fieldCaption = value; } }
        public int VisibleIndex { get; set; }
        public double Width { get; set; }
        public ColumnHorizontalContentAlignment HorizontalAlignment { get; set; }

        public string Format { get; set; }

        public BasicColumn()
        {
        }

        public static implicit operator BasicColumn(DataColumn column)
        {
            BasicColumn bColumn = new BasicColumn();
            bColumn.FieldName = column.ColumnName;
            // Falls back to ColumnName when Caption is empty. This overwrites the caption the
            // FieldName setter copied just before.
            bColumn.FieldCaption = string.IsNullOrEmpty(column.Caption) ? column.ColumnName : column.Caption;
            bColumn.HorizontalAlignment = ColumnHorizontalContentAlignment.Default;
            return bColumn;
        }

    }
}
