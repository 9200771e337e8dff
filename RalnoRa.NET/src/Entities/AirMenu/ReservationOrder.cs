/*
 * An Order that also stores a start date and a person count.
 */
using System;

namespace RalnoRa.Entities.AirMenu
{
    public class ReservationOrder:Order
    {
        public DateTime StartDate { get; set; }        
        public int PersonCount { get; set; }
    }
}
