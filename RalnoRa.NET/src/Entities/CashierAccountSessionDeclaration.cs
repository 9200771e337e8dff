using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// An amount the cashier declared when closing a cashier session (table
    /// CashierAccountSessionDeclarations): for a payment type, or, with PaymentTypeId 0, for a
    /// payment group (cash, cards, others) in a currency.
    /// </summary>
    public class CashierAccountSessionDeclaration
    {
        public int Id { get; set; }
        public Guid CashierAccountSessionGuid { get; set; }
        public int PaymentTypeId { get; set; }
        public int PaymentGroupId { get; set; }
        public int CurrencyId { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
    }
}
