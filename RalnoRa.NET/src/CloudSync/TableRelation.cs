using System;
using System.Collections.Generic;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// A table sent together with its parent table: the rows of DestinationTable whose
    /// DestinationColumns equal the parent's OriginColumns (in that order), optionally grouped,
    /// with relations of their own below.
    /// </summary>
    public class TableRelation
    {
        public string TypeName { get; set; }
        public string OriginTypeName { get; set; }
        public string OriginTable { get; set; }
        public string DestinationTable { get; set; }
        public List<string> OriginColumns { get; set; }
        public List<string> DestinationColumns { get; set; }
        public List<string> GroupBy { get; set; }
        public List<TableRelation> InnerTableRelation { get; set; }
    }
}
