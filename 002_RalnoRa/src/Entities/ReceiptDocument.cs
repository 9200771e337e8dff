namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ReceiptDocument
    {
        public DateTime CreateDate { get; set; }
        public Guid Guid { get; set; }
        public int Number { get; set; }
        public string Observation { get; set; }
        public decimal OtherValues { get; set; }
        public UserBE Salesman { get; set; }
        public int Series { get; set; }
        public decimal TotalAmount { get; set; }
        public int Type { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
    }
}
