/*
 * Holds one report row as plain auto-properties with no logic of its own, so all presentation
 * rules live in the attributes and take effect only when some consumer reads them through
 * reflection. Item and entity each appear twice: as key and text strings, and again as full ItemBE
 * and Entity objects. Group, currency and terminal are kept only as numeric ids.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Row model for a totals-by-item-and-entity grid. The attributes set each column's width,
    /// caption, cell template and display order.
    /// </summary>
    [ClassTranslation(45608)]
    public class TotalByItemAndEntity
    {
        /// <summary>
        /// The item key and description take positions 1 and 2. Only the key gets a link template
        /// to ItemBE, so the description renders as plain text.
        /// </summary>
        [ColumnWidth(150)]
        [DisplayNameLocalizedAttribute(35124)]
        [EntityLinkCellTemplateAttribute(typeof(ItemBE))]
        [ColumnVisibleIndex(1)]
        public string ItemKeyId
        {
            get;
            set;
        }
        [ColumnWidth(250)]
        [DisplayNameLocalizedAttribute(35125)]
        [ColumnVisibleIndex(2)]
        public string ItemDescription
        {
            get;
            set;
        }
        /// <summary>
        /// The entity key is sorted first and shown through the sensitive-data template for Entity,
        /// like the name below.
        /// </summary>
        [EntityLinkCellTemplateAttribute(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.First)]
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [DisplayNameLocalizedAttribute(35173)]
        [ColumnWidth(75)]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "EntityKeyId", "Entity")]
        [ColumnVisibleIndex(3)]
        public string EntityKeyId
        {
            get;
            set;
        }
        /// <summary>
        /// The name uses the same sensitive-data template as the key but reads the "Name" member
        /// instead of "EntityKeyId". It has no link template of its own.
        /// </summary>
        [ColumnWidth(300)]
        [DisplayNameLocalizedAttribute(35174)]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "Name", "Entity")]
        [ColumnVisibleIndex(4)]
        public string EntityName
        {
            get;
            set;
        }
        /// <summary>
        /// A decimal defaults to 0 when the producer never sets it, so an unfilled row shows zero
        /// rather than blank. Quantity uses its own template, unlike the four amount columns that
        /// follow.
        /// </summary>
        [DisplayNameLocalizedAttribute(35128)]
        [QuantityCellTemplate]
        [ColumnVisibleIndex(5)]
        public decimal Quantity
        {
            get;
            set;
        }
        /// <summary>
        /// The class computes nothing among Total, TotalTaxes, TotalGrossAmount and TotalDiscounts,
        /// so whoever fills the row must keep them consistent.
        /// </summary>
        [DisplayNameLocalizedAttribute(35132)]
        [AmountCellTemplate]
        [ColumnVisibleIndex(6)]
        public decimal Total
        {
            get;
            set;
        }
        [DisplayNameLocalizedAttribute(35276)]
        [AmountCellTemplate]
        [ColumnVisibleIndex(7)]
        public decimal TotalTaxes
        {
            get;
            set;
        }
        /// <summary>
        /// Attribute order has no meaning in C#, so listing AmountCellTemplate first here changes
        /// nothing.
        /// </summary>
        [AmountCellTemplate]
        [DisplayNameLocalizedAttribute(35274)]
        [ColumnVisibleIndex(8)]
        public decimal TotalGrossAmount
        {
            get;
            set;
        }
        [DisplayNameLocalizedAttribute(35273)]
        [AmountCellTemplate]
        [ColumnVisibleIndex(9)]
        public decimal TotalDiscounts
        {
            get;
            set;
        }
        /// <summary>
        /// The visible indexes jump from 9 to 16, leaving room for columns 10 to 15 between
        /// discounts and group.
        /// </summary>
        [ColumnWidth(60)]
        [DisplayNameLocalizedAttribute(35126)]
        [EntityLinkCellTemplateAttribute(typeof(ItemGroupBE))]
        [ColumnVisibleIndex(16)]
        public int GroupId
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike GroupId, the description has no link template.
        /// </summary>
        [DisplayNameLocalizedAttribute(35127)]
        [ColumnWidth(150)]
        [ColumnVisibleIndex(17)]
        public string GroupDescription
        {
            get;
            set;
        }
        /// <summary>
        /// The row keeps only the numeric currency id and has no currency text field.
        /// </summary>
        [CurrencyNameCellTemplate]
        [ColumnWidth(60)]
        [DisplayNameLocalizedAttribute(35042)]
        [ColumnVisibleIndex(18)]
        public int CurrencyId
        {
            get;
            set;
        }
        /// <summary>
        /// An unset terminal stays 0, because int cannot be null.
        /// </summary>
        [ColumnWidth(60)]
        [DisplayNameLocalizedAttribute(35048)]
        [EntityLinkCellTemplateAttribute(typeof(TerminalBE))]
        [ColumnVisibleIndex(19)]
        public int Terminal
        {
            get;
            set;
        }
        /// <summary>
        /// Item and Entity are only shown where the matching browsable flag is enabled; they are
        /// objects for linking, not plain values.
        /// </summary>
        [BrowsableFlagsAttribute(BrowsableFlagTypes.Item)]
        [DisplayNameLocalizedAttribute(30129)]
        [ColumnVisibleIndex(20)]
        public ItemBE Item
        {
            get;
            set;
        }
        /// <summary>
        /// No code ties this object to EntityKeyId or EntityName. Setting one of them leaves the
        /// others unchanged.
        /// </summary>
        [BrowsableFlagsAttribute(BrowsableFlagTypes.Entity)]
        [DisplayNameLocalizedAttribute(30007)]
        [ColumnVisibleIndex(21)]
        public Entity Entity
        {
            get;
            set;
        }
    }
}
