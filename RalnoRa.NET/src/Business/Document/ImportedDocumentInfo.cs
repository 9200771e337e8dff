using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Business.Document
{
    /// <summary>
    /// What an importer read: the other party (null when it is not known here), the document's
    /// number and dates, its header discount and its lines.
    /// </summary>
    public class ImportedDocumentInfo
    {
        public Entity Entity { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime DueDate { get; set; }
        public decimal HeaderDiscountAmount { get; set; }
        public List<ItemDetailImport> Details { get; set; }
    }
}
