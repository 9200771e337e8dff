namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class InboxBE
    {
        public DateTime CreationDate { get; set; }
        public int Id { get; set; }
        public string Message { get; set; }
        public int MessageStatus { get; set; }
        public int MessageType { get; set; }
        public int Priority { get; set; }
        public string Receiver { get; set; }
        public int Sender { get; set; }
        public int UserId { get; set; }
    }
}
