/*
 * Holds one XDPay document line: item id and type code, quantity, extra text, line total and line
 * discount.
 */
using System;

namespace RalnoRa.Entities.XDPay.DataTypes
{
    public class DocumentBodyXDPay
    {
        public string Guid { get; set; }
        public string ItemId { get; set; }
        public int ItemType { get; set; }
        public decimal Quantity { get; set; }
        public string AdditionalInfo { get; set; }
        public decimal Total { get; set; }
        public decimal LineDiscount { get; set; }
    }
}
