/*
 * Row type for CustomerSalesReport: GetValuesFromDataTable fills it from the query columns by
 * position, and the attributes give each grid column a localized caption and a width. KeyId, Name
 * and Vat also carry SensitiveDataCellTemplate with Entity and KeyId as the lookup key.
 */
namespace RalnoRa.GC.Reports.Model
{
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    [ClassTranslation(30059)]
    public class CustomerSalesData
    {
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
        [DisplayNameLocalized(35167)]
        [ColumnWidth(75)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "KeyId")]
        public string KeyId { get; set; }

        [DisplayNameLocalized(35168)]
        [ColumnWidth(300)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "KeyId")]
        public string Name { get; set; }

        [DisplayNameLocalized(31617)]
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), "Vat", "KeyId")]
        public string Vat { get; set; }

        [DisplayNameLocalized(35169)]
        [ColumnWidth(75)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35170)]
        [ColumnWidth(300)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35171)]
        [ColumnWidth(75)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(35172)]
        [ColumnWidth(80)]
        public decimal Total { get; set; }

        /// <summary>
        /// Stored as decimal, although the report reads the cell as int, which widens without loss.
        /// </summary>
        [DisplayNameLocalized(31616)]
        [ColumnWidth(70)]
        public decimal Terminal { get; set; }
    }
}
