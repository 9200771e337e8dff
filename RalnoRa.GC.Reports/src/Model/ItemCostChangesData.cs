/*
 * Holds one row of an item cost-change report: the item and attribute text, and the purchase price
 * and net price before and after the change. It also records who made the change, from which
 * terminal and when. Attributes on each property set the localized column header, width and cell
 * template for the generated grid. Three hidden document fields feed the document link shown by
 * DocShortName.
 */
#region Usings

using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.License;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

#endregion Usings

namespace RalnoRa.GC.Reports.Model
{
    public class ItemCostChangesData
    {
        #region Properties

        private string _type;
        private string _itemKeyId;
        private string _attributeHolder;
        private decimal _previousPurchasePrice;
        private decimal _previousPurchaseNetPrice;
        private decimal _purchasePrice;
        private decimal _purchaseNetPrice;
        private int _userId;
        private int _terminalId;
        private DateTime _changeDate;

        #endregion Properties

        #region DataObject Value

        [DisplayNameLocalized(44104)]
        [ColumnWidth(120)]
        public string Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        /// <summary>
        /// EntityType and EntityLinkCellTemplate both tie this key to ItemBE.
        /// </summary>
        [DisplayNameLocalized(39596)]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [ColumnWidth(120)]
        public string ItemKeyId
        {
            get { return this._itemKeyId; }
            set { this._itemKeyId = value; }
        }

        [DisplayNameLocalized(39598)]
        [ColumnWidth(220)]
        public string AttributeHolder
        {
            get { return this._attributeHolder; }
            set { this._attributeHolder = value; }
        }


        /// <summary>
        /// Previous values pair with PurchasePrice and PurchaseNetPrice below; the class stores
        /// both sides and computes no difference between them.
        /// </summary>
        [DisplayNameLocalized(45720)]
        [AmountCellTemplate()]
        [ColumnWidth(150)]
        public decimal PreviousPurchasePrice
        {
            get { return this._previousPurchasePrice; }
            set { this._previousPurchasePrice = value; }
        }


        [DisplayNameLocalized(45719)]
        [AmountCellTemplate()]
        [ColumnWidth(150)]
        public decimal PreviousPurchaseNetPrice
        {
            get { return this._previousPurchaseNetPrice; }
            set { this._previousPurchaseNetPrice = value; }
        }

        [DisplayNameLocalized(45722)]
        [AmountCellTemplate()]
        [ColumnWidth(150)]
        public decimal PurchasePrice
        {
            get { return this._purchasePrice; }
            set { this._purchasePrice = value; }
        }

        [DisplayNameLocalized(45721)]
        [AmountCellTemplate()]
        [ColumnWidth(150)]
        public decimal PurchaseNetPrice
        {
            get { return this._purchaseNetPrice; }
            set { this._purchaseNetPrice = value; }
        }

        /// <summary>
        /// UserId and TerminalId are stored as plain numbers and shown through link templates for
        /// UserBE and TerminalBE, each naming its own property.
        /// </summary>
        [DisplayNameLocalized(6006)]
        [EntityLinkCellTemplate(typeof(UserBE), "UserId")]
        [ColumnWidth(120)]
        public int UserId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        [DisplayNameLocalized(44217)]
        [EntityLinkCellTemplate(typeof(TerminalBE), "TerminalId")]
        [ColumnWidth(120)]
        public int TerminalId
        {
            get { return this._terminalId; }
            set { this._terminalId = value; }
        }

        [DisplayNameLocalized(36329)]
        [ColumnWidth(120)]
        [DateCellTemplate(true, false)]
        public DateTime ChangeDate
        {
            get { return this._changeDate; }
            set { this._changeDate = value; }
        }

        /// <summary>
        /// Browsable(false) hides these three from browsing. DocShortName's link attribute names
        /// them as strings, so renaming any of them means updating that attribute too.
        /// </summary>
        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        public int SerieId { get; set; }

        [Browsable(false)]
        public int Number { get; set; }

        /// <summary>
        /// The link attribute combines DocumentTypeId, the document type's Abbreviation field,
        /// SerieId and Number; the property's own string is set from outside this class.
        /// </summary>
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplateAttribute("DocumentTypeId", DocTypeField.Abbreviation, "SerieId", "Number")]
        [ColumnWidth(200)]
        public string DocShortName { get; set; }



        #endregion DataObject Value
    }   
}
