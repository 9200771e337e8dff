namespace RalnoRa.Entities
{
  /// <summary>
  /// The other side of a movement: what one account receives, the other gives.
  /// </summary>
  public static class BalanceTypesExtension
  {
    public static BalanceTypes GetInverse(this BalanceTypes balanceType)
    {
      switch (balanceType)
      {
        case BalanceTypes.credit:
          return BalanceTypes.debit;
        case BalanceTypes.debit:
          return BalanceTypes.credit;
        default:
          return BalanceTypes.none;
      }
    }

    /// <summary>
    /// A document type's cashier flow is stored as a BalanceTypes number; its inverse is the
    /// side the cashier account takes.
    /// </summary>
    public static BalanceTypes GetInverse(this int cashierFlow)
    {
      return ((BalanceTypes)cashierFlow).GetInverse();
    }
  }
}
