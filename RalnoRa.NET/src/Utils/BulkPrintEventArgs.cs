/*
 * Event data naming a list of documents plus one document type for the whole list, both fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public class BulkPrintEventArgs : EventArgs
    {
        public List<DocumentIdentifier> Documents { get; private set; }

        public EDocumentType DocumentType { get; private set; }

        
        public BulkPrintEventArgs(List<DocumentIdentifier> documents, EDocumentType documentType)
        {
            // The caller's list is stored by reference, not copied.
            Documents = documents;
            DocumentType = documentType;
        }
    }
}
