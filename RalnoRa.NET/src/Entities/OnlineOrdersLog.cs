/*
 * Record of one online order: ids, raw details text, the acknowledge, accept and reject times, and
 * whether it was discarded.
 */
using System;
namespace RalnoRa.Entities
{
    public class OnlineOrdersLog
    {
        public string OrderId { get; set; }
        public string DeliveryExtenderId { get; set; }
        public string OrderDetails { get; set; }
        public DateTime AcknowledgeData { get; set; }
        public DateTime AcceptDate { get; set; }
        public DateTime RejectDate { get; set; }
        public bool Discarded { get; set; }
    }
}
