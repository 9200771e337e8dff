/*
 * Cleans up invoice payment details for version 405. Rows with PaymentMechanism 'NA' are deleted.
 * Zero totals on DCP-type invoices that carry a points discount of type 3 are then filled from the
 * document header's PaidAmount. MySQL and SQLite get the same change written two ways, and neither
 * runs inside a transaction.
 */
using RalnoRa.Utils;

namespace RalnoRa.Data.UpdateScript
{
    class UpdateScript405 : IUpdateScript
    {
        #region Variables
        #endregion

        #region Properties
        public int Version => 405;

        private string UpdateInvoicePaymentDetailsSql
        {
            get
            {
                // The joins tie each payment row to its header by number, series and document
                // type, and to a points discount header by the document Guid.
                return @"DELETE FROM InvoicePaymentDetails WHERE PaymentMechanism='NA';

UPDATE documentsheaders AS DH
    INNER JOIN InvoicePaymentDetails as IPD ON DH.Number = IPD.InvoiceNumber
        and DH.SerieId = IPD.SerieId
        and DH.DocumentTypeId = IPD.DocumentTypeId
    INNER JOIN XConfigDocumentsTypes AS XDT ON DH.DocumentTypeId = XDT.Id
    INNER JOIN PointsDiscountsHeaders AS PDH on PDH.Guid=DH.Guid
SET IPD.Total = DH.PaidAmount
WHERE XDT.InvoiceType='DCP' AND PDH.DiscountType=3 AND IPD.Total=0;";
            }
        }

        private string UpdateInvoicePaymentDetailsSqlLite
        {
            get
            {
                // Uses a correlated subquery in place of a joined UPDATE. The WHERE EXISTS guard
                // keeps rows without a match from having Total set to NULL, and LIMIT 1 takes one
                // value when several headers join to the same row.
                return @"DELETE FROM InvoicePaymentDetails WHERE PaymentMechanism='NA';

UPDATE InvoicePaymentDetails SET Total=(
select DH.PaidAmount
FROM documentsheaders AS DH
    INNER JOIN InvoicePaymentDetails as IPD ON DH.Number = IPD.InvoiceNumber
        and DH.SerieId = IPD.SerieId
        and DH.DocumentTypeId = IPD.DocumentTypeId
    INNER JOIN XConfigDocumentsTypes AS XDT ON DH.DocumentTypeId = XDT.Id
    INNER JOIN PointsDiscountsHeaders AS PDH on PDH.Guid=DH.Guid
    WHERE XDT.InvoiceType='DCP' AND PDH.DiscountType=3 AND IPD.Id=InvoicePaymentDetails.Id AND IPD.Total=0 LIMIT 1)
WHERE EXISTS (
    SELECT IPD.Id
    FROM documentsheaders AS DH
    INNER JOIN InvoicePaymentDetails as IPD ON DH.Number = IPD.InvoiceNumber
        and DH.SerieId = IPD.SerieId
        and DH.DocumentTypeId = IPD.DocumentTypeId
    INNER JOIN XConfigDocumentsTypes AS XDT ON DH.DocumentTypeId = XDT.Id
    INNER JOIN PointsDiscountsHeaders AS PDH on PDH.Guid=DH.Guid
    WHERE XDT.InvoiceType='DCP' AND PDH.DiscountType=3 AND IPD.Id=InvoicePaymentDetails.Id AND IPD.Total=0 LIMIT 1);";
            }
        }
        #endregion

        #region Methods
        public void ExecuteMySQL(MySqlDA mySqlDA)
        {
            mySqlDA.ExecuteCommand(UpdateInvoicePaymentDetailsSql);
        }
        public void ExecuteSQLite(SqliteDA sqliteDA)
        {
            sqliteDA.ExecuteCommand(UpdateInvoicePaymentDetailsSqlLite);
        }
        #endregion

    }
}
