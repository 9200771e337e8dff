namespace RalnoRa.Utils
{
    /// <summary>
    /// Base of the drop-down list templates. The template name comes from the
    /// ListCellTemplateAttributeParameters the subclass returns, else "cell_list".
    /// </summary>
    public abstract class ListCellTemplateAttribute : CellTemplateAttribute
    {
        protected ListCellTemplateAttribute()
        {
        }

        protected ListCellTemplateAttribute(bool isCellTemplate) : base(isCellTemplate)
        {
        }

        public override string DataTemplate
        {
            get
            {
                var parameters = Parameters as ListCellTemplateAttributeParameters;
                return parameters != null && parameters.DataTemplate != null ? parameters.DataTemplate : "cell_list";
            }
        }
    }

    /// <summary>
    /// Base of the search-box templates. The template name comes from the
    /// SearchCellTemplateAttributeParameters the subclass returns, else "cell_search".
    /// </summary>
    public abstract class SearchCellTemplateAttribute : CellTemplateAttribute
    {
        protected SearchCellTemplateAttribute()
        {
        }

        protected SearchCellTemplateAttribute(bool isCellTemplate) : base(isCellTemplate)
        {
        }

        public override string DataTemplate
        {
            get
            {
                var parameters = Parameters as SearchCellTemplateAttributeParameters;
                return parameters != null && parameters.DataTemplate != null ? parameters.DataTemplate : "cell_search";
            }
        }
    }

    /// <summary>
    /// Base of the key/value dictionary templates. The template name comes from the
    /// DictionaryCellTemplateAttributeParameters the subclass returns, else "cell_dictionary".
    /// </summary>
    public abstract class DictionaryCellTemplateAttribute : CellTemplateAttribute
    {
        protected DictionaryCellTemplateAttribute()
        {
        }

        protected DictionaryCellTemplateAttribute(bool isCellTemplate) : base(isCellTemplate)
        {
        }

        public override string DataTemplate
        {
            get
            {
                var parameters = Parameters as DictionaryCellTemplateAttributeParameters;
                return parameters != null && parameters.DataTemplate != null ? parameters.DataTemplate : "cell_dictionary";
            }
        }
    }
}
