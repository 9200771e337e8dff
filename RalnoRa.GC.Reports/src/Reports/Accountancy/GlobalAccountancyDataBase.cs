/*
 * Holds one result row per tax for accountancy reports: the tax id and rate, plus net, tax, total
 * and holding tax amounts. Its attributes supply localized column captions and percentage or
 * amount cell templates, and GlobalAccountancyBase.GetValuesFromDataRow fills the values.
 */
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Reports.Accountancy
{
    public abstract class GlobalAccountancyDataBase
    {
        [DisplayNameLocalized(20073)]
        public int TaxId { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(14266)]
        public decimal TaxValue { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(10390)]
        public decimal TotalNetAmount { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(35137)]
        public decimal TotalTaxAmount { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(20015)]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Filled from the query column named TotalHoldingTaxValue.
        /// </summary>
        [AmountCellTemplate]
        [DisplayNameLocalized(30835)]
        public decimal TotalHoldingTaxAmount { get; set; }
    }
}
