/*
 * Holds an XDPay document header: status, payment method, currency, totals and discount, creation
 * date, document numbering and customer entity details, with its lines as DocumentBodyXDPay items.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.XDPay.DataTypes
{
    public class DocumentHeaderXDPay
    {
        public string Id { get; set; }
        public string TypeOfDocument { get; set; }
        public string Status { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Not initialised, so Content stays null until a list is assigned.
        /// </summary>
        public List<DocumentBodyXDPay> Content { get; set; }
        public string Currency { get; set; }
        public decimal Total { get; set; }
        public decimal GlobalDiscount { get; set; }
        public decimal ServiceTaxRatio { get; set; }
        public DateTime CreationDate { get; set; }
        public string DocumentKeyId { get; set; }
        /// <summary>
        /// Series and number are non-nullable ints, so an unset header reports 0 for both.
        /// </summary>
        public int DocumentSerieId { get; set; }
        public int DocumentNumber { get; set; }
        public string EntityKeyId { get; set; }
        public string EntityDescription { get; set; }
        public string EntityVAT { get; set; }
    }
}
