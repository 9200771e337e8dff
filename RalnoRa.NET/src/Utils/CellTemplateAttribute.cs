using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Base of the grid column template attributes. DataTemplate names the template the grid
    /// uses, Parameters is handed to it, and IsCellTemplate says whether the template is copied
    /// into the column's CellTemplate (true) or the attribute itself is kept on the column
    /// (false, the default: the extendable-object template relies on it). Column copies these
    /// values in its CellTemplateAttribute setter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public abstract class CellTemplateAttribute : Attribute
    {
        private readonly bool _isCellTemplate;
        private readonly object _parameters;
        private ColumnHorizontalContentAlignment _horizontalContentAlignment = ColumnHorizontalContentAlignment.Default;
        private ColumnCustomSort.ColumnCustomSortMode _columnSortMode = ColumnCustomSort.ColumnCustomSortMode.None;

        protected CellTemplateAttribute()
        {
        }

        protected CellTemplateAttribute(bool isCellTemplate)
        {
            _isCellTemplate = isCellTemplate;
        }

        protected CellTemplateAttribute(object parameters)
        {
            _parameters = parameters;
        }

        public virtual string DataTemplate { get { return null; } }

        public virtual object Parameters { get { return _parameters; } }

        public virtual bool IsCellTemplate { get { return _isCellTemplate; } }

        public virtual ColumnHorizontalContentAlignment HorizontalContentAlignment
        {
            get { return _horizontalContentAlignment; }
            set { _horizontalContentAlignment = value; }
        }

        public virtual ColumnCustomSort.ColumnCustomSortMode ColumnSortMode
        {
            get { return _columnSortMode; }
            set { _columnSortMode = value; }
        }
    }

    /// <summary>
    /// A template given only by its name, e.g. the "cell_baseTemplate" Column creates to carry a
    /// sort mode.
    /// </summary>
    public class CustomCellTemplateAttribute : CellTemplateAttribute
    {
        private readonly string _dataTemplate;
        private readonly bool _isCellTemplate;
        private readonly object _parameters;

        /// <summary>
        /// isCellTemplate and parameters as in CellTemplateAttribute (e.g. a dynamic report
        /// column's own format template, with no parameters).
        /// </summary>
        public CustomCellTemplateAttribute(string dataTemplate, bool isCellTemplate = false, object parameters = null)
        {
            _dataTemplate = dataTemplate;
            _isCellTemplate = isCellTemplate;
            _parameters = parameters;
        }

        public override string DataTemplate { get { return _dataTemplate; } }

        public override bool IsCellTemplate { get { return _isCellTemplate; } }

        public override object Parameters { get { return _parameters; } }
    }

    /// <summary>
    /// Base of the templates that open another view from the cell.
    /// </summary>
    public abstract class LinkCellTemplateAttribute : CellTemplateAttribute
    {
        protected LinkCellTemplateAttribute()
        {
        }

        protected LinkCellTemplateAttribute(bool isCellTemplate) : base(isCellTemplate)
        {
        }

        public override string DataTemplate { get { return "cell_link"; } }
    }

    /// <summary>
    /// Carried by SensitiveDataCellTemplateAttribute: which value of the row is personal data and
    /// is masked when the user may not see it.
    /// </summary>
    public class SensitiveDataParameters
    {
        /// <param name="dataType">type that holds the value (for example a binary file type)</param>
        /// <param name="property">name of the property that is masked</param>
        /// <param name="ignoreAsSensitive">true when the value is never masked</param>
        public SensitiveDataParameters(Type dataType, string property, bool ignoreAsSensitive)
        {
            DataType = dataType;
            Property = property;
            IgnoreAsSensitive = ignoreAsSensitive;
        }

        public Type DataType { get; private set; }

        public string Property { get; private set; }

        public bool IgnoreAsSensitive { get; private set; }

        /// <summary>
        /// Property of the row that holds the entity the value belongs to.
        /// </summary>
        public string EntityProperty { get; set; }
    }
}
