/*
 * Sales document headers are synced with two child queries, emitted in relation order: bodies in
 * result set 1 and payment details in result set 2. Resets cover an inclusive OSDate range. Status
 * counts come from SalesDocumentProvider, and marking as synced writes SyncStamp through
 * CloudEntitiesSyncProvider for the header Guid.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Sales documents are sent with two child sets: body rows joined on Guid, and payment details
    /// joined on document type, number and series.
    /// </summary>
    [CloudSyncConfigMapping(typeof(SalesDocument), true, false)]
    public class DocumentsCloudTableConfigProvider : DocumentsCloudTableConfigProviderBase, ICloudTableConfigProvider
    {
        #region Implementation

        public String TableName => "documentsheaders";

        public String TypeName => "SalesDocument";

        /// <summary>
        /// Under a limit the most recently closed documents are sent first.
        /// </summary>
        public String OrderBy => "CloseDate DESC";

        /// <summary>
        /// Columns pair by index, so the payment join is DocumentTypeId = DocumentTypeId,
        /// InvoiceNumber = Number and SerieId = SerieId. Reordering either list changes the join.
        /// </summary>
        public List<TableRelation> TableRelations
            => new List<TableRelation>()
            {
                new TableRelation()
                {
                    TypeName = "SalesDocumentDetail",
                    OriginTypeName = TypeName,
                    OriginTable = TableName,
                    DestinationTable = "documentsbodys",
                    OriginColumns = new List<String> { "Guid" },
                    DestinationColumns = new List<string> { "DocumentGuid" }
                },
                new TableRelation()
                {
                    TypeName = "InvoicePaymentDetailsBE",
                    OriginTypeName = TypeName,
                    OriginTable = TableName,
                    DestinationTable = "invoicepaymentdetails",
                    OriginColumns = new List<String> { "DocumentTypeId", "Number", "SerieId" },
                    DestinationColumns = new List<string> { "DocumentTypeId", "InvoiceNumber", "SerieId" }
                }
            };

        public String GetResetCloudSyncStampQuery()
        {
            return @"UPDATE documentsheaders SET cloudsyncstamp = Date(0)
                          WHERE OSDate >= @p_startDate
                              AND OSDate <= @p_endDate;";
        }

        public Tuple<Int32, Int32> GetCloudSyncStatus(DbUniversal database)
        {
            var provider = new SalesDocumentProvider(database);
            
            // Sync counts are delegated to SalesDocumentProvider instead of the shared SUM query.
            return provider.GetCloudSyncStatus();
        }

        /// <summary>
        /// The Guid value must be a string, or the cast in the parameter line throws before any
        /// update runs.
        /// </summary>
        public bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal database)
        {
            Int32 idIndex = entity.Columns.IndexOf("Guid");
            CloudEntitiesSyncProvider provider = new CloudEntitiesSyncProvider(database);

            var parameters = new System.Data.IDbDataParameter[] { database.CreateParameter("@p_guid", (String)values[idIndex]) };
            
            return provider.UpdateCloudSyncStamp("Documentsheaders", "SyncStamp", "Where Guid = @p_guid", parameters);
        }
        #endregion
    }
}
