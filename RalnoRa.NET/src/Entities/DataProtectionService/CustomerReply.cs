/*
 * Holds one customer's reply within a batch of a database: an integer of answers, a type and the
 * submission time.
 */
using System;

namespace RalnoRa.Entities.DataProtectionService
{
    public class CustomerReply
    {
        public string DatabaseID { get; set; }

        public string BatchID { get; set; }

        public string CustomerID { get; set; }
        public int Answers { get; set; }
        public int Type { get; set; }
        public DateTime SubmissionDate { get; set; }

        public CustomerReply() { }
    }
}
