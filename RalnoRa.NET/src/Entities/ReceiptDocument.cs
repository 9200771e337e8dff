/*
 * Extends Document with receipt-level data: creation date, observation text, the salesman user,
 * the total and other amounts, and the document type's configuration entity, all as plain
 * properties without logic.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ReceiptDocument : Document
    {
        public DateTime CreateDate { get; set; }
        public string Observation { get; set; }
        public decimal OtherValues { get; set; }
        public UserBE Salesman { get; set; }
        public decimal TotalAmount { get; set; }
        public XConfigDocumentsTypesBE TypeEntity { get; set; }
    }
}
