/*
 * Holds one card of a checking account as plain settable values: its number, amount, description,
 * flow, flow type, and creation and expiration dates, with no logic of its own.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class CheckingAccountCardsBE
    {
        public decimal Amount { get; set; }
        public int CardNumber { get; set; }
        public DateTime CreationDate { get; set; }
        public string Description { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int Flow { get; set; }
        public string FlowType { get; set; }
        public int Id { get; set; }
    }
}
