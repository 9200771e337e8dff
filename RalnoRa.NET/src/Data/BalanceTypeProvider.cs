using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The balance types of the ledger movements: the members of BalanceTypes, debit (1) and
    /// credit (2); none is not a choice. They are fixed, so no table holds them.
    /// </summary>
    public class BalanceTypeProvider
    {
        public List<BalanceTypeBE> GetAll()
        {
            return new List<BalanceTypeBE>
            {
                new BalanceTypeBE { Id = (int)BalanceTypes.debit, Description = "Débito", SmallDescription = "D" },
                new BalanceTypeBE { Id = (int)BalanceTypes.credit, Description = "Crédito", SmallDescription = "C" }
            };
        }
    }
}
