using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// One whole stored document (header and lines), found by its Guid, by its identifier or by
    /// type, series and number; and the closed flag the pending-conversion lists set.
    /// </summary>
    public partial class SalesDocumentProvider
    {
        public T Get<T>(Guid guid) where T : ItemTransactionDocument, new()
        {
            return Get<T>(new DocumentSelectionCriteria { DocGuid = guid });
        }

        public T Get<T>(DocumentIdentifier document) where T : ItemTransactionDocument, new()
        {
            return Get<T>(document.Type, document.Series, document.Number);
        }

        public T Get<T>(int type, int series, int number) where T : ItemTransactionDocument, new()
        {
            return Get<T>(new DocumentSelectionCriteria { TypeId = type, SeriesId = series, InitialNumber = number, FinalNumber = number });
        }

        /// <summary>Null when no stored document fits.</summary>
        private T Get<T>(DocumentSelectionCriteria criteria) where T : ItemTransactionDocument, new()
        {
            DocumentHeaderBE header = new DocumentHeaderProvider(_currentDb).GetAllHeaders(criteria, null).FirstOrDefault();
            if (header == null)
                return null;
            List<DocumentBodyBE> lines = GetAllDocumentBodyOf(header.DocumentTypeId, header.SerieId, header.Number, "DocumentsBodys");
            header.InvoicePaymentDetailsList = new InvoicePaymentDetailProvider(_currentDb).GetAllForDocument(header.Number, header.SerieId, header.DocumentTypeId);
            return BuildFromOldEntities<T>(header, lines, true, false);
        }

        /// <summary>A closed document no longer shows as pending conversion.</summary>
        public void SetDocumentClosedFlag(Guid documentGuid, bool closed)
        {
            _currentDb.ExecuteCommand("UPDATE DocumentsHeaders SET Closed = @p_closed WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_closed", closed ? 1 : 0),
                _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }
    }
}
