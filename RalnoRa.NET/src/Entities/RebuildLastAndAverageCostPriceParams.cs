/*
 * Groups the values passed around for a cost-price rebuild as plain auto-properties with no
 * checks. Members that are not set keep their defaults: null strings, zero numbers, false and
 * DateTime.MinValue.
 */
namespace RalnoRa.Entities
{
    using System;

    public class RebuildLastAndAverageCostPriceParams
    {
        #region Properties
        public string ItemKeyId
        {
            get;
            set;
        }

        public DateTime TaxPointDate
        {
            get;
            set;
        }

        public int WarehouseId
        {
            get;
            set;
        }

        public decimal CurrentQuantity
        {
            get;
            set;
        }

        public decimal AverageCostPrice
        {
            get;
            set;
        }

        public decimal LastCostPrice
        {
            get;
            set;
        }

        public string AttributeCode
        {
            get;
            set;
        }

        /// <summary>
        /// A plain flag; nothing in this type acts on it.
        /// </summary>
        public bool UpdateItemPrice
        {
            get;
            set;
        }
        #endregion
    }
}
