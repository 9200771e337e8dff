/*
 * Holds one address of a customer, tied to the customer by CustomerKeyId and to a delivery region
 * by DeliveryRegionId; the street number is an int, while the zip code is text.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class CustomerAddressBE
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string Complement { get; set; }
        public string CustomerKeyId { get; set; }
        public int DeliveryRegionId { get; set; }
        public int Id { get; set; }
        public string Neighborhood { get; set; }
        public int Number { get; set; }
        public string Reference { get; set; }
        public string ZipCode { get; set; }
    }
}
