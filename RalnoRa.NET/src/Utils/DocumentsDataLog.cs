/*
 * Names the document in each document operation log (sales, purchase, stock) by its DocumentKeyId,
 * or by its Guid while it has no key yet. The three log classes differ only in the document type
 * they accept: each checks the object's exact runtime type and hands it to DocumentsDataLogKey.Of,
 * so the naming rule lives in one place. An object of any other type, a subclass included, is
 * named by an empty string.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Operation logs of the documents. A document is named in the log by its key (DocumentKeyId,
    /// e.g. "FT A/12"), or by its Guid when it has none yet.
    /// </summary>
    [ClassTranslation("DATA_OPERATION_LOG.SALES_DOCUMENTS")]
    public class SalesDocumentsDataLog : DataOperationLogBase<SalesDocument>
    {
        #region Properties

        /// <summary>
        /// Each read of this property builds a new delegate; the delegate holds no state.
        /// </summary>
        public override Func<object, string> GetKeyId => new Func<object, string>((d) =>
        {
            if (d.GetType() == typeof(SalesDocument))
            {
                return DocumentsDataLogKey.Of(d as SalesDocument);
            }
            return string.Empty;
        });

        #endregion
    }

    [ClassTranslation("DATA_OPERATION_LOG.PURCHASE_DOCUMENTS")]
    public class PurchaseDocumentsDataLog : DataOperationLogBase<PurchaseDocument>
    {
        #region Properties

        public override Func<object, string> GetKeyId => new Func<object, string>((d) =>
        {
            if (d.GetType() == typeof(PurchaseDocument))
            {
                return DocumentsDataLogKey.Of(d as PurchaseDocument);
            }
            return string.Empty;
        });

        #endregion
    }

    [ClassTranslation("DATA_OPERATION_LOG.STOCK_DOCUMENTS")]
    public class StockDocumentsDataLog : DataOperationLogBase<StockDocument>
    {
        #region Properties

        public override Func<object, string> GetKeyId => new Func<object, string>((d) =>
        {
            if (d.GetType() == typeof(StockDocument))
            {
                return DocumentsDataLogKey.Of(d as StockDocument);
            }
            return string.Empty;
        });

        #endregion
    }

    internal static class DocumentsDataLogKey
    {
        internal static string Of(ItemTransactionDocument document)
        {
            // A null or empty key both count as missing, so a document whose DocumentKeyId is
            // still empty is logged under its Guid text instead.
            return string.IsNullOrEmpty(document.DocumentKeyId) ? document.Guid.ToString() : document.DocumentKeyId;
        }
    }
}
