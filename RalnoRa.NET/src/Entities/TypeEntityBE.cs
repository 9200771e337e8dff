namespace RalnoRa.Entities
{
    /// <summary>
    /// The numbers a document type (XConfigDocumentsTypesBE) keeps for its flows.
    /// </summary>
    public static class TypeEntityBE
    {
        /// <summary>
        /// CheckingAccountFlow: 1 debits the entity's current account (an invoice: the customer
        /// owes), 2 credits it.
        /// </summary>
        public enum CheckingAccountFlowEnum
        {
            None = 0,
            Debit = 1,
            Credit = 2
        }

        /// <summary>
        /// CashierFlow: 1 money comes into the cashier, 2 it goes out (a return).
        /// </summary>
        public enum CashierFlowEnum
        {
            None = 0,
            In = 1,
            Out = 2
        }
    }
}
