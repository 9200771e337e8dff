/*
 * Defines the shapes for a customer age-balance listing: one row per entity with unexpired and
 * expired amounts, four period buckets and totals, plus a summary with overall amounts and three
 * interval bounds. Attributes on the row properties carry localized captions, column widths and
 * cell templates for its columns. The summary turns its bounds into four localized range labels,
 * each range starting one past the previous bound.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Printing;
using RalnoRa.Utils.Localization;
using System;
using RalnoRa.Data;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31509)]
    public class CustomerAgeBalanceData
    {
        /// <summary>
        /// Held as text, but ColumnCustomSort sorts it by its numeric content.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.OnlyNumbers)]
        [DisplayNameLocalized(35173)]
        [ColumnWidth(75)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "Entity")]
        public string KeyId { get; set; }

        [DisplayNameLocalized(35174)]
        [ColumnWidth(300)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "Entity")]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(35175)]
        [ColumnWidth(80)]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entities.Entity.Vat), "Entity")]
        public string EntityVat { get; set; }

        [DisplayNameLocalized(31610)]
        [ColumnWidth(70)]
        [SensitiveDataCellTemplate(typeof(Entity), "SalesMan", "Entity")]
        public int EntitySalesman { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.CreateNotBrowsable)]
        [DisplayNameLocalized(30007)]
        public Entity Entity { get; set; }

        [DisplayNameLocalized(35176)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Unexpired { get; set; }

        [DisplayNameLocalized(35177)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Expired { get; set; }

        [DisplayNameLocalized(35178)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Period1 { get; set; }

        [DisplayNameLocalized(35179)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Period2 { get; set; }

        [DisplayNameLocalized(35180)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Period3 { get; set; }

        [DisplayNameLocalized(35181)]
        [AmountCellTemplate]
        public decimal Period4 { get; set; }

        [DisplayNameLocalized(35182)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        public decimal Total { get; set; }

        /// <summary>
        /// InvoicedTotal and PaidTotal are the only row properties flagged DefaultBrowsable; Entity
        /// is the only one flagged CreateNotBrowsable.
        /// </summary>
        [DisplayNameLocalized(40074)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.DefaultBrowsable)]
        public decimal InvoicedTotal { get; set; }

        [DisplayNameLocalized(40075)]
        [ColumnWidth(80)]
        [AmountCellTemplate]
        [BrowsableFlags(BrowsableFlagTypes.DefaultBrowsable)]
        public decimal PaidTotal { get; set; }
    }

    public class CustomerAgeBalanceSummary
    {
        public decimal Balance { get; set; }
        public decimal Unexpired { get; set; }
        public decimal Due0To30Days { get; set; }
        public decimal Due30To60Days { get; set; }
        public decimal Due60To90Days { get; set; }
        public decimal DueMore90Days { get; set; }
        /// <summary>
        /// The bounds should ascend, since each label starts one past the previous bound and the
        /// last label uses Interval3 alone.
        /// </summary>
        public int Interval1 { get; set; }
        public int Interval2 { get; set; }
        public int Interval3 { get; set; }
        /// <summary>
        /// With bounds 30, 60 and 90 the labels receive 0 and 30, 31 and 60, 61 and 90, and finally
        /// 90 alone under translation key 40322.
        /// </summary>
        public string Interval1Holder => Language.Translate(40321, new string[] { "0", Interval1.ToString() });
        public string Interval2Holder => Language.Translate(40321, new string[] { (Interval1 + 1).ToString(), Interval2.ToString() });
        public string Interval3Holder => Language.Translate(40321, new string[] { (Interval2 + 1).ToString(), Interval3.ToString() });
        public string Interval4Holder => Language.Translate(40322, new string[] { Interval3.ToString() });
    }
}
