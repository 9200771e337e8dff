namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class InboxBE
    {
        /// <summary>
        /// The numbers stored in Inbox.Priority, Inbox.MessageStatus and Inbox.MessageType
        /// (INTEGER columns, 0 by default); the program names none of them.
        /// </summary>
        public enum InboxMessagePriority
        {
        }

        public enum InboxMessageStatus
        {
        }

        public enum InboxMessageType
        {
        }

        public DateTime CreationDate { get; set; }
        public int Id { get; set; }
        public string Message { get; set; }
        public InboxMessageStatus MessageStatus { get; set; }
        public InboxMessageType MessageType { get; set; }
        public InboxMessagePriority Priority { get; set; }
        public string Receiver { get; set; }
        public int Sender { get; set; }
        public int UserId { get; set; }
    }
}
