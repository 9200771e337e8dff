/*
 * Plain reservation record: an int id, the customer as an int id rather than an object, the table
 * number, the number of persons, observations, and the date with start and end hours stored as
 * full DateTime values.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ReservationBE
    {
        public int Customer { get; set; }
        public DateTime Date { get; set; }
        public DateTime EndHour { get; set; }
        public int Id { get; set; }
        public int NumberOfPersons { get; set; }
        public string Observations { get; set; }
        public DateTime StartHour { get; set; }
        public int TableNumber { get; set; }
    }
}
