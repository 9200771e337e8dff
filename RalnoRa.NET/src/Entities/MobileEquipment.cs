using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// An equipment as the handheld sees it.
    /// </summary>
    public class MobileEquipment
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string SerialNumber { get; set; }
        public string Imei { get; set; }
        public Address Address { get; set; }
    }
}
