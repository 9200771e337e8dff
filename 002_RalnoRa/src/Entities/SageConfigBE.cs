namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SageConfigBE
    {
        public DateTime LastSync { get; set; }
        public string XDToSageTaxes { get; set; }
    }
}
