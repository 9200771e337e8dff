namespace RalnoRa.Entities
{
    /// <summary>
    /// Kind of a business account (BusinessAccounts.Type): a bank account or a cashier (cash
    /// drawer) account.
    /// </summary>
    public enum AccountTypes
    {
        bank = 0,
        cashier = 1
    }
}
