/*
 * Immutable description of the sales document behind a cashier movement: its type, Guid, number,
 * series and observation.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountSalesDocument
    {
        public CashierAccountSalesDocument(XConfigDocumentsTypesBE documentType, Guid documentGuid, int documentNumber, int documentSerieId, string documentObservation)
        {
            DocumentType = documentType;
            DocumentGuid = documentGuid;
            DocumentNumber = documentNumber;
            DocumentSerieId = documentSerieId;
            DocumentObservation = documentObservation;
        }

        public XConfigDocumentsTypesBE DocumentType { get; }
        public Guid DocumentGuid { get; }
        public int DocumentNumber { get; }
        public int DocumentSerieId { get; }
        public string DocumentObservation { get; }

        /// <summary>
        /// Rebuilt on each read from the type Id, series and number; the Guid and the observation
        /// play no part in it.
        /// </summary>
        public string DocumentIdentifier =>
            new DocumentIdentifier(DocumentType.Id, DocumentSerieId, DocumentNumber).ToString();
    }
}
