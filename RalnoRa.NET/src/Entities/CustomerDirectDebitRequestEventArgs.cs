/*
 * Carries a direct debit request's customer, id and list of debits, plus a Handled flag that
 * starts false.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public class CustomerDirectDebitRequestEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public List<CustomerDirectDebit> DirectDebits { get; set; }
        public Entity Customer { get; set; }
        public string DirectDebitId { get; set; }
    }
}
