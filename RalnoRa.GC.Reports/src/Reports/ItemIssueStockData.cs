/*
 * Extends the ItemIssueStock row with an item group id and description and with two supplier
 * columns read from the attached Item. The attributes place these four columns at visible indexes
 * 11 to 14. The supplier columns are read-only views of Item and stay null while Item is unset.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Entities.Items;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class ItemIssueStockData : ItemIssueStock
    {
        [DisplayNameLocalized(35199)]
        [EntityType(typeof(ItemGroupBE), nameof(GroupId), true)]
        [ColumnVisibleIndexAttribute(11)]
        [BrowsableFlags(BrowsableFlagTypes.Visible | BrowsableFlagTypes.ReadOnlyForm)]
        public int GroupId { get; set; }

        [DisplayNameLocalized(35200)]
        [ColumnVisibleIndexAttribute(12)]
        [ColumnWidth(200)]
        [BrowsableFlags(BrowsableFlagTypes.Visible | BrowsableFlagTypes.ReadOnlyForm)]
        public string GroupDescription { get; set; }

        [DisplayNameLocalized(30129)]
        [BrowsableFlags(BrowsableFlagTypes.Hidden | BrowsableFlagTypes.ReadOnlyForm)]
        public ItemBE Item { get; internal set; }

        [DisplayNameLocalized(32164)]
        [ColumnVisibleIndexAttribute(13)]
        [ColumnWidth(200)]
        [BrowsableFlags(BrowsableFlagTypes.Visible)]
        [EntityType(typeof (Entity), nameof (DefaultSupplierId), true)]
        [EntityLinkCellTemplate(typeof(Entity), null)]
        public string DefaultSupplierId => Item?.DefaultSupplierKeyId;

        [DisplayNameLocalized(32232)]
        [ColumnVisibleIndexAttribute(14)]
        [ColumnWidth(200)]
        [BrowsableFlags(BrowsableFlagTypes.Visible)]
        public string DefaultSupplierName => Item?.DefaultSupplierName;
    }
}
