/*
 * Produces a batch of MySQL DDL that creates the expected indexes and unique constraints that are
 * not yet present. Each candidate is checked with IndexExists, with ConstraintExists for the Items
 * unique key, and with TableExists first for Customers. Its CREATE INDEX or ALTER TABLE statement
 * is appended only when the check finds it missing. Apart from those checks nothing runs here; the
 * semicolon-separated string goes back to the caller. MySQL requires index names to be unique only
 * within a table, so names repeat across tables, and every check passes both the table and the
 * name.
 */
using System;
using MySqlConnector;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        /// <summary>
        /// Obtemos os indices a criar na base de dados
        /// </summary>
        /// <returns></returns>
        public string GetIndexesCreationString()
        {
            // Each appended statement ends with its own semicolon, so the caller gets one
            // multi-statement string in source order.
            string createIndixes = string.Empty;
            
            // The name idx_xcardid is used on several tables, but the check is per table, so
            // finding it on one table does not skip it on another. Here it covers Id, which
            // differs from the document tables below.
            if (!IndexExists("XConfigSaleZonesAreaObjects", "idx_xcardid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_xcardid ON XConfigSaleZonesAreaObjects(Id);";
            }

            if (!IndexExists("XConfigSaleZonesAreaObjectsHistory", "idx_xcardid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_xcardid ON XConfigSaleZonesAreaObjectsHistory(Id);";
            }

            /*DocumentsBodys table*/
            if (!IndexExists("DocumentsBodys", "idx_creationdate"))
            {
                // CreationDate and CloseDate each get their own single-column index, so a range
                // filter on either date can use one.
                createIndixes = createIndixes + "CREATE INDEX idx_creationdate ON DocumentsBodys(CreationDate);";
            }
            if (!IndexExists("DocumentsBodys", "idx_closedate"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_closedate ON DocumentsBodys(CloseDate);";
            }
            if (!IndexExists("DocumentsBodys", "idx_xcardid"))
            {
                // On DocumentsBodys, idx_xcardid covers SaleZoneAreaObjectId rather than Id. The
                // name alone does not show which column an index holds.
                createIndixes = createIndixes + "CREATE INDEX idx_xcardid ON DocumentsBodys(SaleZoneAreaObjectId);";
            }
            if (!IndexExists("DocumentsBodys", "idx_number"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_number ON DocumentsBodys(Number);";
            }
            if (!IndexExists("DocumentsBodys", "idx_serieid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_serieid ON DocumentsBodys(serieid);";
            }
            /*DocumentsBodys table*/

            /*DocumentsBodysSub table*/
            if (!IndexExists("DocumentsBodysSub", "idx_bodyssub_creationdate"))
            {
                // The Sub table uses names prefixed idx_bodyssub_ but indexes the same five
                // columns as DocumentsBodys.
                createIndixes = createIndixes + "CREATE INDEX idx_bodyssub_creationdate ON DocumentsBodysSub(CreationDate);";
            }
            if (!IndexExists("DocumentsBodysSub", "idx_bodyssub_closedate"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_bodyssub_closedate ON DocumentsBodysSub(CloseDate);";
            }
            if (!IndexExists("DocumentsBodysSub", "idx_bodyssub_xcardid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_bodyssub_xcardid ON DocumentsBodysSub(SaleZoneAreaObjectId);";
            }
            if (!IndexExists("DocumentsBodysSub", "idx_bodyssub_number"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_bodyssub_number ON DocumentsBodysSub(Number);";
            }
            if (!IndexExists("DocumentsBodysSub", "idx_bodyssub_serieid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_bodyssub_serieid ON DocumentsBodysSub(serieid);";
            }
            /*DocumentsBodysSub table END*/

            /*DocumentsHeaders table*/
            if (!IndexExists("DocumentsHeaders", "idx_creationdate"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_creationdate ON DocumentsHeaders(CreationDate);";
            }
            if (!IndexExists("DocumentsHeaders", "idx_closedate"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_closedate ON DocumentsHeaders(CloseDate);";
            }
            if (!IndexExists("DocumentsHeaders", "idx_xcardid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_xcardid ON DocumentsHeaders(SaleZoneAreaObjectId);";
            }
            if (!IndexExists("DocumentsHeaders", "idx_number"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_number ON DocumentsHeaders(Number);";
            }
            if (!IndexExists("DocumentsHeaders", "idx_serieid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_serieid ON DocumentsHeaders(serieid);";
            }
            if (!IndexExists("DocumentsHeaders", "idx_documenttypeid"))
            {
                // Of the three document tables above, only DocumentsHeaders gets an index on
                // DocumentTypeId.
                createIndixes = createIndixes + "CREATE INDEX idx_documenttypeid ON DocumentsHeaders(DocumentTypeId);";
            }
            /*DocumentsHeaders table*/



            /*Tmp tables*/
            if (!IndexExists("TmpDocumentsTables", "idx_serieid"))
            {
                // TmpDocumentsTables gets only the serieid and SaleZoneAreaObjectId indexes, with
                // the same names used on the document tables.
                createIndixes = createIndixes + "CREATE INDEX idx_serieid ON TmpDocumentsTables(serieid);";
            }
            if (!IndexExists("TmpDocumentsTables", "idx_xcardid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_xcardid ON TmpDocumentsTables(SaleZoneAreaObjectId);";
            }
            /*Tmp tables*/
            
            if (!IndexExists("Items", "idx_keyid"))
            {
                // The UK_Items unique constraint further down covers the same KeyId column and is
                // checked separately, by constraint name.
                createIndixes = createIndixes + "CREATE INDEX idx_keyid ON Items(keyid);";
            }

            // Customers is the only table checked with TableExists first. When it is missing, both
            // Customers statements are left out, since creating an index on an absent table would
            // fail.
            if (TableExists("Customers") && !IndexExists("Customers", "idx_customerid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_customerid ON Customers(keyid);";
            }

            if (TableExists("Customers") && !IndexExists("Customers", "idx_customervat"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_customervat ON Customers(vat);";
            }

            // This ALTER fails if Items already holds duplicate KeyId values, because MySQL cannot
            // build a unique index over them. Once it is in place, new duplicates are rejected.
            if (!ConstraintExists("Items", "UK_Items"))
            {
                createIndixes = createIndixes + "alter table Items add constraint UK_Items Unique (KeyId);";
            }

            if (!IndexExists("InvoicePaymentDetails", "idx_invoicepaymentindex"))
            {
                // Under the leftmost-prefix rule, this composite index serves lookups by
                // DocumentTypeId, by DocumentTypeId and SerieId, or by all three. It does not
                // serve lookups by SerieId or InvoiceNumber alone.
                createIndixes = createIndixes + "CREATE INDEX idx_invoicepaymentindex ON InvoicePaymentDetails(DocumentTypeId, SerieId, InvoiceNumber);";
            }

            // Serves lookups by Receiver, optionally narrowed by MessageType. It does not help a
            // filter on MessageType alone.
            if (!IndexExists("Inbox", "idx_inbox"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_inbox ON Inbox ( Receiver, MessageType );";
            }

            if (!IndexExists("PaymentBankDetails", "idx_Guid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_Guid ON PaymentBankDetails (Guid);";
            }

            if (!IndexExists("BusinessAccountLedger", "idx_BusinessAccountId"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_BusinessAccountId ON BusinessAccountLedger(BusinessAccountId);";
            }

            if (!IndexExists("BusinessAccountLedger", "idx_CreationDate"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_CreationDate ON BusinessAccountLedger(CreationDate);";
            }

            if (!IndexExists("BusinessAccountLedger", "idx_BusinessAccountLedger"))
            {
                // BusinessAccountLedger gets BusinessAccountId alone, CreationDate alone, and this
                // pair. A query such as BusinessAccountId = 5 with CreationDate between two dates
                // can seek on the pair and then range over the dates.
                createIndixes = createIndixes + "CREATE INDEX idx_BusinessAccountLedger ON BusinessAccountLedger(BusinessAccountId, CreationDate);";
            }

            // The same guid index names recur for each header and body table family:
            // DocumentsHeaders and DocumentsBodys, their Sub tables, and the Manual and Canceled
            // tables. Each body table also gets an index on documentguid.
            if (!IndexExists("DocumentsHeaders", "idx_documentsheadersguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsheadersguidindex ON DocumentsHeaders(guid);";
            }

            if (!IndexExists("DocumentsBodys", "idx_documentsbodysguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysguidindex ON DocumentsBodys(guid);";
            }
            if (!IndexExists("DocumentsBodys", "idx_documentsbodysdocumentguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysdocumentguidindex ON DocumentsBodys(documentguid);";
            }

            if (!IndexExists("DocumentsHeadersSub", "idx_documentsheadersguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsheadersguidindex ON DocumentsHeadersSub(guid);";
            }

            if (!IndexExists("DocumentsBodysSub", "idx_documentsbodysguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysguidindex ON DocumentsBodysSub(guid);";
            }
            if (!IndexExists("DocumentsBodysSub", "idx_documentsbodysdocumentguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysdocumentguidindex ON DocumentsBodysSub(documentguid);";
            }

            if (!IndexExists("DocHeadersManual", "idx_documentsheadersguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsheadersguidindex ON DocHeadersManual(guid);";
            }

            if (!IndexExists("DocBodysManual", "idx_documentsbodysguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysguidindex ON DocBodysManual(guid);";
            }
            if (!IndexExists("DocBodysManual", "idx_documentsbodysdocumentguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysdocumentguidindex ON DocBodysManual(documentguid);";
            }

            if (!IndexExists("DocHeadersCanceled", "idx_documentsheadersguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsheadersguidindex ON DocHeadersCanceled(guid);";
            }

            if (!IndexExists("DocBodysCanceled", "idx_documentsbodysguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysguidindex ON DocBodysCanceled(guid);";
            }
            if (!IndexExists("DocBodysCanceled", "idx_documentsbodysdocumentguidindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_documentsbodysdocumentguidindex ON DocBodysCanceled(documentguid);";
            }

            if (!IndexExists("ReceiptsBodys", "idx_receiptsbodysindex"))
            {
                // Same column order as the invoice payment index: DocumentTypeId, then SerieId,
                // then Number.
                createIndixes = createIndixes + "CREATE INDEX idx_receiptsbodysindex ON ReceiptsBodys(DocumentTypeId, SerieId, Number);";
            }

            if (!IndexExists("CustomersContacts", "idx_customerscontactsindex"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_customerscontactsindex ON CustomersContacts(CustomerKeyId);";
            }
            
            if (!IndexExists("CovenantAgreementItems", "idx_CovenantAgreementItems"))
            {
                // Serves lookups by Id, or by Id and Reference. The next index similarly leads
                // with CovenantId, so a filter on EntityKeyId alone cannot use it.
                createIndixes = createIndixes + "CREATE INDEX idx_CovenantAgreementItems ON CovenantAgreementItems(Id, Reference);";
            }
            if (!IndexExists("CustomerCovenantAgreements", "idx_CustomerCovenantAgreements"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_CustomerCovenantAgreements ON CustomerCovenantAgreements(CovenantId, EntityKeyId);";
            }
            if (!IndexExists("DocumentsBodys", "idx_itemkeyId"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_itemkeyid ON DocumentsBodys (ItemKeyId) using hash;";
            }

            if (!IndexExists("BusinessAccountLedger", "idx_DocumentGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_DocumentGuid ON BusinessAccountLedger(DocumentGuid);";
            }

            if (!IndexExists("ServiceOrder", "idx_serieNumber"))
            {
                // ALTER TABLE ... ADD INDEX has the same effect as CREATE INDEX. The columns run
                // Serie then Number, ascending, so lookups by Serie, or by Serie and Number, can
                // use it.
                createIndixes = createIndixes + "ALTER TABLE ServiceOrder ADD INDEX idx_serieNumber (Serie ASC, Number ASC);";
            }

            if (!IndexExists("documentsheadersextradata", "idx_ServiceOrderGuid"))
            {
                createIndixes = createIndixes + "Create index idx_ServiceOrderGuid on documentsheadersextradata(ServiceOrderGuid);";
            }

            if (!IndexExists("ReceiptsHeaders", "idx_ReceiptsHeadersGuid"))
            {
                // The receipt tables are indexed by guid columns: the header Guid, the body Guid
                // and DocumentGuid, the payment-detail DocumentGuid, and the tax-detail BodyGuid.
                createIndixes = createIndixes + "CREATE INDEX idx_ReceiptsHeadersGuid ON ReceiptsHeaders(Guid);";
            }

            if (!IndexExists("ReceiptsBodys", "idx_ReceiptsBodysGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_ReceiptsBodysGuid ON ReceiptsBodys(Guid);";
            }

            if (!IndexExists("ReceiptsBodys", "idx_ReceiptsBodysDocumentGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_ReceiptsBodysDocumentGuid ON ReceiptsBodys(DocumentGuid);";
            }

            if (!IndexExists("ReceiptsPaymentDetails", "idx_ReceiptsPaymentDetailsDocumentGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_ReceiptsPaymentDetailsDocumentGuid ON ReceiptsPaymentDetails(DocumentGuid);";
            }

            if (!IndexExists("ReceiptsTaxDetails", "idx_ReceiptsTaxDetailsBodyGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_ReceiptsTaxDetailsBodyGuid ON ReceiptsTaxDetails(BodyGuid);";
            }

            if (!IndexExists("DocumentsReferences", "idx_DocumentsReferencesOriginBodyGuid"))
            {
                // Both OriginBodyGuid and DestinationBodyGuid are indexed, so references can be
                // looked up from either end.
                createIndixes = createIndixes + "CREATE INDEX idx_DocumentsReferencesOriginBodyGuid ON DocumentsReferences(OriginBodyGuid);";
            }

            if (!IndexExists("DocumentsReferences", "idx_DocumentsReferencesDestinationBodyGuid"))
            {
                createIndixes = createIndixes + "CREATE INDEX idx_DocumentsReferencesDestinationBodyGuid ON DocumentsReferences(DestinationBodyGuid);";
            }
           
            if (!IndexExists("UserTask", "idx_taskResourceId"))
            {
                createIndixes = createIndixes + "ALTER TABLE UserTask ADD INDEX idx_taskResourceId (TaskResourceId);";
            }
            
            if (!IndexExists("UserTaskResources", "idx_parentId"))
            {
                createIndixes = createIndixes + "ALTER TABLE UserTaskResources ADD INDEX idx_parentId (ParentId);";
            }
            
            if (!IndexExists("UserTaskDependencies", "idx_parent"))
            {
                // Parent and Dependent get separate indexes, so dependency rows can be found from
                // either side.
                createIndixes = createIndixes + "ALTER TABLE UserTaskDependencies ADD INDEX idx_parent (Parent);";
            }
            
            if (!IndexExists("UserTaskDependencies", "idx_dependent"))
            {
                createIndixes = createIndixes + "ALTER TABLE UserTaskDependencies ADD INDEX idx_dependent (Dependent);";
            }

            if (!IndexExists("salessat", "idx_salessat_guid"))
            {
                createIndixes = createIndixes + "create index idx_salessat_guid on salessat(headerguid) using HASH;";
            }

            if (!IndexExists("Entities", "Entities_EntityGuid_UNIQUE"))
            {
                // The backticks quote the identifiers. Unlike the plain indexes, this one is
                // UNIQUE, so the ALTER fails if Entities already has duplicate EntityGuid values,
                // and afterwards new duplicates are rejected.
                createIndixes += "ALTER TABLE Entities ADD UNIQUE INDEX `Entities_EntityGuid_UNIQUE` (`EntityGuid` ASC);";
            }
            // Empty when every index and constraint already exists and Customers is either indexed
            // or absent. Otherwise it holds only the missing statements, in source order.
            return createIndixes;
        }
    }
}
