/*
 * Holds one row of customer sales for a single item in a given year, quarter and month, with
 * quantity, total and its net and tax parts; KeyId and ItemKeyId carry EntityType attributes
 * naming Entity with EntityKeyId and ItemBE with ItemKeyId.
 */
namespace RalnoRa.GC.Reports.Model
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;

    public class CustomerSalesByMonthData
    {
        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [DisplayNameLocalized(35167)]
        public string KeyId { get; set; }

        [DisplayNameLocalized(35168)]
        public string Name { get; set; }

        [DisplayNameLocalized(35169)]
        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(35170)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(35171)]
        public int Year { get; set; }
        /// <summary>
        /// Quarter, Month, Quantity, TotalNetAmount and TotalTaxAmount carry no display-name
        /// attribute, unlike the properties above them.
        /// </summary>
        public int Quarter { get; set; }
        public int Month { get; set; }
        public float Quantity { get; set; }

        [DisplayNameLocalized(35172)]
        public decimal Total { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
    }
}
