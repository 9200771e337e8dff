/*
 * Defines the row types for entity total reports. TotalByEntityData holds an entity key, name,
 * salesman id and total, and TotalSalesByEntityData adds postal code, cost and profit. Attributes
 * give each column a localized header key, a width and a cell template.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(TK.Reports.TotalByEntity)]
    public class TotalByEntityData
    {
        /// <summary>
        /// The sensitive-data attribute names the Entity type, its KeyId property and this row's
        /// EntityKeyId as key; Name below reuses that same key.
        /// </summary>
        [DisplayNameLocalized(TK.Reports.Data.EntityKeyId)]
        [ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.SortUsingKey)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "KeyId", nameof(EntityKeyId))]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(TK.Reports.Data.Name)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "Name", nameof(EntityKeyId))]
        public string Name { get; set; }

        /// <summary>
        /// SalesmanId points to UserBE by its Id property and is its own key, unlike the Entity
        /// columns, which are keyed by EntityKeyId.
        /// </summary>
        [DisplayNameLocalized(TK.Reports.Data.Salesman)]
        [ColumnWidth(100)]
        [EntityType(typeof(UserBE), "SalesmanId", true)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [SensitiveDataCellTemplateAttribute(typeof(UserBE), "Id", nameof(SalesmanId))]
        public int SalesmanId { get; set; }

        [DisplayNameLocalized(TK.Reports.Data.Total)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public decimal Total { get; set; }
    }

    [ClassTranslation(TK.Reports.TotalSalesByEntity)]
    public class TotalSalesByEntityData: TotalByEntityData
    {
        [DisplayNameLocalized(TK.Reports.Data.PostalCode)]
        [ColumnWidth(150)]
        public string PostalCode { get; set; }

        [DisplayNameLocalized(TK.Reports.Data.TotalCost)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public decimal TotalCost { get; set; }

        [DisplayNameLocalized(TK.Reports.Data.TotalProfit)]
        [ColumnWidth(100)]
        [AmountCellTemplate()]
        public decimal TotalProfit { get; set; }
    }
}
