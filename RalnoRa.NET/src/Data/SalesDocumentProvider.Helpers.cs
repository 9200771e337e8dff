using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The helpers the other pieces of the provider call: line reads and writes through the data
    /// layer of the database in use, conversion flags, suspended copies, the header extra data,
    /// the line attributes, batches and serial numbers, and the customer checking account.
    /// </summary>
    public partial class SalesDocumentProvider
    {
        #region Document lines

        /// <summary>
        /// Inserts one line into the given table (the document lines table by default) and gives
        /// the line its new Id.
        /// </summary>
        public int DocumentBodyInsert(DocumentBodyBE documentBody, string dataTable = "DocumentsBodys")
        {
            return _currentDb.Connection().DocumentBodyInsert(documentBody, dataTable);
        }

        /// <summary>
        /// Reads one line by its guid from the given table (the document lines table by default).
        /// </summary>
        public DocumentBodyBE DocumentBodySelect(Guid documentBodyGuid, string table = "DocumentsBodys")
        {
            SqliteDA sqlite = _currentDb.Connection() as SqliteDA;
            if (sqlite != null)
                return sqlite.DocumentBodySelect(documentBodyGuid, table);
            return ((MySqlDA)_currentDb.Connection()).DocumentBodySelect(documentBodyGuid, table);
        }

        /// <summary>
        /// Reads every line of the document with this type, series and number from the given table.
        /// </summary>
        public List<DocumentBodyBE> GetAllDocumentBodyOf(int documentType, int serieId, int number, string dataTable)
        {
            SqliteDA sqlite = _currentDb.Connection() as SqliteDA;
            if (sqlite != null)
                return sqlite.GetAllDocumentBodyOf(documentType, serieId, number, dataTable);
            return ((MySqlDA)_currentDb.Connection()).GetAllDocumentBodyOf(documentType, serieId, number, dataTable);
        }

        /// <summary>
        /// Deletes one line (by its Id) from the given table.
        /// </summary>
        public int DocumentBodyDelete(DocumentBodyBE documentBody, string dataTable)
        {
            SqliteDA sqlite = _currentDb.Connection() as SqliteDA;
            if (sqlite != null)
                return sqlite.DocumentBodyDelete(documentBody, dataTable);
            return ((MySqlDA)_currentDb.Connection()).DocumentBodyDelete(documentBody, dataTable);
        }

        private static readonly string[] HeaderTables =
        {
            "documentsheaders", "docheaderscanceled", "suspendeddocumentsheaders", "documentsheadershistory", "docheadersmanual", "documentsheaderssub"
        };

        /// <summary>
        /// Deletes one document header from the given header table: by its guid, which is unique,
        /// or by its Id when it has no guid. Any other table name is refused.
        /// </summary>
        public int DocumentHeaderDelete(DocumentHeaderBE documentHeader, string dataTable)
        {
            if (dataTable == null || !HeaderTables.Contains(dataTable.ToLowerInvariant()))
                throw new ArgumentException("Invalid document header table: " + dataTable, "dataTable");

            if (documentHeader.Guid != Guid.Empty)
                return _currentDb.ExecuteCommand("DELETE FROM " + dataTable + " WHERE Guid = @p_guid;",
                    _currentDb.CreateParameter("@p_guid", documentHeader.Guid.ToString()));
            return _currentDb.ExecuteCommand("DELETE FROM " + dataTable + " WHERE Id = @p_id;",
                _currentDb.CreateParameter("@p_id", documentHeader.Id));
        }

        /// <summary>
        /// The origin lines that the given (destination) document references, one per reference
        /// row. With referencedQuantity the line carries the quantity the reference took over
        /// instead of its own, which is what a save reversed when it converted the line.
        /// </summary>
        public List<DocumentBodyBE> GetAllDocumentBodyFromDestination(Guid destinationDocumentGuid, bool referencedQuantity)
        {
            var bodies = new List<DocumentBodyBE>();
            DataTable table = _currentDb.GetDataTable(
                @"SELECT OriginBodyGuid, Quantity FROM DocumentsReferences
                  WHERE DestinationDocumentGuid = @p_guid AND OriginBodyGuid IS NOT NULL AND OriginBodyGuid <> '';",
                _currentDb.CreateParameter("@p_guid", destinationDocumentGuid.ToString()));
            if (table == null)
                return bodies;

            foreach (DataRow row in table.Rows)
            {
                Guid originBodyGuid;
                if (!Guid.TryParse(row["OriginBodyGuid"].ToString(), out originBodyGuid))
                    continue;

                DocumentBodyBE body = DocumentBodySelect(originBodyGuid);
                if (body == null)
                    continue;

                if (referencedQuantity && !row.IsNull("Quantity"))
                    body.Quantity = StringUtils.StringToDecimal(row["Quantity"]);

                bodies.Add(body);
            }
            return bodies;
        }

        #endregion

        #region Existence, payments and suspended copies

        /// <summary>
        /// True when a stored document already has this guid.
        /// </summary>
        private bool TransactionExists(Guid guid)
        {
            object count = _currentDb.ExecuteScalarCommand("SELECT COUNT(*) FROM DocumentsHeaders WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", guid.ToString()));
            return count != null && count != DBNull.Value && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// The receipts (payment documents) that settle the given document, as the identifiers of
        /// the receipts. Receipts that were deleted do not count.
        /// </summary>
        private List<DocumentIdentifier> GetPaymentDocuments(int documentTypeId, int serieId, int number)
        {
            var receipts = new List<DocumentIdentifier>();
            DataTable table = _currentDb.GetDataTable(
                @"SELECT DISTINCT RH.DocumentTypeId, RH.SerieId, RH.Number
                  FROM ReceiptsBodys RB INNER JOIN ReceiptsHeaders RH ON RH.Id = RB.IdHeader
                  WHERE RB.DocumentTypeId = @p_type AND RB.SerieId = @p_serie AND RB.Number = @p_number
                        AND IFNULL(RH.Deleted, 0) = 0;",
                _currentDb.CreateParameter("@p_type", documentTypeId),
                _currentDb.CreateParameter("@p_serie", serieId),
                _currentDb.CreateParameter("@p_number", number));
            if (table == null)
                return receipts;

            foreach (DataRow row in table.Rows)
            {
                receipts.Add(new DocumentIdentifier(Convert.ToInt32(row["DocumentTypeId"]), Convert.ToInt32(row["SerieId"]),
                    Convert.ToInt32(row["Number"])));
            }
            return receipts;
        }

        /// <summary>
        /// Removes the suspended copy (header and lines) of a document that is being saved for good.
        /// </summary>
        private void DeleteSuspendedTransaction(Guid documentGuid)
        {
            var guid = _currentDb.CreateParameter("@p_guid", documentGuid.ToString());
            _currentDb.ExecuteCommand("DELETE FROM SuspendedDocumentsBodys WHERE DocumentGuid = @p_guid;", guid);
            _currentDb.ExecuteCommand("DELETE FROM SuspendedDocumentsHeaders WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        /// <summary>
        /// Removes the extra information (extra costs) of the lines of a document.
        /// </summary>
        private void DeleteDocumentsBodysExtraInfo(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM DocumentsBodysExtraInfo WHERE DocumentGuid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        #endregion

        #region Counts and cloud sync status

        /// <summary>
        /// How many suspended documents of this type and series the entity has.
        /// </summary>
        public int GetSuspendedDocumentsCount(int documentTypeId, int serieId, string entityKeyId)
        {
            object count = _currentDb.ExecuteScalarCommand(
                @"SELECT COUNT(*) FROM SuspendedDocumentsHeaders
                  WHERE DocumentTypeId = @p_type AND SerieId = @p_serie AND EntityKeyId = @p_entityKeyId;",
                _currentDb.CreateParameter("@p_type", documentTypeId),
                _currentDb.CreateParameter("@p_serie", serieId),
                _currentDb.CreateParameter("@p_entityKeyId", entityKeyId ?? string.Empty));
            return count == null || count == DBNull.Value ? 0 : Convert.ToInt32(count);
        }

        /// <summary>
        /// How many advancement documents (invoices FT/FR, or CC, of a type marked as advancement)
        /// of the entity are not yet fully deducted: the net value of the lines that reference
        /// them, by advancement or origin relations, is still below their net total. Deleted
        /// documents do not count.
        /// </summary>
        public int GetAdvancementDocumentCount(string entityKeyId)
        {
            object count = _currentDb.ExecuteScalarCommand(
                @"SELECT COUNT(*)
                  FROM DocumentsHeaders AS dh
                       INNER JOIN XConfigDocumentsTypes AS doctypes ON dh.DocumentTypeId = doctypes.Id
                       LEFT JOIN (SELECT dr.OriginDocumentGuid, SUM(db.NetPrice * db.CurrencyRate * dr.Quantity) AS deductedNet
                                  FROM DocumentsBodys AS db
                                       INNER JOIN DocumentsReferences AS dr ON db.Guid = dr.DestinationBodyGuid
                                  WHERE dr.RelationType = @p_advancement OR dr.RelationType = @p_referenceOrigin
                                  GROUP BY dr.OriginDocumentGuid) AS dr ON dh.Guid = dr.OriginDocumentGuid
                  WHERE dh.EntityKeyId = @p_entityKeyId AND IFNULL(dh.Deleted, 0) = 0
                    AND doctypes.IsAdvancement = 1
                    AND ((doctypes.DocumentType = 0 AND (doctypes.InvoiceType = 'FR' OR doctypes.InvoiceType = 'FT'))
                         OR (doctypes.DocumentType = 2 AND doctypes.InvoiceType = 'CC'))
                    AND ROUND(IFNULL(dr.deductedNet, 0), 2) < ROUND(IFNULL(dh.TotalNetAmount, 0), 2);",
                _currentDb.CreateParameter("@p_advancement", (int)DocumentRelationType.Advancement),
                _currentDb.CreateParameter("@p_referenceOrigin", (int)DocumentRelationType.ReferenceOrigin),
                _currentDb.CreateParameter("@p_entityKeyId", entityKeyId ?? string.Empty));
            return count == null || count == DBNull.Value ? 0 : Convert.ToInt32(count);
        }

        /// <summary>
        /// The cloud sync state of the documents: (headers in sync, headers not in sync). A header
        /// never sent (no CloudSyncStamp) counts as not in sync.
        /// </summary>
        public Tuple<int, int> GetCloudSyncStatus()
        {
            DataRow data = _currentDb.GetDataRow(
                @"select
                    sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                    sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
                from documentsheaders;");
            if (data == null)
                return new Tuple<int, int>(0, 0);

            return new Tuple<int, int>(
                data.IsNull("Sync") ? 0 : Convert.ToInt32(data["Sync"].ToString()),
                data.IsNull("NotSync") ? 0 : Convert.ToInt32(data["NotSync"].ToString()));
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Before the references of a document are rewritten, every document it referenced is
        /// marked as not fully converted again.
        /// </summary>
        private void ClearConversionFlag(Guid destinationDocumentGuid)
        {
            _currentDb.ExecuteCommand(
                @"UPDATE DocumentsHeaders SET FullyConverted = 0
                  WHERE Guid IN (SELECT OriginDocumentGuid FROM DocumentsReferences WHERE DestinationDocumentGuid = @p_guid);",
                _currentDb.CreateParameter("@p_guid", destinationDocumentGuid.ToString()));
        }

        /// <summary>
        /// Marks each document referenced by the saved document as fully converted when every one
        /// of its lines has been taken over, by references of the given kind, in at least its own
        /// quantity; otherwise it is marked as not fully converted.
        /// </summary>
        private void UpdateConversionFlag(Guid destinationDocumentGuid, List<DocumentReferenceBE> references, DocumentRelationType relationType)
        {
            if (references == null || references.Count == 0)
                return;

            foreach (Guid originGuid in references.Select(x => x.OriginDocumentGuid).Where(x => x != Guid.Empty).Distinct())
            {
                object pending = _currentDb.ExecuteScalarCommand(
                    @"SELECT COUNT(*) FROM DocumentsBodys DB
                      WHERE DB.DocumentGuid = @p_origin
                        AND ABS(DB.Quantity) > IFNULL((SELECT SUM(ABS(DR.Quantity)) FROM DocumentsReferences DR
                                                       WHERE DR.OriginBodyGuid = DB.Guid AND DR.RelationType = @p_relationType), 0);",
                    _currentDb.CreateParameter("@p_origin", originGuid.ToString()),
                    _currentDb.CreateParameter("@p_relationType", (int)relationType));

                bool fullyConverted = pending != null && pending != DBNull.Value && Convert.ToInt32(pending) == 0;

                _currentDb.ExecuteCommand("UPDATE DocumentsHeaders SET FullyConverted = @p_flag WHERE Guid = @p_origin;",
                    _currentDb.CreateParameter("@p_flag", fullyConverted),
                    _currentDb.CreateParameter("@p_origin", originGuid.ToString()));
            }
        }

        /// <summary>
        /// The headers that match the condition (a WHERE clause from DocumentHeaderProvider, or
        /// null) and are neither deleted nor fully converted. With excludePaid, documents whose
        /// paid amount already covers their total are left out too.
        /// </summary>
        private List<DocumentHeaderBE> GetUnconvertedDocumentHeaders(string condition, bool excludePaid)
        {
            string sql = "SELECT * FROM DocumentsHeaders " + (string.IsNullOrWhiteSpace(condition) ? " WHERE 1 = 1 " : condition) +
                         " AND IFNULL(FullyConverted, 0) = 0 AND IFNULL(Deleted, 0) = 0";
            if (excludePaid)
                sql += " AND IFNULL(PaidAmount, 0) < Total";
            sql += " ORDER BY CreationDate, Number;";

            var headers = new List<DocumentHeaderBE>();
            DataTable table = _currentDb.GetDataTable(sql);
            if (table == null)
                return headers;

            var headerProvider = new DocumentHeaderProvider(_currentDb);
            foreach (DataRow row in table.Rows)
                headers.Add(headerProvider.GetFromDataRow(row, false));
            return headers;
        }

        /// <summary>
        /// The lines of the documents that match the condition (a WHERE clause on the headers)
        /// that are not yet fully converted, each carrying the quantity still left to convert.
        /// </summary>
        private List<DocumentBodyBE> GetUnconvertedLines(string condition)
        {
            string sql = @"SELECT DB.Guid, DB.Quantity - IFNULL((SELECT SUM(DR.Quantity) FROM DocumentsReferences DR
                                                               WHERE DR.OriginBodyGuid = DB.Guid), 0) AS Remaining
                           FROM DocumentsBodys DB
                           WHERE DB.DocumentGuid IN (SELECT Guid FROM DocumentsHeaders " + (condition ?? string.Empty) + @")
                           ORDER BY DB.Id;";

            var lines = new List<DocumentBodyBE>();
            DataTable table = _currentDb.GetDataTable(sql);
            if (table == null)
                return lines;

            foreach (DataRow row in table.Rows)
            {
                decimal remaining = StringUtils.StringToDecimal(row["Remaining"]);
                if (remaining <= 0)
                    continue;

                Guid lineGuid;
                if (!Guid.TryParse(row["Guid"].ToString(), out lineGuid))
                    continue;

                DocumentBodyBE line = DocumentBodySelect(lineGuid);
                if (line == null)
                    continue;

                line.Quantity = remaining;
                lines.Add(line);
            }
            return lines;
        }

        #endregion

        #region Header extra data

        /// <summary>
        /// Writes the document's extra header data (the entity invoiced instead of the customer
        /// and the status) into DocumentsHeadersExtraData, replacing what was stored.
        /// </summary>
        private void InsertOrUpdateHeaderExtraData(ItemTransactionDocument transaction)
        {
            _currentDb.ExecuteCommand("DELETE FROM DocumentsHeadersExtraData WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", transaction.Guid.ToString()));

            if (transaction.ExtraInfo == null)
                return;

            string invoiceEntity = transaction.ExtraInfo.InvoiceEntity != null ? transaction.ExtraInfo.InvoiceEntity.EntityID : null;
            if (string.IsNullOrEmpty(invoiceEntity) && string.IsNullOrEmpty(transaction.ExtraInfo.Status))
                return;

            _currentDb.ExecuteCommand("INSERT INTO DocumentsHeadersExtraData (Guid, InvoiceEntity, Status) VALUES (@p_guid, @p_invoiceEntity, @p_status);",
                _currentDb.CreateParameter("@p_guid", transaction.Guid.ToString()),
                _currentDb.CreateParameter("@p_invoiceEntity", invoiceEntity ?? string.Empty),
                _currentDb.CreateParameter("@p_status", (object)transaction.ExtraInfo.Status ?? DBNull.Value));
        }

        /// <summary>
        /// Reads the document's extra header data back into ExtraInfo. A document without a row
        /// keeps an empty ExtraInfo.
        /// </summary>
        private void FillHeaderExtraData(ItemTransactionDocument document)
        {
            if (document.ExtraInfo == null)
                document.ExtraInfo = new SalesDocumentExtraInfo();

            DataRow row = _currentDb.GetDataRow("SELECT InvoiceEntity, Status FROM DocumentsHeadersExtraData WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", document.Guid.ToString()));
            if (row == null)
                return;

            if (!row.IsNull("Status"))
                document.ExtraInfo.Status = row["Status"].ToString();

            string invoiceEntity = row.IsNull("InvoiceEntity") ? null : row["InvoiceEntity"].ToString();
            if (!string.IsNullOrEmpty(invoiceEntity))
                document.ExtraInfo.InvoiceEntity = new EntityProvider(_currentDb).Get(invoiceEntity);
        }

        #endregion

        #region Line attributes, batches and serial numbers

        /// <summary>
        /// The attribute values stored for a document line, in their stored order.
        /// </summary>
        public List<ItemAttributeElement> GetDetailAttributes(Guid detailGuid)
        {
            var attributes = new List<ItemAttributeElement>();
            DataTable table = _currentDb.GetDataTable(
                "SELECT AttributeId, AttributeValueId FROM DetailItemAttributesMapping WHERE DetailGuid = @p_guid ORDER BY ValueOrder;",
                _currentDb.CreateParameter("@p_guid", detailGuid.ToString()));
            if (table == null)
                return attributes;

            foreach (DataRow row in table.Rows)
            {
                attributes.Add(new ItemAttributeElement
                {
                    ItemAttributeId = Convert.ToInt32(row["AttributeId"]),
                    ItemAttributeValueId = Convert.ToInt32(row["AttributeValueId"])
                });
            }
            return attributes;
        }

        private List<ItemAttributeElement> GetDetailAttributes(SalesDocumentDetail detail)
        {
            return GetDetailAttributes(detail.Guid);
        }

        /// <summary>
        /// Stores the attribute values of a line, in their order, with the line's attribute code.
        /// </summary>
        private void InsertDetailAttributes(SalesDocumentDetail detail)
        {
            if (detail.AttributesInfo == null || detail.AttributesInfo.Attributes == null || detail.AttributesInfo.Attributes.Count == 0)
                return;

            string attributeCode = ItemAttributeElement.GetKey(detail.AttributesInfo.Attributes);
            int order = 0;
            foreach (var attribute in detail.AttributesInfo.Attributes)
            {
                _currentDb.ExecuteCommand(
                    @"INSERT INTO DetailItemAttributesMapping (DocumentGuid, DetailGuid, ItemKeyId, AttributeId, AttributeValueId, ValueOrder, AttributeCode)
                      VALUES (@p_documentGuid, @p_detailGuid, @p_itemKeyId, @p_attributeId, @p_attributeValueId, @p_order, @p_attributeCode);",
                    _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_itemKeyId", detail.ItemKeyId),
                    _currentDb.CreateParameter("@p_attributeId", attribute.ItemAttributeId),
                    _currentDb.CreateParameter("@p_attributeValueId", attribute.ItemAttributeValueId),
                    _currentDb.CreateParameter("@p_order", order++),
                    _currentDb.CreateParameter("@p_attributeCode", attributeCode));
            }
        }

        private void DeleteDocumentDetailsAttributes(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM DetailItemAttributesMapping WHERE DocumentGuid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        /// <summary>
        /// Stores which batches, and how much of each, a line moves; a batch the line brings with
        /// its own Guid that is not stored yet (a new batch) is stored first.
        /// </summary>
        private void SaveBatches(SalesDocumentDetail detail)
        {
            if (detail.Batches == null)
                return;

            foreach (var batch in detail.Batches.Where(x => x != null && !string.IsNullOrEmpty(x.KeyId)))
            {
                if (batch.Guid != Guid.Empty && new Providers.ItemBatchProvider(_currentDb, false).Get(batch.Guid.ToString()) == null)
                    _currentDb.ExecuteCommand(
                        @"INSERT INTO ItemBatch (Guid, KeyId, ItemKeyId, AttributeCode, ExpirationDate, ProductionDate, BatchTypeId, SystemEntryDate)
                          VALUES (@p_guid, @p_keyId, @p_itemKeyId, @p_attributeCode, @p_expirationDate, @p_productionDate, @p_batchTypeId, @p_systemEntryDate);",
                        _currentDb.CreateParameter("@p_guid", batch.Guid.ToString()),
                        _currentDb.CreateParameter("@p_keyId", batch.KeyId),
                        _currentDb.CreateParameter("@p_itemKeyId", batch.ItemKeyId ?? detail.ItemKeyId),
                        _currentDb.CreateParameter("@p_attributeCode", batch.AttributeCode ?? string.Empty),
                        _currentDb.CreateParameter("@p_expirationDate", batch.ExpirationDate),
                        _currentDb.CreateParameter("@p_productionDate", batch.ProductionDate),
                        _currentDb.CreateParameter("@p_batchTypeId", batch.BatchTypeId),
                        _currentDb.CreateParameter("@p_systemEntryDate", DateTime.Now));

                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemBatchDetail (DocumentGuid, DetailGuid, ItemBatchKeyId, Quantity, BatchTypeId)
                      VALUES (@p_documentGuid, @p_detailGuid, @p_keyId, @p_quantity, @p_batchTypeId);",
                    _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_keyId", batch.KeyId),
                    _currentDb.CreateParameter("@p_quantity", batch.Quantity),
                    _currentDb.CreateParameter("@p_batchTypeId", batch.BatchTypeId));
            }
        }

        /// <summary>
        /// Reads back the batches a stored line moves into the line's Batches.
        /// </summary>
        private void GetDetailBatches(SalesDocumentDetail detail)
        {
            DataTable table = _currentDb.GetDataTable(
                @"SELECT IBD.DetailGuid, IBD.ItemBatchKeyId, IBD.Quantity, IBD.BatchTypeId, IB.Guid, IB.ItemKeyId, IB.AttributeCode,
                         IB.ExpirationDate, IB.ProductionDate
                  FROM ItemBatchDetail IBD
                  LEFT JOIN ItemBatch IB ON IB.KeyId = IBD.ItemBatchKeyId AND IB.ItemKeyId = @p_itemKeyId
                  WHERE IBD.DetailGuid = @p_guid;",
                _currentDb.CreateParameter("@p_itemKeyId", detail.ItemKeyId ?? string.Empty),
                _currentDb.CreateParameter("@p_guid", detail.Guid.ToString()));

            List<ItemBatch> batches;
            detail.Batches = GetAllBatches(table).TryGetValue(detail.Guid, out batches) ? batches : new List<ItemBatch>();
        }

        /// <summary>
        /// Narrows the batches of an origin line to the ones a converting line took over: only
        /// the batches the converting line also carries are kept, each with no more than the
        /// quantity the converting line moves of it. The orders then generated for the origin
        /// line undo exactly what was converted.
        /// </summary>
        private void GetConvertedBatches(SalesDocumentDetail detail, SalesDocumentDetail referencedDetail)
        {
            if (referencedDetail.Batches == null || referencedDetail.Batches.Count == 0)
                return;

            var converted = new List<ItemBatch>();
            if (detail.Batches != null)
            {
                foreach (var batch in referencedDetail.Batches)
                {
                    var taken = detail.Batches.FirstOrDefault(x => x != null && x.KeyId == batch.KeyId);
                    if (taken == null)
                        continue;

                    if (Math.Abs(taken.Quantity) < Math.Abs(batch.Quantity))
                        batch.Quantity = Math.Sign(batch.Quantity) * Math.Abs(taken.Quantity);
                    converted.Add(batch);
                }
            }
            referencedDetail.Batches = converted;
        }

        /// <summary>
        /// The same narrowing for every origin line of a stored document: each origin line is
        /// paired, through the stored references, with the document's line that converted it.
        /// </summary>
        private void GetConvertedBatches(List<SalesDocumentDetail> originDetails, List<SalesDocumentDetail> documentDetails)
        {
            if (originDetails == null || documentDetails == null || documentDetails.Count == 0)
                return;

            DataTable references = _currentDb.GetDataTable(
                "SELECT OriginBodyGuid, DestinationBodyGuid FROM DocumentsReferences WHERE DestinationDocumentGuid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", documentDetails[0].DocumentGuid.ToString()));
            if (references == null)
                return;

            foreach (var origin in originDetails)
            {
                foreach (DataRow row in references.Rows)
                {
                    Guid originGuid, destinationGuid;
                    if (!Guid.TryParse(row["OriginBodyGuid"].ToString(), out originGuid) || originGuid != origin.Guid
                        || !Guid.TryParse(row["DestinationBodyGuid"].ToString(), out destinationGuid))
                        continue;

                    var converting = documentDetails.FirstOrDefault(x => x.Guid == destinationGuid);
                    if (converting != null)
                    {
                        GetConvertedBatches(converting, origin);
                        break;
                    }
                }
            }
        }

        private void DeleteDetailBatches(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM ItemBatchDetail WHERE DocumentGuid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        /// <summary>
        /// Stores the serial numbers of a line: each serial number is written (or written over),
        /// then linked to the line and its document.
        /// </summary>
        private void SaveSerialNumbers(SalesDocumentDetail detail)
        {
            if (detail.ListItemSerialNumber == null)
                return;

            foreach (var serialNumber in detail.ListItemSerialNumber.Where(x => x != null))
            {
                // Written every time: saving over a stored document first removes the serial numbers
                // only it used (ItemSerialNumberProvider.DeleteDetails).
                _itemSerialNumberProvider.Save(serialNumber);
                serialNumber.IsNew = false;

                _currentDb.ExecuteCommand(
                    @"DELETE FROM ItemSerialNumberDetail WHERE DetailGuid = @p_detailGuid AND SerialNumberGuid = @p_serialGuid;",
                    _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_serialGuid", serialNumber.Guid.ToString()));
                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemSerialNumberDetail (DocumentGuid, DetailGuid, SerialNumberGuid, SerialNumberType)
                      VALUES (@p_documentGuid, @p_detailGuid, @p_serialGuid, @p_type);",
                    _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_serialGuid", serialNumber.Guid.ToString()),
                    _currentDb.CreateParameter("@p_type", serialNumber.SerialNumberType != null ? (object)serialNumber.SerialNumberType.Id : DBNull.Value));
            }
        }

        #endregion

        #region Document details data (full load)

        /// <summary>
        /// Everything hanging off the lines of a document, read in one go as named tables:
        /// "references", "attributes", "batches", "serialNumbers", "ItemIssues" and
        /// "extraTableReferences". Without a full load only the references are read.
        /// </summary>
        internal List<DataTable> GetDocumentDetailsData(Guid documentGuid, bool loadFullData, bool wasSuspended)
        {
            string bodiesTable = wasSuspended ? "SuspendedDocumentsBodys" : "DocumentsBodys";
            var tables = new List<DataTable>();

            Func<string, string, DataTable> read = (name, sql) =>
            {
                DataTable table = _currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
                if (table != null)
                {
                    table.TableName = name;
                    tables.Add(table);
                }
                return table;
            };

            // The same columns DocumentReferenceProvider reads its references with, so it can
            // build them from this table.
            read("references",
                @"SELECT r.OriginDocumentGuid, r.OriginBodyGuid, r.Quantity, r.DestinationDocumentGuid, r.DestinationBodyGuid, r.RelationType,
                         o.DocumentTypeId AS OriginDocumentTypeId, o.SerieId AS OriginSerieId, o.Number AS OriginNumber, o.DocReference,
                         d.DocumentTypeId AS DestinationDocumentTypeId, d.SerieId AS DestinationSerieId, d.Number AS DestinationNumber
                  FROM DocumentsReferences r
                  LEFT JOIN DocumentsHeaders o ON o.Guid = r.OriginDocumentGuid
                  LEFT JOIN DocumentsHeaders d ON d.Guid = r.DestinationDocumentGuid
                  WHERE r.DestinationDocumentGuid = @p_guid;");

            if (!loadFullData)
                return tables;

            read("attributes", "SELECT DetailGuid, AttributeId, AttributeValueId, ValueOrder FROM DetailItemAttributesMapping WHERE DocumentGuid = @p_guid ORDER BY DetailGuid, ValueOrder;");
            read("batches",
                @"SELECT IBD.DetailGuid, IBD.ItemBatchKeyId, IBD.Quantity, IBD.BatchTypeId, IB.Guid, IB.ItemKeyId, IB.AttributeCode,
                         IB.ExpirationDate, IB.ProductionDate
                  FROM ItemBatchDetail IBD
                  LEFT JOIN " + bodiesTable + @" DB ON DB.Guid = IBD.DetailGuid
                  LEFT JOIN ItemBatch IB ON IB.KeyId = IBD.ItemBatchKeyId AND IB.ItemKeyId = DB.ItemKeyId
                  WHERE IBD.DocumentGuid = @p_guid;");
            read("serialNumbers",
                @"SELECT SND.DetailGuid, SND.SerialNumberGuid FROM ItemSerialNumberDetail SND
                  INNER JOIN " + bodiesTable + @" DB ON DB.Guid = SND.DetailGuid
                  WHERE DB.DocumentGuid = @p_guid;");
            read("ItemIssues",
                @"SELECT IID.DetailGuid, IID.ItemIssueGuid, IID.Quantity, II.ItemKeyId, II.IssueId, II.ReturnWeek, II.ReturnYear, II.WarehouseId
                  FROM ItemIssueDetail IID
                  LEFT JOIN ItemIssue II ON II.Guid = IID.ItemIssueGuid
                  WHERE IID.DocumentGuid = @p_guid;");
            read("extraTableReferences", "SELECT * FROM DocumentExtraFieldReference WHERE DocGuid = @p_guid;");

            return tables;
        }

        /// <summary>
        /// The attribute values of each line, by line guid, from the "attributes" table.
        /// </summary>
        internal Dictionary<Guid, List<ItemAttributeElement>> GetAllAttributes(DataTable table)
        {
            var result = new Dictionary<Guid, List<ItemAttributeElement>>();
            if (table == null)
                return result;

            foreach (DataRow row in table.Rows)
            {
                Guid detailGuid;
                if (!Guid.TryParse(row["DetailGuid"].ToString(), out detailGuid))
                    continue;

                List<ItemAttributeElement> list;
                if (!result.TryGetValue(detailGuid, out list))
                    result[detailGuid] = list = new List<ItemAttributeElement>();

                list.Add(new ItemAttributeElement
                {
                    ItemAttributeId = Convert.ToInt32(row["AttributeId"]),
                    ItemAttributeValueId = Convert.ToInt32(row["AttributeValueId"])
                });
            }
            return result;
        }

        /// <summary>
        /// The batches of each line, by line guid, from the "batches" table.
        /// </summary>
        internal Dictionary<Guid, List<ItemBatch>> GetAllBatches(DataTable table)
        {
            var result = new Dictionary<Guid, List<ItemBatch>>();
            if (table == null)
                return result;

            foreach (DataRow row in table.Rows)
            {
                Guid detailGuid;
                if (!Guid.TryParse(row["DetailGuid"].ToString(), out detailGuid))
                    continue;

                var batch = new ItemBatch
                {
                    KeyId = row["ItemBatchKeyId"].ToString(),
                    Quantity = StringUtils.StringToDecimal(row["Quantity"]),
                    BatchTypeId = row.IsNull("BatchTypeId") ? 0 : Convert.ToInt32(row["BatchTypeId"])
                };
                Guid batchGuid;
                if (!row.IsNull("Guid") && Guid.TryParse(row["Guid"].ToString(), out batchGuid))
                    batch.Guid = batchGuid;
                if (!row.IsNull("ItemKeyId"))
                    batch.ItemKeyId = row["ItemKeyId"].ToString();
                if (!row.IsNull("AttributeCode"))
                    batch.AttributeCode = row["AttributeCode"].ToString();
                if (!row.IsNull("ExpirationDate"))
                    batch.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"]);
                if (!row.IsNull("ProductionDate"))
                    batch.ProductionDate = Convert.ToDateTime(row["ProductionDate"]);

                List<ItemBatch> list;
                if (!result.TryGetValue(detailGuid, out list))
                    result[detailGuid] = list = new List<ItemBatch>();
                list.Add(batch);
            }
            return result;
        }

        /// <summary>
        /// The issues of each line, by line guid, from the "ItemIssues" table, each with the
        /// quantity the line moves of it.
        /// </summary>
        internal Dictionary<Guid, List<ItemIssue>> GetAllItemIssues(DataTable table)
        {
            var result = new Dictionary<Guid, List<ItemIssue>>();
            if (table == null)
                return result;

            foreach (DataRow row in table.Rows)
            {
                Guid detailGuid, issueGuid;
                if (!Guid.TryParse(row["DetailGuid"].ToString(), out detailGuid) || !Guid.TryParse(row["ItemIssueGuid"].ToString(), out issueGuid))
                    continue;

                var issue = new ItemIssue
                {
                    Guid = issueGuid,
                    IsNew = false,
                    Quantity = StringUtils.StringToDecimal(row["Quantity"]),
                    ItemKeyId = row.IsNull("ItemKeyId") ? null : row["ItemKeyId"].ToString(),
                    IssueId = row.IsNull("IssueId") ? null : row["IssueId"].ToString(),
                    ReturnWeek = row.IsNull("ReturnWeek") ? 0 : Convert.ToInt32(row["ReturnWeek"]),
                    ReturnYear = row.IsNull("ReturnYear") ? 0 : Convert.ToInt32(row["ReturnYear"]),
                    WarehouseId = row.IsNull("WarehouseId") ? 0 : Convert.ToInt32(row["WarehouseId"])
                };

                List<ItemIssue> list;
                if (!result.TryGetValue(detailGuid, out list))
                    result[detailGuid] = list = new List<ItemIssue>();
                list.Add(issue);
            }
            return result;
        }

        /// <summary>
        /// Stores the issues of a line: a new issue is first added to ItemIssue (with the line's
        /// item and warehouse when it has none), then each issue is linked to the line with the
        /// quantity the line moves of it.
        /// </summary>
        private void SaveItemIssue(SalesDocumentDetail detail)
        {
            if (detail.ItemIssues == null)
                return;

            foreach (var issue in detail.ItemIssues.Where(x => x != null))
            {
                if (issue.IsNew)
                {
                    _currentDb.ExecuteCommand(
                        @"INSERT INTO ItemIssue (Guid, ItemKeyId, IssueId, ReturnWeek, ReturnYear, Quantity, WarehouseId)
                          VALUES (@p_guid, @p_itemKeyId, @p_issueId, @p_returnWeek, @p_returnYear, @p_quantity, @p_warehouseId);",
                        _currentDb.CreateParameter("@p_guid", issue.Guid.ToString()),
                        _currentDb.CreateParameter("@p_itemKeyId", issue.ItemKeyId ?? detail.ItemKeyId),
                        _currentDb.CreateParameter("@p_issueId", issue.IssueId),
                        _currentDb.CreateParameter("@p_returnWeek", issue.ReturnWeek),
                        _currentDb.CreateParameter("@p_returnYear", issue.ReturnYear),
                        _currentDb.CreateParameter("@p_quantity", issue.Quantity),
                        _currentDb.CreateParameter("@p_warehouseId", issue.WarehouseId != 0 ? issue.WarehouseId : detail.OriginWarehouse));
                    issue.IsNew = false;
                }

                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemIssueDetail (DocumentGuid, DetailGuid, ItemIssueGuid, Quantity)
                      VALUES (@p_documentGuid, @p_detailGuid, @p_issueGuid, @p_quantity);",
                    _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                    _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_issueGuid", issue.Guid.ToString()),
                    _currentDb.CreateParameter("@p_quantity", issue.Quantity));
            }
        }

        /// <summary>
        /// The serial numbers of each line, by line guid, from the "serialNumbers" table; each
        /// serial number is read whole through the serial number provider.
        /// </summary>
        internal Dictionary<Guid, List<ItemSerialNumber>> GetAllSerialNumbers(DataTable table)
        {
            var result = new Dictionary<Guid, List<ItemSerialNumber>>();
            if (table == null)
                return result;

            foreach (DataRow row in table.Rows)
            {
                Guid detailGuid, serialGuid;
                if (!Guid.TryParse(row["DetailGuid"].ToString(), out detailGuid) || !Guid.TryParse(row["SerialNumberGuid"].ToString(), out serialGuid))
                    continue;

                ItemSerialNumber serialNumber = _itemSerialNumberProvider.Get(serialGuid);
                if (serialNumber == null)
                    continue;

                List<ItemSerialNumber> list;
                if (!result.TryGetValue(detailGuid, out list))
                    result[detailGuid] = list = new List<ItemSerialNumber>();
                list.Add(serialNumber);
            }
            return result;
        }

        #endregion

        #region Checking account

        /// <summary>
        /// Debit for a flow of 1 and credit for a flow of 2, the values CheckingAccountFlow holds.
        /// A rectifying document (FRT, RTF) moves the account the other way from the document it
        /// rectifies when its total is negative.
        /// </summary>
        private int SetRectifyingTransactionDueValue(ItemTransactionDocument transaction)
        {
            int flow = transaction.TypeEntity.CheckingAccountFlow;
            if (transaction.TotalAmount < 0)
            {
                if (flow == 1)
                    return 2;
                if (flow == 2)
                    return 1;
            }
            return flow;
        }

        /// <summary>
        /// Writes the document's line in the customer checking account (D for debit, C for
        /// credit), replacing the line it had. The amount is the document's due value, or its
        /// total when nothing is due, always positive: the type carries the sign.
        /// </summary>
        private bool SendToCheckingAccount(DocumentHeaderBE doc, CheckingAccountType type, string description, Entity entity, bool isNew)
        {
            try
            {
                if (!isNew)
                    DeleteFromCheckingAccount(doc);

                decimal amount = doc.DueValue != 0 ? doc.DueValue : doc.Total;

                _currentDb.ExecuteCommand(
                    @"INSERT INTO CheckingAccountCustomers
                        (CustomerKeyId, CustomerName, RegisterDate, ExpirationDate, SerieId, DocNumber, Description, Total, Type, CurrencyId, DocumentTypeId, CurrencyRate)
                      VALUES
                        (@p_customerKeyId, @p_customerName, @p_registerDate, @p_expirationDate, @p_serieId, @p_docNumber, @p_description, @p_total, @p_type, @p_currencyId, @p_documentTypeId, @p_currencyRate);",
                    _currentDb.CreateParameter("@p_customerKeyId", doc.EntityKeyId),
                    _currentDb.CreateParameter("@p_customerName", entity != null && !string.IsNullOrEmpty(entity.Name) ? entity.Name : (doc.EntityDescription ?? string.Empty)),
                    _currentDb.CreateParameter("@p_registerDate", doc.CreationDate),
                    _currentDb.CreateParameter("@p_expirationDate", doc.DueDate == DateTime.MinValue ? doc.CreationDate : doc.DueDate),
                    _currentDb.CreateParameter("@p_serieId", doc.SerieId),
                    _currentDb.CreateParameter("@p_docNumber", doc.Number),
                    _currentDb.CreateParameter("@p_description", description ?? string.Empty),
                    _currentDb.CreateParameter("@p_total", Math.Abs(amount)),
                    _currentDb.CreateParameter("@p_type", type == CheckingAccountType.Credit ? "C" : "D"),
                    _currentDb.CreateParameter("@p_currencyId", doc.CurrencyId == 0 ? 1 : doc.CurrencyId),
                    _currentDb.CreateParameter("@p_documentTypeId", doc.DocumentTypeId),
                    _currentDb.CreateParameter("@p_currencyRate", doc.CurrencyRate == 0 ? 1 : doc.CurrencyRate));
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes the document's line from the customer checking account.
        /// </summary>
        private void DeleteFromCheckingAccount(DocumentHeaderBE doc)
        {
            _currentDb.ExecuteCommand(
                "DELETE FROM CheckingAccountCustomers WHERE DocumentTypeId = @p_type AND SerieId = @p_serie AND DocNumber = @p_number;",
                _currentDb.CreateParameter("@p_type", doc.DocumentTypeId),
                _currentDb.CreateParameter("@p_serie", doc.SerieId),
                _currentDb.CreateParameter("@p_number", doc.Number));
        }

        #endregion

        #region Item contracts

        /// <summary>
        /// Selling a contract item opens a contract for the customer: a record with the item's
        /// term, value limit and tax basis, expiring after the item's term counted from the
        /// document date, and one record per component of the item's contract with its limits and
        /// nothing used yet.
        /// </summary>
        private void GenerateItemContractRecord(ItemTransactionDocument transaction, SalesDocumentDetail detail)
        {
            ItemBE item = detail.Item;
            Guid recordGuid = Guid.NewGuid();
            DateTime recordDate = transaction.CreateDate;

            DateTime expiredDate;
            switch (item.ExpireTimeUnit)
            {
                case PeriodicityUnity.Daily:
                    expiredDate = recordDate.AddDays(item.ExpireTime);
                    break;
                case PeriodicityUnity.Yearly:
                    expiredDate = recordDate.AddYears(item.ExpireTime);
                    break;
                default:
                    expiredDate = recordDate.AddMonths(item.ExpireTime);
                    break;
            }

            _currentDb.ExecuteCommand(
                @"INSERT INTO ItemContractRecord
                    (Guid, ExpireTimeUnit, ExpireTime, Max_Value, TaxInclude, ItemKeyId, RecordDate, EntityKeyId, DocumentGuid, DocumentDetailGuid,
                     TotalValue, ExpiredDate, Credited, FullyCharged, Inactive)
                  VALUES
                    (@p_guid, @p_expireTimeUnit, @p_expireTime, @p_maxValue, @p_taxInclude, @p_itemKeyId, @p_recordDate, @p_entityKeyId, @p_documentGuid,
                     @p_detailGuid, 0, @p_expiredDate, 0, 0, 0);",
                _currentDb.CreateParameter("@p_guid", recordGuid.ToString()),
                _currentDb.CreateParameter("@p_expireTimeUnit", (int)item.ExpireTimeUnit),
                _currentDb.CreateParameter("@p_expireTime", item.ExpireTime),
                _currentDb.CreateParameter("@p_maxValue", item.MaxValue),
                _currentDb.CreateParameter("@p_taxInclude", item.TaxInclude),
                _currentDb.CreateParameter("@p_itemKeyId", detail.ItemKeyId),
                _currentDb.CreateParameter("@p_recordDate", recordDate),
                _currentDb.CreateParameter("@p_entityKeyId", transaction.EntityId ?? string.Empty),
                _currentDb.CreateParameter("@p_documentGuid", transaction.Guid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", detail.Guid.ToString()),
                _currentDb.CreateParameter("@p_expiredDate", expiredDate));

            List<ItemContractDetail> components = item.ItemContractDetails;
            if (components == null || components.Count == 0)
                components = new ItemContractDetailProvider(_currentDb).GetAll().Where(x => x.ItemKeyId == detail.ItemKeyId).ToList();

            foreach (var component in components)
            {
                _currentDb.ExecuteCommand(
                    @"INSERT INTO ItemContractDetailRecord
                        (Guid, RecordGuid, ItemKeyId, ComponentKeyId, DetailType, Max_Value, MaxQuantity, AttributeCode, RecordDate, TotalValue, TotalQuantity)
                      VALUES
                        (@p_guid, @p_recordGuid, @p_itemKeyId, @p_componentKeyId, @p_detailType, @p_maxValue, @p_maxQuantity, @p_attributeCode, @p_recordDate, 0, 0);",
                    _currentDb.CreateParameter("@p_guid", Guid.NewGuid().ToString()),
                    _currentDb.CreateParameter("@p_recordGuid", recordGuid.ToString()),
                    _currentDb.CreateParameter("@p_itemKeyId", detail.ItemKeyId),
                    _currentDb.CreateParameter("@p_componentKeyId", component.ComponentKeyId ?? string.Empty),
                    _currentDb.CreateParameter("@p_detailType", component.DetailType),
                    _currentDb.CreateParameter("@p_maxValue", component.MaxValue),
                    _currentDb.CreateParameter("@p_maxQuantity", component.MaxQuantity),
                    _currentDb.CreateParameter("@p_attributeCode", (object)component.AttributeCode ?? DBNull.Value),
                    _currentDb.CreateParameter("@p_recordDate", recordDate));
            }
        }

        /// <summary>
        /// A contract item returned on an invoice that brings stock in (a credit note) credits the
        /// contracts its origin lines opened: they stay on record, marked as credited and
        /// inactive.
        /// </summary>
        private void VoidItemContract(ItemTransactionDocument transaction, SalesDocumentDetail detail)
        {
            if (detail.DetailReferences == null)
                return;

            foreach (var reference in detail.DetailReferences.Where(x => x.OriginBodyGuid != Guid.Empty))
            {
                _currentDb.ExecuteCommand(
                    "UPDATE ItemContractRecord SET Credited = 1, Inactive = 1 WHERE DocumentDetailGuid = @p_detailGuid;",
                    _currentDb.CreateParameter("@p_detailGuid", reference.OriginBodyGuid.ToString()));
            }
        }

        #endregion

        #region Business account ledger

        /// <summary>
        /// Posts each bank payment of the document (a cheque, transfer ... whose bank detail names
        /// a business account) to that account, one movement per payment, marked as not yet
        /// deposited. The movement goes to the opposite side of the document type's cashier flow,
        /// as the cashier movements of the document do; those are posted by the business account
        /// flow, not here. A deleted document, or a type that moves no money, posts nothing.
        /// </summary>
        private void GenerateLedger(ItemTransactionDocument transaction)
        {
            if (transaction.Deleted || transaction.PaymentDetails == null || transaction.TypeEntity == null)
                return;

            BalanceTypes balanceType = transaction.TypeEntity.CashierFlow.GetInverse();
            if (balanceType == BalanceTypes.none)
                return;

            foreach (var payment in transaction.PaymentDetails)
            {
                var bankDetail = payment.PaymentBankDetail;
                if (bankDetail == null || bankDetail.Guid == Guid.Empty || bankDetail.BusinessAccountId <= 0)
                    continue;

                decimal amount = bankDetail.Amount != 0 ? bankDetail.Amount : payment.Total;

                _currentDb.ExecuteCommand(
                    @"INSERT INTO BusinessAccountLedger
                        (Amount, BalanceType, BusinessAccountId, CreationDate, CurrencyId, CurrencyRate, DocumentNumber, DocumentSerieId, DocumentTypeId,
                         EntityKeyId, EntityType, IsPending, IsManual, PaymentDate, Comments, CreationUserId, DocReferences, DocumentGuid, PaymentDetailGuid,
                         DocumentIsDeposited, PaymentTypeId)
                      VALUES
                        (@p_amount, @p_balanceType, @p_accountId, @p_creationDate, @p_currencyId, @p_currencyRate, @p_number, @p_serieId, @p_typeId,
                         @p_entityKeyId, @p_entityType, 0, 0, @p_paymentDate, @p_comments, @p_userId, @p_docReferences, @p_documentGuid, @p_paymentDetailGuid,
                         0, @p_paymentTypeId);",
                    _currentDb.CreateParameter("@p_amount", Math.Abs(amount)),
                    _currentDb.CreateParameter("@p_balanceType", (int)(amount < 0 ? balanceType.GetInverse() : balanceType)),
                    _currentDb.CreateParameter("@p_accountId", bankDetail.BusinessAccountId),
                    _currentDb.CreateParameter("@p_creationDate", transaction.CreateDate),
                    _currentDb.CreateParameter("@p_currencyId", payment.CurrencyId == 0 ? 1 : payment.CurrencyId),
                    _currentDb.CreateParameter("@p_currencyRate", payment.CurrencyRate == 0 ? 1 : payment.CurrencyRate),
                    _currentDb.CreateParameter("@p_number", transaction.Number),
                    _currentDb.CreateParameter("@p_serieId", transaction.Series),
                    _currentDb.CreateParameter("@p_typeId", transaction.Type),
                    _currentDb.CreateParameter("@p_entityKeyId", string.IsNullOrEmpty(transaction.EntityId) ? "0" : transaction.EntityId),
                    _currentDb.CreateParameter("@p_entityType", transaction.TypeEntity.EntityType),
                    _currentDb.CreateParameter("@p_paymentDate", bankDetail.DeferredDate == DateTime.MinValue ? transaction.CreateDate : bankDetail.DeferredDate),
                    _currentDb.CreateParameter("@p_comments", (transaction.DocumentIdentifier + " - " + bankDetail.PaymentMechanism).Trim(' ', '-')),
                    _currentDb.CreateParameter("@p_userId", transaction.SalesManId),
                    _currentDb.CreateParameter("@p_docReferences", transaction.DocumentIdentifier ?? string.Empty),
                    _currentDb.CreateParameter("@p_documentGuid", transaction.Guid.ToString()),
                    _currentDb.CreateParameter("@p_paymentDetailGuid", bankDetail.Guid.ToString()),
                    _currentDb.CreateParameter("@p_paymentTypeId", payment.PaymentTypeId));
            }
        }

        #endregion

        #region Digital archive folders of the payments

        private const string PaymentsFolderName = "Payments";
        private const string PaymentsFolderCaption = "Pagamentos";

        /// <summary>
        /// The folder of the document's payments in the digital archive: a system folder under
        /// the document's own folder (named by its guid, captioned with its identifier), which
        /// sits at the root. When parentId names an existing folder (the parent of a payment
        /// folder already built), that folder is the answer. A missing document folder is
        /// created. A missing payments folder is created when saveFolders is set, and otherwise
        /// returned in memory only (Id 0), for the caller to save once a file needs it.
        /// </summary>
        private DigitalArchiveDirectory VerifyDocumentTreeFolders(int parentId, DigitalArchiveDirectoryProvider directoryProvider,
            ItemTransactionDocument transaction, bool saveFolders = false)
        {
            if (parentId > 0)
            {
                DigitalArchiveDirectory given = directoryProvider.Get(parentId);
                if (given != null)
                    return given;
            }

            string documentFolderName = transaction.Guid.ToString();
            string documentCaption = string.IsNullOrEmpty(transaction.DocumentIdentifier) ? documentFolderName : transaction.DocumentIdentifier;

            DigitalArchiveDirectory documentFolder = directoryProvider.Get(documentFolderName, typeof(ItemTransactionDocument), documentCaption)
                ?? directoryProvider.CreateFolderWithParent<ItemTransactionDocument>(documentCaption, null, documentFolderName);
            if (documentFolder == null)
                return null;

            DigitalArchiveDirectory paymentsFolder = directoryProvider.Get(PaymentsFolderName, documentFolder.Id, typeof(ItemTransactionDocument));
            if (paymentsFolder != null)
                return paymentsFolder;

            if (saveFolders)
                return directoryProvider.CreateFolderWithParent<ItemTransactionDocument>(PaymentsFolderCaption, documentFolder, PaymentsFolderName);

            Guid folderIdentifier = Guid.NewGuid();
            return new DigitalArchiveDirectory
            {
                Id = 0,
                FolderIdentifier = folderIdentifier,
                Name = PaymentsFolderName,
                Caption = PaymentsFolderCaption,
                IdParent = documentFolder.Id,
                Path = documentFolder.Path + "/" + folderIdentifier,
                Type = typeof(ItemTransactionDocument),
                CreationUserId = -1,
                PermissionType = 0,
                SystemFolder = true
            };
        }

        /// <summary>
        /// Makes sure a payment's folder is stored under the payments folder and returns the
        /// stored folder. A folder already stored is moved under the payments folder, and its
        /// caption updated, when they differ; a new one is inserted there.
        /// </summary>
        private DigitalArchiveDirectory VerifyPaymentFolder(DigitalArchiveDirectoryProvider directoryProvider, DigitalArchiveDirectory paymentsFolder,
            DigitalArchiveDirectory paymentFolder)
        {
            DigitalArchiveDirectory stored = paymentFolder.FolderIdentifier == Guid.Empty ? null : directoryProvider.Get(paymentFolder.FolderIdentifier);
            if (stored != null)
            {
                if (stored.IdParent != paymentsFolder.Id || stored.Caption != paymentFolder.Caption)
                {
                    stored.IdParent = paymentsFolder.Id;
                    stored.Path = paymentsFolder.Path + "/" + stored.FolderIdentifier;
                    stored.Caption = paymentFolder.Caption;
                    directoryProvider.Save(stored, false);
                }
                return stored;
            }

            if (paymentFolder.FolderIdentifier == Guid.Empty)
                paymentFolder.FolderIdentifier = Guid.NewGuid();
            if (string.IsNullOrEmpty(paymentFolder.Name))
                paymentFolder.Name = paymentFolder.FolderIdentifier.ToString();
            if (paymentFolder.Type == null)
                paymentFolder.Type = typeof(PaymentBankDetail);
            paymentFolder.IdParent = paymentsFolder.Id;
            paymentFolder.Path = paymentsFolder.Path + "/" + paymentFolder.FolderIdentifier;
            paymentFolder.CreationUserId = -1;
            paymentFolder.PermissionType = 0;

            directoryProvider.Save(paymentFolder, true);
            return directoryProvider.Get(paymentFolder.FolderIdentifier) ?? paymentFolder;
        }

        #endregion

        /// <summary>
        /// A credit note paid by MB WAY, whose payment has to be refunded through MB WAY.
        /// </summary>
        private bool IsDocumentMBWayAndCreditNote(string invoiceType, string paymentMechanism)
        {
            return invoiceType == "NC" && paymentMechanism == PaymentMechanism.MW.ToString();
        }

        /// <summary>
        /// Refunds through MB WAY the payment of the document the credit note references. Gives
        /// "Success" when the refund went through, and otherwise the reason it was not done.
        /// </summary>
        private string GetPaymentDetailToRefundMBWay(ItemTransactionDocument transaction, DocumentReferenceBE reference)
        {
            return new PaymentMBWayDetail().IsRefundSucceeded(transaction, reference);
        }

        /// <summary>
        /// Refunds through Guita the payment of the document a credit note paid by Guita
        /// references. Any other document needs no refund and succeeds at once. The refund fails
        /// when the origin has no stored Guita payment, when the credit note exceeds what was
        /// paid, or when the wallet does not accept it ("Aceitado"); the error then says why.
        /// </summary>
        private FunctionResponse GetPaymentDetailToRefundGuita(ItemTransactionDocument transaction, DocumentReferenceBE reference)
        {
            var response = new FunctionResponse(true);
            if (transaction.InvoiceType != "NC" || transaction.PaymentType == null
                || transaction.PaymentType.PaymentMechanism != PaymentMechanism.GA.ToString())
                return response;

            DataRow payment = _currentDb.GetDataRow("SELECT TransactionId, Amount FROM Guitapaymentdetails WHERE DocumentGuid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", reference.OriginDocumentGuid.ToString()));
            Guid transactionId;
            if (payment == null || !Guid.TryParse(payment["TransactionId"].ToString(), out transactionId))
            {
                response.AppendError("Pagamento Guita do documento de origem não encontrado.");
                return response;
            }

            if (transaction.TotalAmount > StringUtils.StringToDecimal(payment["Amount"]))
            {
                response.AppendError("O valor a devolver excede o valor pago com Guita.");
                return response;
            }

            string status = new PaymentGuitaDetail().RefundPayment(transactionId);
            if (status != "Aceitado")
                response.AppendError(string.IsNullOrEmpty(status) ? "Devolução Guita não aceite." : status);
            return response;
        }
    }
}
