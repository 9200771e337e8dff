using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Price arithmetic shared by the reports: prices with tax and margins in percent.
    /// </summary>
    public static class Calculate
    {
        /// <summary>
        /// The net price with the tax rate (in percent) added: 10 at 23 gives 12.3.
        /// </summary>
        public static decimal CalculateTaxIncludedPrice(decimal netPrice, decimal taxRate)
        {
            return netPrice * (1 + taxRate / 100m);
        }

        /// <summary>
        /// The margin in percent of a sale price over a cost: over the sale price (price 10, cost
        /// 8 gives 20) or, with overCost, over the cost (the same gives 25). A zero base gives 0.
        /// </summary>
        public static decimal CalculateMargin(decimal price, decimal cost, bool overCost)
        {
            decimal baseValue = overCost ? cost : price;
            if (baseValue == 0)
                return 0;
            return (price - cost) / baseValue * 100m;
        }
    }
}
