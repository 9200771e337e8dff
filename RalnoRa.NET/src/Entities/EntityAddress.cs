/*
 * One address of an entity, tied to that entity through EntityKeyId. It carries an address type, a
 * default-shipment flag, a delivery region and a municipal code, coordinates kept as text, and a
 * SensitiveDataLevel bit set. ExtendableObject is its base type.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class EntityAddress : ExtendableObject
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public int AddressType { get; set; }
        public string City { get; set; }
        public string Complement { get; set; }
        public string Country { get; set; }
        public bool DefaultShipmentAddress { get; set; }
        public int DeliveryRegionId { get; set; }
        public string EntityKeyId { get; set; }
        public int Id { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int MunicipalCode { get; set; }
        public string Neighborhood { get; set; }
        public string PortNumber { get; set; }
        public string PostalCode { get; set; }
        public string Reference { get; set; }
        public Bitwise SensitiveDataLevel { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Copies only the two lines, city, postal code, state and country, with the row Id as
        /// Index. Complement, neighborhood, port number, reference and coordinates are not carried
        /// into the Address.
        /// </summary>
        public Address ToAddress()
        {
            return new Address
            {
                Line1 = this.AddressLine1,
                Line2 = this.AddressLine2,
                City = this.City,
                PostalCode = this.PostalCode,
                StateOrProvince = this.State,
                Country = this.Country,
                Index = this.Id
            };
        }
    }
}
