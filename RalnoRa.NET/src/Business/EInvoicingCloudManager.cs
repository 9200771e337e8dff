using System;
using System.Collections.Generic;

namespace RalnoRa.Business
{
    /// <summary>
    /// Stand-in: asks the e-invoicing cloud which electronic invoices of this database were
    /// downloaded by their customers, and when. The cloud service, its address and its protocol are
    /// not part of this program, so it knows of no download: the electronic invoices list shows
    /// its documents without download dates.
    /// </summary>
    public class EInvoicingCloudManager
    {
        public List<DocumentInfo> GetDocumentsBetween(string databaseIdentifier, string documentId, DateTime from)
        {
            return new List<DocumentInfo>();
        }
    }

    /// <summary>An electronic invoice in the cloud (DocumentId: the document's Guid) and its download dates.</summary>
    public class DocumentInfo
    {
        public string DocumentId { get; set; }
        public List<DateTime> Downloads { get; set; }
    }
}
