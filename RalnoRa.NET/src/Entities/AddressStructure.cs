/*
 * Holds a flatter address than Address: one AddressDetail text stands for the street lines, beside
 * postal code, city and country, with no Id.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class AddressStructure
    {
        public string AddressDetail { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
    }
}
