using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// An item family shown on the handheld.
    /// </summary>
    public class MobileItemFamily
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public bool Visible { get; set; }
    }
}
