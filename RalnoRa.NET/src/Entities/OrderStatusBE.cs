/*
 * Pairs an OrderStatus with a time and a document-body GUID string, under an integer Id.
 */
using System;

namespace RalnoRa.Entities
{
    public class OrderStatusBE
    {
        public int Id { get; set; }
        public string DocBodyGuid { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime Time { get; set; }
    }
}
