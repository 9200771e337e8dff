/*
 * Holds one row of a commission report per document. Each row gives the creating user, the
 * document and its customer, the quantity, the total amount and three commission amounts. It has
 * no logic of its own: the attributes give each column its translated caption, cell template,
 * width and sort mode.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(39163)]
    public class TotalCommissionByDocumentPaymentData
    {

        #region Props
        /// <summary>
        /// CreationUserId is the lookup key for both user cells, the Id shown here and the Name
        /// shown by CreationUserName.
        /// </summary>
        [DisplayNameLocalized(35250, new string[0])]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CreationUserId")]
        public int CreationUserId { get; set; }

        [DisplayNameLocalized(35168, new string[0])]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CreationUserId")]
        public string CreationUserName { get; set; }

        /// <summary>
        /// Hidden from the grid; the DocumentDescription link template uses it as the key to open
        /// the document.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        [DisplayNameLocalized(10412, new string[0])]
        public string DocumentDescription { get; set; }

        /// <summary>
        /// Serves as the entity link target and as the key that EntityDescription's template uses
        /// to fetch the name. It sorts as a string.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.String)]
        [DisplayNameLocalized(35016, new string[0])]
        [ColumnWidth(70)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35017, new string[0])]
        [ColumnWidth(150)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        //Cliente
        public string EntityDescription{ get; set; }

        [QuantityCellTemplate(DecimalPlaces = 2)]
        [DisplayNameLocalized(35093, new string[]{})]
        public decimal Quantity{ get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(30262, new string[] { })]
        public decimal TotalAmount { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(31831, new string[0])]
        public decimal CommissionNetAmount { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(31832, new string[0])]
        public decimal CommissionAmount { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(39171, new string[0])]
        public decimal CommissionAmountToPay { get; set; }
        #endregion

        #region Constructor
        public TotalCommissionByDocumentPaymentData()
        {
        }
        #endregion
    }
}
