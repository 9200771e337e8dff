namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class TerminalIdentification
    {
        // CTOR [['(?dr.GetInt32(0),?dr.GetString(1),?dr.GetInt32(2))', 2]]
        public string Description { get; set; }
        public int Id { get; set; }
    }
}
