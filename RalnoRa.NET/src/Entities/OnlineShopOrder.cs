/*
 * Carries one order received from an online shop: customer and delivery contact data, an
 * order-level discount percent, the payment mechanism, and its line items.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class OnlineShopOrder
    {
        public string OrderId { get; set; }
        public DateTime CreationDate { get; set; }
        public string CustomerName { get; set; }
        public string CustomerVat { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerPostalCode { get; set; }
        public string CustomerLocality { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryPostalCode { get; set; }
        public string DeliveryLocality { get; set; }
        public string Observations { get; set; }
        public decimal DiscountPercent { get; set; }
        public PaymentMechanism Payment { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<OnlineShopOrderDetail> Details { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from true and false.
        /// </summary>
        public bool? IsTaxIncluded { get; set; }
    }
}
