/*
 * Holds one row of item stock linked to an issue, shaped for display in lists. Attributes on each
 * property set whether it shows in lists, its caption, its column width and its cell template.
 * Most values are plain settable data filled by whoever builds the row. ItemDescription is the
 * exception: it is not stored but is looked up from a shared global item dictionary by ItemKeyId
 * each time it is read.
 */
using System;
using System.ComponentModel;

using RalnoRa.Utils;

namespace RalnoRa.Entities.Items;

public class ItemIssueStock
{
    [Browsable(false)]
    public Guid IssueGuid { get; set; }

    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [EntityType(typeof(ItemBE), "ItemIssue.ItemKeyId", true)]
    [DisplayNameLocalized(39596)]
    [EntityLinkCellTemplate(typeof(ItemBE), null)]
    public string ItemKeyId { get; set; }

    [DisplayNameLocalized(70)]
    [ColumnWidth(200)]
    public string ItemDescription
    {
        get
        {
            // The lookup runs on every read, so a change in the shared dictionary shows at once. A
            // key with no entry gives an empty string rather than null.
            if (Utils.GlobalVars.GlobalDictionaryItems.TryGetValue(this.ItemKeyId, out var itemBE))
            {
                return itemBE.Description;
            }

            return "";
        }
    }

    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [DisplayNameLocalized(46606)]
    public string IssueId { get; set; }


    /// <summary>
    /// Hidden from lists, where WarehouseDescription is the column shown instead.
    /// </summary>
    [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
    public int WarehouseId { get; set; }

    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [DisplayNameLocalized(39602)]
    public string WarehouseDescription { get; set; }

    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [QuantityCellTemplate(EDocumentType.Stock)]
    [DisplayNameLocalized(39603)]
    public decimal AvailableQuantity { get; set; }


    [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
    [QuantityCellTemplate(EDocumentType.Stock)]
    [ColumnWidth(200)]
    [DisplayNameLocalized(32119)]
    public decimal CustomerConsignmentQuantity { get; set; }

    [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
    [QuantityCellTemplate(EDocumentType.Stock)]
    [ColumnWidth(200)]
    [DisplayNameLocalized(32121)]
    public decimal SupplierConsignmentQuantity { get; set; }

    /// <summary>
    /// Week and year are kept as two separate integers, each shown with a date cell template.
    /// </summary>
    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [DateCellTemplate(false, false)]
    [ColumnWidth(150)]
    [DisplayNameLocalized(46607)]
    public int ReturnWeek { get; set; }

    [BrowsableFlags(BrowsableFlagTypes.InLists)]
    [DateCellTemplate(false, false)]
    [ColumnWidth(150)]
    [DisplayNameLocalized(46608)]
    public int ReturnYear { get; set; }

    /// <summary>
    /// The item's retail price, where the stock query brings it.
    /// </summary>
    [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
    public decimal RetailPrice { get; set; }
}
