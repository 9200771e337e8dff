/*
 * Holds a base delivery radius and fee plus three radius extensions, each with an added fee.
 */
namespace RalnoRa.Entities.AirMenu
{
    public struct DeliveryRanges
    {
        public int BaseKmRadius { get; set; }
        public decimal BaseTax { get; set; }
        public int RadiusExtension1 { get; set; }
        public decimal TaxAddition1 { get; set; }
        public int RadiusExtension2 { get; set; }
        public decimal TaxAddition2 { get; set; }
        public int RadiusExtension3 { get; set; }
        public decimal TaxAddition3 { get; set; }

        /// <summary>
        /// Adds all four fees. For example, 2 + 0 + 1.5 + 0 gives 3.5.
        /// </summary>
        public decimal TotalTax()
        {
            return BaseTax + TaxAddition1 + TaxAddition2 + TaxAddition3;
        }

        /// <summary>
        /// Counts only fees above zero. With the fees 2, 0, 1.5 and 0 the result is 2. A negative
        /// fee still changes TotalTax but is not counted here.
        /// </summary>
        public int TaxCount()
        {
            int taxCount = 0;

            if (BaseTax > 0)
                taxCount++;

            if (TaxAddition1 > 0)
                taxCount++;

            if (TaxAddition2 > 0)
                taxCount++;

            if (TaxAddition3 > 0)
                taxCount++;

            return taxCount;
        }
    }
}
