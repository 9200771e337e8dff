/*
 * Defines the parts of a WooCommerce order as plain property classes: line items, order tax lines,
 * per-line tax entries, and fee, coupon and refund lines. Line items, tax lines, fees and coupons
 * can each carry a list of key/value metadata entries. Most amounts are nullable decimals, so an
 * amount that was never set stays null rather than 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.WooCommerce
{
    public class WooCommerceOrderMeta
    {
        public int? id { get; set; }
        public string key { get; set; }
        /// <summary>
        /// Typed as Object so a value of any shape fits. When Newtonsoft.Json reads into an Object,
        /// a nested object or array arrives as a JToken and a plain value arrives as its primitive
        /// type.
        /// </summary>
        public Object value { get; set; }
    }
    public class WooCommerceOrderLineItem
    {
        public int? id { get; set; }
        public string name { get; set; }
        public int? product_id { get; set; }
        public int? variation_id { get; set; }
        /// <summary>
        /// Quantity is a non-nullable decimal, so when no value is set it reads as 0, unlike the
        /// nullable money fields below.
        /// </summary>
        public decimal quantity { get; set; }
        public string tax_class { get; set; }
        protected Object subtotalValue { get; set; }
        public decimal? subtotal { get; set; }
        protected Object subtotal_taxValue { get; set; }
        public decimal? subtotal_tax { get; set; }
        protected Object totalValue { get; set; }
        public decimal? total { get; set; }
        protected Object total_taxValue { get; set; }
        public decimal? total_tax { get; set; }
        /// <summary>
        /// Per-tax amounts for this line, held in the same WooCommerceTaxItem type that fee lines
        /// use.
        /// </summary>
        public List<WooCommerceTaxItem> taxes { get; set; }
        public List<WooCommerceOrderMeta> meta_data { get; set; }
        public string sku { get; set; }
        /// <summary>
        /// Price is held as a string rather than a decimal like the other amounts, so a caller has
        /// to parse it before using it in arithmetic.
        /// </summary>
        public string price { get; set; }
    }
    public class WooCommerceOrderTaxLine
    {
        /// <summary>
        /// Id, rate_code and rate_id are strings here, while the other line classes use int? ids.
        /// </summary>
        public string id { get; set; }
        public string rate_code { get; set; }
        public string rate_id { get; set; }
        public string label { get; set; }
        public bool? compound { get; set; }
        public decimal? tax_total { get; set; }
        public decimal? shipping_tax_total { get; set; }
        public List<WooCommerceOrderMeta> meta_data { get; set; }
    }
    /// <summary>
    /// Holds one tax's total and subtotal. Line items and fee lines both keep lists of these.
    /// </summary>
    public class WooCommerceTaxItem
    {
        public int? id { get; set; }
        protected Object totalValue { get; set; }
        public decimal? total { get; set; }
        protected Object subtotalValue { get; set; }
        public decimal? subtotal { get; set; }
    }
    public class WooCommerceOrderFeeLine
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string tax_class { get; set; }
        public string tax_status { get; set; }
        protected Object totalValue { get; set; }
        public decimal? total { get; set; }
        public decimal? total_tax { get; set; }
        public List<WooCommerceTaxItem> taxes { get; set; }
        public List<WooCommerceOrderMeta> meta_data { get; set; }
    }
    public class WooCommerceOrderCouponLine
    {
        public int? id { get; set; }
        public string code { get; set; }
        protected Object discountValue { get; set; }
        public decimal? discount { get; set; }
        protected Object discount_taxValue { get; set; }
        public decimal? discount_tax { get; set; }
        public List<WooCommerceOrderMeta> meta_data { get; set; }
    }
    /// <summary>
    /// Models only id, reason and total for a refund entry.
    /// </summary>
    public class WooCommerceOrderRefundLine
    {
        public int? id { get; set; }
        public string reason { get; set; }
        protected Object totalValue { get; set; }
        public decimal? total { get; set; }
    }
}
