/*
 * Names a document by its type, series and number, held as a small value struct.
 */
namespace RalnoRa.Entities.CommonStructures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    public struct DocumentPrimaryKey
    {
        public int Number { get; set; }
        public int Series { get; set; }
        public int Type { get; set; }
    }
}
