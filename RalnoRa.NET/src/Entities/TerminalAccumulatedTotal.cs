using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The running sales totals of one day for a terminal (table terminalaccumulatedtotal), as the cloud sync sends
    /// them: net and gross totals, quantity, discounts, cost and profit.
    /// </summary>
    public class TerminalAccumulatedTotal
    {
        public DateTime SyncDate { get; set; }
        public int TerminalId { get; set; }
        public decimal TotalNet { get; set; }
        public decimal Total { get; set; }
        public decimal Qnt { get; set; }
        public decimal TotalDiscountsNet { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal CostNet { get; set; }
        public decimal Cost { get; set; }
        public decimal ProfitNet { get; set; }
        public decimal Profit { get; set; }
    }
}
