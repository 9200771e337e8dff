/*
 * Three attributes that give fixed template keys: text, with an optional maximum length, tax item
 * and promo type. Only the text attribute reports itself as a cell template.
 */
namespace RalnoRa.Utils
{
    public class TextCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_text";
        public TextCellTemplateAttribute() { }
        public TextCellTemplateAttribute(int textMaxLength)
        {
            MaxLength = textMaxLength;
        }

        public override string DataTemplate { get { return _dataTemplate; } }

        public override bool IsCellTemplate { get { return true; } }

        /// <summary>
        /// Stays 0 when the parameterless constructor is used and the property is not set in the
        /// attribute usage.
        /// </summary>
        public int MaxLength { get; set; }
    }

    public class TaxCellTemplateAttribute : CellTemplateAttribute
    {
        private const string _dataTemplate = "cell_taxItem";
        public TaxCellTemplateAttribute()
        {

        }
        public override string DataTemplate { get { return _dataTemplate; } }

        public override bool IsCellTemplate { get { return false; } }
    }

    public class PromoTypeCellTemplateAttribute : CellTemplateAttribute
    {
        public PromoTypeCellTemplateAttribute()
        {
        }
        private const string _dataTemplate = "cell_promoType";
        public override string DataTemplate { get { return _dataTemplate; } }
        public override bool IsCellTemplate { get { return false; } }
    }
}
