namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An equipment brand.
    /// </summary>
    public class XConfigEquipmentsBrandsBE
    {
        public string Description { get; set; }
    }
}
