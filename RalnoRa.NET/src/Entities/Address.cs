/*
 * Holds a postal address as two street lines, postal code, city, state or province and country,
 * with GPS coordinates, a Guid Id and a separate int Index.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Address
    {
        public string City { get; set; }
        public string Country { get; set; }
        public Guid Id { get; set; }
        public int Index { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string PostalCode { get; set; }
        public string StateOrProvince { get; set; }
        public GPSCoordinates Coordinates { get; set; }
    }
}
