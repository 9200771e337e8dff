/*
 * Holds one row of a per-user commission report; each property pairs a localized header with a
 * cell template that decides how its column is rendered. Both user columns point their
 * sensitive-data template at CloseorCreationUserId, so the id cell and the name cell are tied to
 * the same user id.
 */
namespace RalnoRa.GC.Reports.Model
{
    using System;
    using Entities;
    using Framework;
    using RalnoRa.Utils;

    using System.ComponentModel.Composition;

   


    [ClassTranslation(31847)]
    public class TotalUsersCommissionData
    {

        [DisplayNameLocalized(35250)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "CloseorCreationUserId")]
        public int CloseorCreationUserId { get; set; }

        [DisplayNameLocalized(35168)] // operador
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "CloseorCreationUserId")]
        public string CreationUserName { get; set; }

        
        /// <summary>
        /// Quantity uses the quantity template with two decimal places, while the three values
        /// below use the amount template.
        /// </summary>
        [QuantityCellTemplate(DecimalPlaces = 2)]
        [DisplayNameLocalized(35093)] // quntia
        public decimal Quantity { get; set; }

        [AmountCellTemplate]
        [DisplayNameLocalized(30262)]
        public decimal TotalAmount { get; set; }

        
        [AmountCellTemplate]
        [DisplayNameLocalized(31831)]
        public decimal CommissionNetAmount { get; set; }

       
        [AmountCellTemplate]
        [DisplayNameLocalized(31832)]
        public decimal CommissionAmount { get; set; }

    }

   
   
}
