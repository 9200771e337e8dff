/*
 * Holds one row of a detailed sales report, which is either an item-group row (IsFamily set) or an
 * item row with quantity, amounts and its source document. Attributes on each property set the
 * localized header, the column width and the cell template, and Browsable(false) hides key fields
 * that the row still carries.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model {
    [ClassTranslation(31528)]
    public class DetailSalesTreeData {
        [DisplayNameLocalized(35091)]
        [ColumnWidth(220)]
        public string ItemGroupDescription { get; set; }

        [Browsable(false)]
        public int ItemGroupId { get; set; }

        [DisplayNameLocalized(35090)]
        [EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int? ItemGroupIdHolder {
            // The getter returns ItemGroupId only when IsFamily is true and null otherwise, so the
            // group link shows only on family rows. For example, IsFamily true with ItemGroupId 7
            // gives 7, and IsFamily false gives null.
            get {
                if (this.IsFamily) return this.ItemGroupId;
                return null;
            }
        }

        /// <summary>
        /// This hidden parent group id travels with the row and is never shown as a column.
        /// </summary>
        [Browsable(false)]
        public int ItemGroupIdParent { get; set; }

        [Browsable(false)]
        public bool IsFamily { get; set; }

        /// <summary>
        /// The EntityType attribute ties this string to the ItemKeyId of ItemBE.
        /// </summary>
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [DisplayNameLocalized(35088)]
        [ColumnWidth(120)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35089)]
        [ColumnWidth(180)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35093)]
        [QuantityCellTemplate(EDocumentType.SalesPos)]
        [ColumnWidth(80)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(39373)]
        [AmountCellTemplate(true)]
        [ColumnWidth(100)]
        public decimal? UnitPrice { get; set; }

        [DisplayNameLocalized(39374)]
        [AmountCellTemplate(true)]
        [ColumnWidth(100)]
        public decimal TotalAmount { get; set; }

        [DisplayNameLocalized(39375)]
        [PercentageCellTemplate(HorizontalContentAlignment = ColumnHorizontalContentAlignment.Right)]
        [ColumnWidth(100)]
        public decimal Percentage { get; set; }

        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("TypeKeyId", DocTypeField.Document, "DocumentGuid")]
        [ColumnWidth(100)]
        public string DocShortName { get; set; }

        /// <summary>
        /// This field is hidden even though it has a header and a width.
        /// </summary>
        [DisplayNameLocalized(35047)]
        [ColumnWidth(50)]
        [Browsable(false)]
        public int Series { get; set; }

        [DisplayNameLocalized(35044)]
        [Browsable(false)]
        [ColumnWidth(50)]
        public string TypeKeyId { get; set; }

        [DisplayNameLocalized(35046)]
        [Browsable(false)]
        [ColumnWidth(50)]
        public int Number { get; set; }

        [DisplayNameLocalized(35056)]
        [ColumnWidth(80)]
        public DateTime? CloseDate { get; set; }

        [DisplayNameLocalized(20076)]
        [ColumnWidth(80)]
        public DateTime? DueDate { get; set; }

        [DisplayNameLocalized(32859)]
        public bool? IsPending { get; set; }

        [DisplayNameLocalized(35048)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        public int? Terminal { get; set; }

        [Browsable(false)]
        public string DocumentGuid { get; set; }
        [Browsable(false)]
        public string Guid { get; set; }
    }
}
