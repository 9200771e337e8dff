/*
 * Row type for the per-customer holding-taxes report: customer key, name, VAT number, holding-tax
 * rate and summed tax amount, each tagged with a localized title and a grid cell template.
 */
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31515)]
    public class TotalCustomerHoldingTaxesData
    {
        /// <summary>
        /// The sensitive-data templates on all three string properties name "EntityKeyId" as their
        /// key property, so renaming this property means updating those strings too.
        /// </summary>
        [DisplayNameLocalized(35205)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35206)]
        [ColumnWidth(400)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(31609)]
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", "EntityKeyId")]
        public string EntityVat { get; set; }

        [DisplayNameLocalized(35207)]
        [PercentageCellTemplate]
        [ColumnWidth(200)]
        public decimal HoldingTaxValue { get; set; }

        [DisplayNameLocalized(35208)]
        [AmountCellTemplate]
        [ColumnWidth(180)]
        public decimal TotalHoldingTaxes { get; set; }
    }
}
