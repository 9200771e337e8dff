/*
 * Row type for a top-suppliers grid, whose attributes set each column's localized header, width,
 * sort mode and cell template.
 */
namespace RalnoRa.GC.Reports.Model
{
    #region Usings
    using System;
    using RalnoRa.GC.Reports.Data;
    using RalnoRa.Utils;
    using RalnoRa.Framework;
    using RalnoRa.Entities;
    using RalnoRa.Utils.Localization;
    #endregion

    public class TopSuppliersData 
    {
        [DisplayNameLocalized(32232)]     
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Numeric)]
        [ColumnWidth(80)]
        public string SupplierKeyId { get; set; }

        [DisplayNameLocalized(35168)]
        [EntityLinkCellTemplateAttribute(typeof(Entity), "SupplierKeyId")]
        [ColumnWidth(150)]
        public string SupplierName { get; set; }

        [DisplayNameLocalized(35172)]
        [AmountCellTemplateAttribute()]
        [ColumnWidth(80)]
        public decimal TotalNetAmount { get; set; }
    }
}
