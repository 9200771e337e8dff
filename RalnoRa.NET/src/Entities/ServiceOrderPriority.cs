/*
 * A service order priority as a key and its description, with nothing else.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ServiceOrderPriority
    {
        public string Description { get; set; }
        public string KeyId { get; set; }
    }
}
