/*
 * Attribute that only carries a column's visible index in a parameters object; it has no template
 * key and is never a cell template.
 */
namespace RalnoRa.Utils
{
    public class ColumnVisibleIndexCellTemplateParameters
    {
        /// <summary>
        /// The -1 default applies only to parameters built outside this attribute, because the
        /// attribute's constructor always sets the index.
        /// </summary>
        private int _visibleIndex = -1;

        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set { _visibleIndex = value; }
        }
    }
    
    public class ColumnVisibleIndexAttribute : CellTemplateAttribute
    {
        public ColumnVisibleIndexAttribute(int visibleIndex)
        {
            this._parameters = new ColumnVisibleIndexCellTemplateParameters() { VisibleIndex = visibleIndex };
        }

        /// <summary>
        /// A null key, together with IsCellTemplate false, marks this attribute as carrying column
        /// settings only.
        /// </summary>
        private const string _dataTemplate = null;
        public override string DataTemplate { get { return _dataTemplate; } }

        public override bool IsCellTemplate { get { return false; } }

        private ColumnVisibleIndexCellTemplateParameters _parameters;
        public override object Parameters { get { return this._parameters; } }
    }
}
