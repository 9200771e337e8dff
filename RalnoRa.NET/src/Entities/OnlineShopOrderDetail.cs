/*
 * Carries one online shop order line: item reference, quantity, unit price, tax rate, discount
 * percent and item attributes. ItemAttributes stays null unless assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RalnoRa.Entities
{
    public class OnlineShopOrderDetail
    {
        public string ItemID { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TaxRate { get; set; }
        public string Observations { get; set; }
        public decimal DiscountPercent { get; set; }
        public List<ItemAttributeElement> ItemAttributes { get; set; }
    }
}
