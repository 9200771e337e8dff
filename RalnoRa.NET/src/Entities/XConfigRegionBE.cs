/*
 * Holds one region: its number, key id and description, the number of its country and the
 * country's description holder, plus custom values from ExtendableObject.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class XConfigRegionBE : ExtendableObject
    {
        public string CountryDescriptionHolder { get; set; }
        public int CountryId { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public string KeyId { get; set; }
    }
}
