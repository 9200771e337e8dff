/*
 * Holds one row of a detailed commission listing: the document, its creator, the item, quantity,
 * prices, commission figures and a related Entity. Attributes on each property supply the
 * localized column headers, cell formatting and link targets used to display the row.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31834)]
    public class DetailedCommissionData
    {
        /// <summary>
        /// Hidden from browsing, but the document link on DocumentIdentifier names this property as
        /// its key.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [DisplayNameLocalized(31810)]
        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocumentIdentifier { get; set; }

        [DisplayNameLocalized(32212)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// The sensitive-data templates here and on CreationUserName both point at CreationUserId,
        /// tying both displays to this id.
        /// </summary>
        [DisplayNameLocalized(35250)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }

        [DisplayNameLocalized(35168)]
        [EntityLinkCellTemplate(typeof(UserBE), "CreationUserId")]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }

        [DisplayNameLocalized(30129)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(31072)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35093)]
        [QuantityCellTemplate(DecimalPlaces = 2)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(30261)]
        [AmountCellTemplate(true)]
        public decimal RetailPrice { get; set; }

        [DisplayNameLocalized(30262)]
        [AmountCellTemplate]
        public decimal TotalAmount { get; set; }

        [DisplayNameLocalized(31246)]
        [PercentageCellTemplate]
        public decimal Commission { get; set; }

        [DisplayNameLocalized(31831)]
        [AmountCellTemplate(5)]
        public decimal CommissionNetAmount { get; set; }

        [DisplayNameLocalized(31832)]
        [AmountCellTemplate(5)]
        public decimal CommissionAmount { get; set; }

        /// <summary>
        /// Flagged as a link parameter rather than shown as an ordinary column.
        /// </summary>
        [DisplayNameLocalized(30007)]
        [BrowsableFlags(BrowsableFlagTypes.LinkParameter)]
        public Entity Entity { get; set; }
    }
}
