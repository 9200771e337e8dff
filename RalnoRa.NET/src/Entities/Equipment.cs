/*
 * A piece of equipment held by an entity: what it is (type, brand and model), how it is identified
 * (serial number, IMEI, invoice number), when it was acquired and when its warranty ends, where it
 * stands, and the ids of its picture and thumbnail.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Equipment : ExtendableObject
    {
        public DateTime AcquisitionDate { get; set; }
        public Address Address { get; set; }
        public EquipmentBrand Brand { get; set; }
        public string Description { get; set; }
        public Entity Entity { get; set; }
        public int Id { get; set; }
        public string Imei { get; set; }
        public string InvoiceNumber { get; set; }
        public EquipmentModel Model { get; set; }
        public string Obs { get; set; }
        public string Password { get; set; }
        public Guid PictureId { get; set; }
        public string SerialNumber { get; set; }
        public Guid ThumbId { get; set; }
        public EquipmentType Type { get; set; }
        public DateTime WarrantyEnd { get; set; }
    }
}
