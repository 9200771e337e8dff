/*
 * Models a scale ticket with a header, line details and a composite id, all as settable
 * properties.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Scales
{
    public class ScaleTicket
    {
        public Guid Guid { get; set; }
        public ScaleTicketId Id { get; set; }
        public decimal Total { get; set; }
        public int SalesmanId { get; set; }
        public DateTime IssueDate { get; set; }
        public bool Processed { get; set; }
        /// <summary>
        /// The constructor creates no list, so Details stays null until assigned.
        /// </summary>
        public List<ScaleTicketDetail> Details { get; set; }
        public string ScaleName { get; set; }

        /// <summary>
        /// Both holders read through Id, so they throw NullReferenceException while Id is still
        /// null, as it is on a new ticket.
        /// </summary>
        public int SectionHolder { get => Id.Section; }
        public int TicketNumberHolder { get => Id.TicketNumber; }

        public ScaleTicket()
        { }
    }

    public class ScaleTicketDetail
    {
        public Guid Guid { get; set; }
        public int Plu { get; set; }
        public decimal Price { get; set; }
        public decimal Weight { get; set; }
    }

    /// <summary>
    /// Its fields together identify a ticket, including which scale, shop, terminal and section
    /// issued it.
    /// </summary>
    public class ScaleTicketId
    {
        public Guid ScaleGuid { get; set; }
        public string Type { get; set; }
        public int Terminal { get; set; }
        public int Section { get; set; }
        public int IdShop { get; set; }
        public int TicketNumber { get; set; }
    }
}
