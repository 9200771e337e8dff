/*
 * Holds the bank details of an entity: holder, bank name, IBAN, SWIFT code, check digit and
 * country, plus flags for default payments and remittances; Account.AccountList holds a list of
 * these.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class BankAccount
    {
        public BankAccountType BankAccountType { get; set; }
        public string BankName { get; set; }
        public string CAAgency { get; set; }
        public string CABank { get; set; }
        public string CASimpleAccount { get; set; }
        public string CheckDigit { get; set; }
        public string Country { get; set; }
        public bool DefaultPayments { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Ties the row to its owner by a string key, the same type as Account.KeyId, not by the
        /// int Id.
        /// </summary>
        public string EntityKeyId { get; set; }
        public string Holder { get; set; }
        public string IBAN { get; set; }
        public int Id { get; set; }
        public int LocalInstrumentCode { get; set; }
        public string Password { get; set; }
        public bool RemittanceAccount { get; set; }
        public int Suffix { get; set; }
        public int SuffixStandard58 { get; set; }
        public string SwiftCode { get; set; }
    }
}
