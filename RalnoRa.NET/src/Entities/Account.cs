/*
 * Holds an account's name, key, contact email and balance, with its bank accounts and contacts, on
 * top of what ExtendableObject carries.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Account : ExtendableObject
    {
        /// <summary>
        /// Not created by the class, so this list and ContactList stay null until a caller assigns
        /// them.
        /// </summary>
        public List<BankAccount> AccountList { get; set; }
        public decimal Balance { get; set; }
        public string ContactEmail { get; set; }
        public List<EntityContactsBE> ContactList { get; set; }
        public string KeyId { get; set; }
        public string Name { get; set; }
    }
}
