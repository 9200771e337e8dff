namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Accessory
    {
        public string Description { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>
        /// An accessory stored as plain text (EquipmentType.DefaultAccessories) is its description.
        /// </summary>
        public static explicit operator Accessory(string description)
        {
            return new Accessory { Description = description };
        }
    }
}
