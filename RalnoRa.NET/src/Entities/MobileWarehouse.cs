using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A warehouse as the handheld sees it.
    /// </summary>
    public class MobileWarehouse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
