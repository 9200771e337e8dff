/*
 * Reads and writes rows of the XConfigDocumentsTypes table through one DbUniversal connection,
 * turning each row into an XConfigDocumentsTypesBE with a single private row mapper that every
 * read path shares. Lookups go by numeric Id or by a KeyId that is upper-cased and cut to three
 * characters, and list reads sort by DocumentOrder then Id, with some lists filtered afterwards in
 * memory. Save adjusts the ExtraTableRequired flag and then hands off to Insert or Update, which
 * bind the same 39 named parameters and stamp SyncStamp with the current time. GetADEId and
 * CreateDefaultInventoryDocuments create missing built-in types when needed, refresh or extend the
 * GlobalVars document-type list and notify terminals through TerminalProvider. Most database calls
 * log the exception through Log and rethrow it, GetCloudSyncStatus lets errors pass up without
 * logging, and CheckIfExists returns false instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Data
{
    /// <summary>
    /// Implements the provider interface twice, once keyed by int Id and once by string KeyId,
    /// which is why Get has two overloads. Each instance stays bound to the DbUniversal chosen at
    /// construction for all of its queries.
    /// </summary>
    public class DocumentTypeProvider : IEntityProvider<XConfigDocumentsTypesBE>, IEntityProvider<XConfigDocumentsTypesBE, string>
    {
        #region Data
        /// <summary>
        /// The Db object
        /// </summary>
        private DbUniversal _currentDb;
        #endregion

        #region Constructors

        /// <summary>
        /// Reads Db.CurrentDatabase once, so if that property later refers to another object, this
        /// instance keeps using the one captured here.
        /// </summary>
        public DocumentTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }
        
        /// <summary>
        /// Lets callers pass a connection context to share. GetADEId and
        /// CreateDefaultInventoryDocuments pass this instance's own context on to TerminalProvider
        /// in the same way.
        /// </summary>
        public DocumentTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #endregion

        #region IEntityProvider Methods

        /// <summary>
        /// Returns the mapped entity for the row with this Id, or null when GetDataRow yields no
        /// row.
        /// </summary>
        public XConfigDocumentsTypesBE Get(int documentsTypeId)
        {
            DataRow data;
            DbParameter[] dbParameters = new DbParameter[1];

            // The select uses * because the row mapper reads every column by name, and a missing
            // column would make DataRow.IsNull throw.
            string SQL = "Select * From XConfigDocumentsTypes Where Id = @p_id;";

            try
            {
                dbParameters[0] = _currentDb.CreateParameter("@p_id", documentsTypeId);

                // GetDataRow gives back a single row; the null check below is the only not-found
                // signal.
                data = _currentDb.GetDataRow(SQL, dbParameters);
                if (data != null)
                {
                    return FillFromXConfigDocumentTypeDataRow(data);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the log before it is rethrown, so the failure is
                // recorded even if a caller catches it.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Looks a type up by its KeyId after normalising the key. A null keyId throws
        /// NullReferenceException at ToUpper, which sits outside the try, so that case is not
        /// logged.
        /// </summary>
        public XConfigDocumentsTypesBE Get(string keyId)
        {
            DataRow data;
            DbParameter[] dbParameters = new DbParameter[1];

            // Normalisation example: "inventory" becomes "INVENTORY" and then "INV", so any key
            // longer than three characters matches only on its first three.
            keyId = keyId.ToUpper();

            // No dataBase o KeyId tem o maximo 3 Caracteres
            if (keyId.Length > 3)
                keyId = keyId.Substring(0, 3);
            
            string SQL = "Select * From XConfigDocumentsTypes Where KeyId = @p_keyId;";

            try
            {
                // The key is bound as a parameter, so quotes in it need no escaping.
                dbParameters[0] = _currentDb.CreateParameter("@p_keyId", keyId);

                data = _currentDb.GetDataRow(SQL, dbParameters);
                if (data != null)
                {
                    return FillFromXConfigDocumentTypeDataRow(data);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// An empty string tells the filtered overload to add no WHERE clause, so every row is
        /// returned.
        /// </summary>
        public List<XConfigDocumentsTypesBE> GetAll()
        {
            return GetAll("");
        }

        /// <summary>
        /// Builds the WHERE clause from invoiceType in one of three ways. An empty string gives no
        /// filter. A value containing a comma is appended unchanged after "in", so the caller must
        /// pass a complete SQL list such as "('FT','FS')". Any other value is compared as a single
        /// quoted literal. A null invoiceType throws NullReferenceException at Contains, which runs
        /// before the try.
        /// </summary>
        public List<XConfigDocumentsTypesBE> GetAll(string invoiceType)
        {
            XConfigDocumentsTypesBE auxEntity;
            List<XConfigDocumentsTypesBE> list = new List<XConfigDocumentsTypesBE>();

            string sqlWhere = "";
            if (invoiceType != "")
            {
                if (invoiceType.Contains(","))
                {
                    sqlWhere = " Where InvoiceType in " + invoiceType;
                }
                else
                {
                    // Single quotes are doubled so the value stays one SQL literal, for example
                    // D'X is sent as 'D''X'.
                    sqlWhere = " Where InvoiceType = '" + invoiceType.Replace("'", "''") + "'";
                }
            }

             // Id breaks ties between equal DocumentOrder values, so rows that share an order
             // still come back in a repeatable sequence.
             string SQL = "select * from XConfigDocumentsTypes " + sqlWhere + "    order by DocumentOrder, Id; ";

            try
            {
                DataTable dt = _currentDb.GetDataTable(SQL);

                // If GetDataTable yields null, the method returns an empty list rather than null.
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        auxEntity = FillFromXConfigDocumentTypeDataRow(dt.Rows[i]);
                        list.Add(auxEntity);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return list;
        }

        /// <summary>
        /// Apenas Documentos de Vendas
        /// </summary>
        /// <returns></returns>
        public List<XConfigDocumentsTypesBE> GetAllSalesDocuments()
        {
            XConfigDocumentsTypesBE auxEntity;
            List<XConfigDocumentsTypesBE> list = new List<XConfigDocumentsTypesBE>();

            // Keeps rows whose documenttype is 0 and drops the CM and DC invoice types. Because
            // the <> comparisons are unknown for NULL in SQL, rows with a NULL invoicetype are
            // dropped as well.
            string SQL = "select * from XConfigDocumentsTypes Where documenttype = 0 and invoicetype <> 'CM' and invoicetype <> 'DC' order by DocumentOrder, Id; ";

            try
            {
                DataTable dt = _currentDb.GetDataTable(SQL);

                if (dt != null)
                {
                    // Each row is mapped in turn, so the list keeps the DocumentOrder, Id order
                    // from the query.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        auxEntity = FillFromXConfigDocumentTypeDataRow(dt.Rows[i]);
                        list.Add(auxEntity);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }

            return list;
        }

        /// <summary>
        /// Deletes by documentsType.Id only; no other field of the entity is used. It returns true
        /// whenever ExecuteCommand does not throw, including when no row had that Id.
        /// </summary>
        public bool Delete(XConfigDocumentsTypesBE documentsType)
        {
            DbParameter[] dbParameters = new DbParameter[1];
            string SQL = "Delete from XConfigDocumentsTypes    Where        Id = @p_id;";

            try
            {
                // A null documentsType throws here inside the try, so it is logged and rethrown
                // like a database error.
                dbParameters[0] = _currentDb.CreateParameter("@p_id", documentsType.Id);

                _currentDb.ExecuteCommand(SQL, dbParameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Writes the entity as a new or existing row and returns true, or logs and rethrows on
        /// failure. Before writing, it may change the caller's object: ExtraTableRequired survives
        /// only for the two allowed pairs checked below.
        /// </summary>
        public bool Save(XConfigDocumentsTypesBE Entity, bool isNew)
        {
            try
            {
                // Verificando se Permite ter Tabela de Documentos auxiliar (DocumentsExtraInfo)
                if (Entity.ExtraTableRequired)
                {
                    // Only Sales with InvoiceType "DI" and Purchase with "DIF" may keep the flag.
                    // For example, a Sales type with InvoiceType "FT" and the flag set is saved
                    // with false, and the passed object also reads false afterwards.
                    if ((Entity.DocumentType == (int)EDocumentType.Sales && Entity.InvoiceType == "DI") ||
                        (Entity.DocumentType == (int)EDocumentType.Purchase && Entity.InvoiceType == "DIF"))
                    {
                        // Ok
                    }
                    else
                    {
                        Entity.ExtraTableRequired = false;
                    }
                }

                // isNew alone decides between Insert and Update; no existence check is made, so
                // the caller must know whether the row is already stored.
                if (isNew)
                {
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Inserts the entity and then writes the generated Id back into it. The Id is read back by
        /// KeyId rather than through an identity function, so the stored KeyId must identify the
        /// new row.
        /// </summary>
        private void Insert(XConfigDocumentsTypesBE documentsType)
        {

            // The array has 39 slots in the same order as Update, so both methods bind the
            // parameters by the same index layout.
            DbParameter[] dbParameters = new DbParameter[39];
            // The two <<...>> placeholders are replaced below according to the database type
            // before the text is run. The same batch ends with the select that returns the new Id.
            string SQL = @"<<SETVARIABLE>>
                           Insert into XConfigDocumentsTypes 
                           (
                               EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, 
                               NifLimit, FullInfoLimit, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, 
                               DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired, PrintSortByItemgroup, HtmlLayout, Inactive, IsAdvancement, 
                               MandatoryExtraReference, SerialNumbersRequest, BatchesRequest, MoveSetting, ShowCostChanges, DocumentOrder, ReplacementDocumentTypeId, ForceAskBatches
                           )
                           values
                           (
                              @p_entityType, @p_description, @p_checkingAccountFlow, @p_stockFlow, @p_keyId, @p_documentType, @p_cashierFlow, @p_invoiceType, @p_printSystemType, 
                              @p_certificationPT, @p_limitValue, @p_nifLimit, @p_fullInfoLimit, @p_syncStamp, @p_globalDocument, @p_keepPDF, @p_keep, @p_instances, @p_reportLayout,
                              @p_istaxincluded, @p_sendEmail, @p_isValued, @p_stockBehaviour, @p_defaultEntityType, @p_voucherExpirationDays, @p_voucherDeductibleAfter, 
                              @p_extraTableRequired, @p_printSortByItemgroup, @p_htmlLayout, @p_inactive, @p_isAdvancement, @p_mandatoryExtraReference, @p_serialNumbersRequest, 
                              @p_batchesRequest, @p_moveSetting, @p_showCostChanges, <<MAXDOCORDER>>, @p_replacementDocumentTypeId, @p_forceAskBatches
                           );
                           Select Id from XConfigDocumentsTypes Where KeyID=@p_keyId;";


            // On MySQL, the next DocumentOrder is first stored in the session variable
            // @maxDocOrder and then used in VALUES. ifnull makes an empty table start at 1, and a
            // table whose largest order is 7 gives the new row 8.
            if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                SQL = SQL.Replace("<<SETVARIABLE>>", "set @maxDocOrder = (select ifnull(max(DocumentOrder),0) + 1 from XConfigDocumentsTypes);");
                SQL = SQL.Replace("<<MAXDOCORDER>>", "@maxDocOrder");
            }
            else
            {
                // Other database types drop the variable statement and compute the next order with
                // a subquery placed inside VALUES.
                SQL = SQL.Replace("<<SETVARIABLE>>", "");
                SQL = SQL.Replace("<<MAXDOCORDER>>", "(select max(DocumentOrder) + 1 from XConfigDocumentsTypes)");
            }

            try
            {
                dbParameters[0] = _currentDb.CreateParameter("@p_id", documentsType.Id);
                dbParameters[1] = _currentDb.CreateParameter("@p_entityType", documentsType.EntityType);
                dbParameters[2] = _currentDb.CreateParameter("@p_description", documentsType.Description);
                dbParameters[3] = _currentDb.CreateParameter("@p_checkingAccountFlow", documentsType.CheckingAccountFlow);
                dbParameters[4] = _currentDb.CreateParameter("@p_stockFlow", documentsType.StockFlow);
                dbParameters[5] = _currentDb.CreateParameter("@p_keyId", documentsType.KeyId);
                dbParameters[6] = _currentDb.CreateParameter("@p_documentType", documentsType.DocumentType);
                dbParameters[7] = _currentDb.CreateParameter("@p_cashierFlow", documentsType.CashierFlow);
                dbParameters[8] = _currentDb.CreateParameter("@p_invoiceType", documentsType.InvoiceType);
                dbParameters[9] = _currentDb.CreateParameter("@p_printSystemType", documentsType.PrintSystemType);
                dbParameters[10] = _currentDb.CreateParameter("@p_certificationPT", documentsType.CertificationPT);
                dbParameters[11] = _currentDb.CreateParameter("@p_limitValue", documentsType.LimitValue);
                dbParameters[12] = _currentDb.CreateParameter("@p_nifLimit", documentsType.NifLimit);
                dbParameters[13] = _currentDb.CreateParameter("@p_fullInfoLimit", documentsType.FullInfoLimit);
                // SyncStamp always takes the local current time rather than any value on the
                // entity. GetCloudSyncStatus compares this stamp with CloudSyncStamp.
                dbParameters[14] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                dbParameters[15] = _currentDb.CreateParameter("@p_globalDocument", documentsType.GlobalDocument);
                dbParameters[16] = _currentDb.CreateParameter("@p_keepPDF", documentsType.KeepPDF);
                // Keep is always stored as false, whatever the entity holds.
                dbParameters[17] = _currentDb.CreateParameter("@p_keep", false);
                dbParameters[18] = _currentDb.CreateParameter("@p_instances", documentsType.Instances);
                dbParameters[19] = _currentDb.CreateParameter("@p_reportLayout", documentsType.ReportLayout);
                dbParameters[20] = _currentDb.CreateParameter("@p_istaxincluded", documentsType.IsTaxIncluded);
                dbParameters[21] = _currentDb.CreateParameter("@p_sendEmail", documentsType.SendEmail);
                dbParameters[22] = _currentDb.CreateParameter("@p_isValued", documentsType.IsValued);
                dbParameters[23] = _currentDb.CreateParameter("@p_stockBehaviour", documentsType.StockBehaviour);
                dbParameters[24] = _currentDb.CreateParameter("@p_defaultEntityType", documentsType.DefaultEntityType);
                dbParameters[25] = _currentDb.CreateParameter("@p_voucherExpirationDays", documentsType.VoucherExpirationDays);
                dbParameters[26] = _currentDb.CreateParameter("@p_voucherDeductibleAfter", documentsType.VoucherDeductibleAfter);
                dbParameters[27] = _currentDb.CreateParameter("@p_extraTableRequired", documentsType.ExtraTableRequired);
                dbParameters[28] = _currentDb.CreateParameter("@p_printSortByItemgroup", documentsType.PrintSortByItemgroup);
                dbParameters[29] = _currentDb.CreateParameter("@p_htmlLayout", documentsType.HtmlLayout);
                dbParameters[30] = _currentDb.CreateParameter("@p_inactive", documentsType.Inactive);
                dbParameters[31] = _currentDb.CreateParameter("@p_isAdvancement", documentsType.IsAdvancement);
                dbParameters[32] = _currentDb.CreateParameter("@p_mandatoryExtraReference", documentsType.MandatoryExtraReference);
                dbParameters[33] = _currentDb.CreateParameter("@p_serialNumbersRequest", documentsType.SerialNumbersRequest);
                dbParameters[34] = _currentDb.CreateParameter("@p_batchesRequest", documentsType.BatchesRequest);
                dbParameters[35] = _currentDb.CreateParameter("@p_moveSetting", documentsType.MoveSetting);
                dbParameters[36] = _currentDb.CreateParameter("@p_showCostChanges", documentsType.ShowCostChanges);
                dbParameters[37] = _currentDb.CreateParameter("@p_replacementDocumentTypeId", documentsType.ReplacementDocumentTypeId);
                dbParameters[38] = _currentDb.CreateParameter("@p_forceAskBatches", documentsType.ForceAskBatches);

                DataRow data;
                // GetDataRow runs the whole batch, and the row it returns is the one from the
                // final select of Id by KeyId.
                data = _currentDb.GetDataRow(SQL, dbParameters);

                // If no row comes back or its Id is NULL, the entity keeps the Id it already had.
                if (data != null && !data.IsNull("Id"))
                {
                    documentsType.Id = Convert.ToInt32(data["Id"].ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Associa o valor da tabela XConfigDocumentsTypes que esta em sincronizacao na nuvem e que está por sincronizar
        /// Retorna Tuple (cloudSyncStamp, localStump)
        /// </summary>
        /// <returns></returns>
        public Tuple<int, int> GetCloudSyncStatus()
        {
            // Counts rows whose SyncStamp equals CloudSyncStamp as Sync, and rows where they
            // differ or CloudSyncStamp is NULL as NotSync. A row with a NULL SyncStamp and a
            // non-NULL CloudSyncStamp counts in neither sum, because both comparisons are unknown.
            // A row with both NULL counts as NotSync.
            string SQL = @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from xconfigdocumentstypes;";

            // There is no try here, so query errors reach the caller without being logged.
            DataRow data = _currentDb.GetDataRow(SQL);
            if (data != null)
            {
                // SUM over an empty table yields NULL, which is mapped to 0, so an empty table
                // gives (0, 0). Item1 is Sync and Item2 is NotSync.
                return new Tuple<int, int>(
                    data.IsNull("Sync") ? 0 : Convert.ToInt32(data["Sync"].ToString()),
                    data.IsNull("NotSync") ? 0 : Convert.ToInt32(data["NotSync"].ToString()));
            }
            return new Tuple<int, int>(0, 0);
        }

        /// <summary>
        /// Overwrites every column except DocumentOrder for the row matching the entity's Id.
        /// DocumentOrder changes only through UpdateDocumentsOrder, or on insert. An Id that
        /// matches no row changes nothing and raises no error.
        /// </summary>
        private void Update(XConfigDocumentsTypesBE documentsType)
        {

            DbParameter[] dbParameters = new DbParameter[39];
            string SQL = @"Update XConfigDocumentsTypes
                           Set 
                               EntityType = @p_entityType, Description = @p_description, CheckingAccountFlow = @p_checkingAccountFlow
                               , StockFlow = @p_stockFlow, KeyId = @p_keyId, DocumentType = @p_documentType, CashierFlow = @p_cashierFlow, InvoiceType = @p_invoiceType
                               , PrintSystemType = @p_printSystemType, CertificationPT = @p_certificationPT, LimitValue = @p_limitValue
                               , NifLimit = @p_nifLimit, FullInfoLimit = @p_fullInfoLimit, SyncStamp = @p_syncStamp, GlobalDocument = @p_globalDocument 
                               , KeepPDF = @p_keepPDF, Keep = @p_keep, Instances = @p_instances, ReportLayout = @p_reportLayout, IsTaxIncluded = @p_istaxincluded
                               , SendEmail = @p_sendEmail, IsValued = @p_isValued, StockBehaviour = @p_stockBehaviour, DefaultEntityType = @p_defaultEntityType
                               , VoucherExpirationDays = @p_voucherExpirationDays, VoucherDeductibleAfter = @p_voucherDeductibleAfter, ExtraTableRequired = @p_extraTableRequired 
                               , PrintSortByItemgroup=@p_printSortByItemgroup, HtmlLayout=@p_htmlLayout, Inactive = @p_inactive, IsAdvancement = @p_isAdvancement 
                               , MandatoryExtraReference = @p_mandatoryExtraReference, SerialNumbersRequest = @p_serialNumbersRequest, BatchesRequest = @p_batchesRequest 
                               , MoveSetting = @p_moveSetting, ShowCostChanges = @p_showCostChanges, ReplacementDocumentTypeId = @p_replacementDocumentTypeId, ForceAskBatches = @p_forceAskBatches
                           Where
                               Id = @p_id ;";

            try
            {
                // The index layout matches Insert; here @p_id feeds the WHERE clause.
                dbParameters[0] = _currentDb.CreateParameter("@p_id", documentsType.Id);
                dbParameters[1] = _currentDb.CreateParameter("@p_entityType", documentsType.EntityType);
                dbParameters[2] = _currentDb.CreateParameter("@p_description", documentsType.Description);
                dbParameters[3] = _currentDb.CreateParameter("@p_checkingAccountFlow", documentsType.CheckingAccountFlow);
                dbParameters[4] = _currentDb.CreateParameter("@p_stockFlow", documentsType.StockFlow);
                dbParameters[5] = _currentDb.CreateParameter("@p_keyId", documentsType.KeyId);
                dbParameters[6] = _currentDb.CreateParameter("@p_documentType", documentsType.DocumentType);
                dbParameters[7] = _currentDb.CreateParameter("@p_cashierFlow", documentsType.CashierFlow);
                dbParameters[8] = _currentDb.CreateParameter("@p_invoiceType", documentsType.InvoiceType);
                dbParameters[9] = _currentDb.CreateParameter("@p_printSystemType", documentsType.PrintSystemType);
                dbParameters[10] = _currentDb.CreateParameter("@p_certificationPT", documentsType.CertificationPT);
                dbParameters[11] = _currentDb.CreateParameter("@p_limitValue", documentsType.LimitValue);
                dbParameters[12] = _currentDb.CreateParameter("@p_nifLimit", documentsType.NifLimit);
                dbParameters[13] = _currentDb.CreateParameter("@p_fullInfoLimit", documentsType.FullInfoLimit);
                // Refreshing SyncStamp on each save means GetCloudSyncStatus counts the row as
                // NotSync until CloudSyncStamp is set to the same value.
                dbParameters[14] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                dbParameters[15] = _currentDb.CreateParameter("@p_globalDocument", documentsType.GlobalDocument);
                dbParameters[16] = _currentDb.CreateParameter("@p_keepPDF", documentsType.KeepPDF);
                dbParameters[17] = _currentDb.CreateParameter("@p_keep", false);
                dbParameters[18] = _currentDb.CreateParameter("@p_instances", documentsType.Instances);
                dbParameters[19] = _currentDb.CreateParameter("@p_reportLayout", documentsType.ReportLayout);
                dbParameters[20] = _currentDb.CreateParameter("@p_istaxincluded", documentsType.IsTaxIncluded);
                dbParameters[21] = _currentDb.CreateParameter("@p_sendEmail", documentsType.SendEmail);
                dbParameters[22] = _currentDb.CreateParameter("@p_isValued", documentsType.IsValued);
                dbParameters[23] = _currentDb.CreateParameter("@p_stockBehaviour", documentsType.StockBehaviour);
                dbParameters[24] = _currentDb.CreateParameter("@p_defaultEntityType", documentsType.DefaultEntityType);
                dbParameters[25] = _currentDb.CreateParameter("@p_voucherExpirationDays", documentsType.VoucherExpirationDays);
                dbParameters[26] = _currentDb.CreateParameter("@p_voucherDeductibleAfter", documentsType.VoucherDeductibleAfter);
                dbParameters[27] = _currentDb.CreateParameter("@p_extraTableRequired", documentsType.ExtraTableRequired);
                dbParameters[28] = _currentDb.CreateParameter("@p_printSortByItemgroup", documentsType.PrintSortByItemgroup);
                dbParameters[29] = _currentDb.CreateParameter("@p_htmlLayout", documentsType.HtmlLayout);
                dbParameters[30] = _currentDb.CreateParameter("@p_inactive", documentsType.Inactive);
                dbParameters[31] = _currentDb.CreateParameter("@p_isAdvancement", documentsType.IsAdvancement);
                dbParameters[32] = _currentDb.CreateParameter("@p_mandatoryExtraReference", documentsType.MandatoryExtraReference);
                dbParameters[33] = _currentDb.CreateParameter("@p_serialNumbersRequest", documentsType.SerialNumbersRequest);
                dbParameters[34] = _currentDb.CreateParameter("@p_batchesRequest", documentsType.BatchesRequest);
                dbParameters[35] = _currentDb.CreateParameter("@p_moveSetting", documentsType.MoveSetting);
                dbParameters[36] = _currentDb.CreateParameter("@p_showCostChanges", documentsType.ShowCostChanges);
                dbParameters[37] = _currentDb.CreateParameter("@p_replacementDocumentTypeId", documentsType.ReplacementDocumentTypeId);
                dbParameters[38] = _currentDb.CreateParameter("@p_forceAskBatches", documentsType.ForceAskBatches);

                _currentDb.ExecuteCommand(SQL, dbParameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Sets DocumentOrder for many types in one UPDATE by building a CASE on KeyId. The
        /// statement has no WHERE and ends with else 0, so every row whose KeyId is not in the list
        /// gets order 0; callers must pass every type whose order should be kept. An empty list
        /// runs nothing, and a null list throws NullReferenceException before the try.
        /// </summary>
        public void UpdateDocumentsOrder(List<XConfigDocumentsTypesBE> documentsOrder)
        {
            if (documentsOrder.Count > 0)
            {
                try
                {
                    // Each entry takes two parameters, its key at an even index and its order at
                    // the next odd index.
                    DbParameter[] dbParameters = new DbParameter[documentsOrder.Count * 2];
                    string SQL = "update XConfigDocumentsTypes set DocumentOrder = case";

                    int pos;
                    int paramKeyPos;
                    int paramOrderPos;
                    for (pos = 0; pos < documentsOrder.Count; pos++)
                    {
                        paramKeyPos = 2 * pos;
                        paramOrderPos = paramKeyPos + 1;
                        // Parameter names carry the array index to keep them unique. Two entries
                        // produce "when KeyId = @p_keyId_0 then @p_order_1 when KeyId = @p_keyId_2
                        // then @p_order_3".
                        dbParameters[paramKeyPos] = _currentDb.CreateParameter("@p_keyId_" + paramKeyPos, documentsOrder[pos].KeyId);
                        dbParameters[paramOrderPos] = _currentDb.CreateParameter("@p_order_" + paramOrderPos, documentsOrder[pos].DocumentOrder);

                        SQL += " when KeyId = " + dbParameters[paramKeyPos].ParameterName + " then " + dbParameters[paramOrderPos].ParameterName;
                    }

                    // The else branch is what resets unlisted rows to 0.
                    SQL += " else 0 end;";

                    _currentDb.ExecuteCommand(SQL, dbParameters);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
        }

        // Funcao que apta para ser utilizada em tabelas que só tem um registo, como por exemplo na tabela GlobalVariables
        public void Fill(XConfigDocumentsTypesBE Entity)
        {
            // This provider does not support the Fill operation of the interface; entities are
            // loaded through the Get overloads instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Retornar ou cria o Id para o Adiantamento Entrada, caso nao exista na base de dados
        /// </summary>
        /// <returns></returns>
        public int GetADEId()
        {
            // Returns the Id of the type with KeyId "ADE", creating that type first if it is
            // missing. Fields not assigned below keep the values the entity starts with.
            XConfigDocumentsTypesBE documentsType = Get("ADE");
            if (documentsType == null)
            {                
                documentsType = new XConfigDocumentsTypesBE();
                documentsType.KeyId = "ADE";
                documentsType.Description = "Adiantamento Entrada";
                documentsType.CheckingAccountFlow = 1; // SOMA (Crédito) 
                documentsType.StockFlow = 0;
                documentsType.CashierFlow = 1;
                documentsType.InvoiceType = "FS";
                documentsType.LimitValue = Convert.ToDecimal(9999999); // Limite Valor A Dinheiro Sem NIF
                documentsType.NifLimit = Convert.ToDecimal(1000); // Abaixo deste Valor não obriga a ter NIF
                documentsType.FullInfoLimit= Convert.ToDecimal(1000); // Abaixo deste Valor não obriga a ter NIF
                // Goes through Save with isNew true, so the ExtraTableRequired rule and the Insert
                // path both apply.
                Save(documentsType, true);

                // Reload Tipos de Documento
                GlobalVars.GlobalListXConfigDocumentsTypes = GetAll();

                // Notificar os servidores dos terminais Offline
                TerminalProvider terminalProvider = new TerminalProvider(_currentDb);
                // Notification follows both the insert and the reload of
                // GlobalVars.GlobalListXConfigDocumentsTypes.
                terminalProvider.NotifyTerminals_Configuration();

                // The re-read makes the returned Id the one stored under the "ADE" key.
                documentsType = Get("ADE");
            }

            return documentsType.Id;

        }

        /// <summary>
        /// Retorna uma lista dos tipos de documento que são de inventário
        /// </summary>
        /// <returns></returns>
        public List<XConfigDocumentsTypesBE> GetInventoryDocumentsList()
        {
            // Filters the full sorted list in memory, keeping types with InvoiceType "DIS",
            // DocumentType Stock and StockFlow inventory, in their existing order.
            List<XConfigDocumentsTypesBE> list = GetAll();
            List<XConfigDocumentsTypesBE> filtered = new List<XConfigDocumentsTypesBE>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].InvoiceType == "DIS" && list[i].DocumentType == (int)EDocumentType.Stock && list[i].StockFlow == (int)StockFlow.inventory)
                {
                    filtered.Add(list[i]);
                }
            }

            return filtered;
        }

        /// <summary>
        /// Cria um documento de inventário INV, caso este ainda não exista
        /// </summary>
        public void CreateDefaultInventoryDocuments()
        {
            // Makes sure an inventory type exists under the first free candidate key. It tries
            // "INV", then "IV0", "IV1" and so on. A missing key is created; a key held by a type
            // that is not an inventory type moves on to the next candidate; a key held by an
            // inventory type ends the loop without creating anything. For example, if "INV" is a
            // sales type and "IV0" is unused, IV0 is created.
            string inventoryId = "INV";
            bool ready = false;
            // Starting at -1 makes the first fallback candidate "IV0".
            int tryNumbr = -1;
            while (!ready)
            {
                // Try to get the inventory document type
                XConfigDocumentsTypesBE inventoryDocumentType = Get(inventoryId);

                // Create the inventory document type
                if (inventoryDocumentType == null)
                {
                    inventoryDocumentType = new XConfigDocumentsTypesBE();
                    inventoryDocumentType.KeyId = inventoryId;
                    inventoryDocumentType.DocumentType = (int)EDocumentType.Stock;
                    // The description comes from the localization table, so it depends on the
                    // current language.
                    inventoryDocumentType.Description = Language.Translate(20322);
                    inventoryDocumentType.CheckingAccountFlow = 0;
                    inventoryDocumentType.StockFlow = (int)StockFlow.inventory;
                    inventoryDocumentType.CashierFlow = 0;
                    inventoryDocumentType.InvoiceType = "DIS";
                    inventoryDocumentType.LimitValue = Convert.ToDecimal(9999999); // Limite Valor A Dinheiro Sem NIF
                    inventoryDocumentType.NifLimit = Convert.ToDecimal(9999999); // Limite Valor A Dinheiro Sem NIF
                    inventoryDocumentType.FullInfoLimit = Convert.ToDecimal(9999999); // Limite Valor A Dinheiro Sem NIF
                    inventoryDocumentType.IsValued = true;
                    // Save sets the new Id on this object. Unlike GetADEId, which reloads the
                    // whole list, this path appends the saved object to
                    // GlobalVars.GlobalListXConfigDocumentsTypes.
                    Save(inventoryDocumentType, true);

                    // Reload Tipos de Documento
                    GlobalVars.GlobalListXConfigDocumentsTypes.Add(inventoryDocumentType);
                    ready = true;
                }

                // Existing Document name already exist, but it is a different one
                else if (inventoryDocumentType.StockFlow != (int)StockFlow.inventory || inventoryDocumentType.InvoiceType != "DIS")
                {
                    // This branch runs only when the key exists but its StockFlow or InvoiceType
                    // does not mark it as an inventory type.
                    tryNumbr = tryNumbr + 1;
                    inventoryId = "IV" + tryNumbr;
                }

                // Exists already an inventory document
                else
                {
                    ready = true;
                }
            }

            // Notificar os servidores dos terminais Offline
            TerminalProvider terminalProvider = new TerminalProvider(_currentDb);
            // Terminals are notified on every call, even when a matching inventory type already
            // existed and nothing was written.
            terminalProvider.NotifyTerminals_Configuration();
        }
       
        /// <summary>
        /// Função responsável por construir um objecto do tipo XConfigDocumentsTypesBE dado um datarow
        /// </summary>
        /// <param name="dr">DataRow a converter</param>
        /// <returns></returns>
        private XConfigDocumentsTypesBE FillFromXConfigDocumentTypeDataRow(DataRow dr)
        {
            // Copies each column into the entity only when it is not NULL. Integer and string
            // columns left NULL keep the entity's initial values, while boolean columns are set to
            // false. Every column read here must exist in the row or DataRow throws
            // ArgumentException, which is why callers select *.
            XConfigDocumentsTypesBE documentsType = new XConfigDocumentsTypesBE();
            // Integers are parsed from the column's text, so a value that is not an integer throws
            // FormatException.
            if (!dr.IsNull("Id")) { documentsType.Id = Convert.ToInt32(dr["Id"].ToString()); }
            if (!dr.IsNull("EntityType")) { documentsType.EntityType = Convert.ToInt32(dr["EntityType"].ToString()); }
            if (!dr.IsNull("Description")) { documentsType.Description = dr["Description"].ToString(); }
            if (!dr.IsNull("CheckingAccountFlow")) { documentsType.CheckingAccountFlow = Convert.ToInt32(dr["CheckingAccountFlow"].ToString()); }
            if (!dr.IsNull("StockFlow")) { documentsType.StockFlow = Convert.ToInt32(dr["StockFlow"].ToString()); }
            if (!dr.IsNull("KeyId")) { documentsType.KeyId = dr["KeyId"].ToString(); }
            if (!dr.IsNull("DocumentType")) { documentsType.DocumentType = Convert.ToInt32(dr["DocumentType"].ToString()); }
            if (!dr.IsNull("CashierFlow")) { documentsType.CashierFlow = Convert.ToInt32(dr["CashierFlow"].ToString()); }
            if (!dr.IsNull("InvoiceType")) { documentsType.InvoiceType = dr["InvoiceType"].ToString(); }
            if (!dr.IsNull("PrintSystemType")) { documentsType.PrintSystemType = Convert.ToInt32(dr["PrintSystemType"].ToString()); }
            // Boolean columns go through DbUtil.GetBoolean together with the current DbType rather
            // than a direct cast.
            if (!dr.IsNull("CertificationPT")) { documentsType.CertificationPT = DbUtil.GetBoolean(_currentDb.DbType, dr["CertificationPT"]); } else { documentsType.CertificationPT = false; }
            // Decimal columns are converted from their text form with StringUtils.StringToDecimal.
            if (!dr.IsNull("LimitValue")) { documentsType.LimitValue = StringUtils.StringToDecimal(dr["LimitValue"].ToString()); }
            if (!dr.IsNull("NifLimit")) { documentsType.NifLimit = StringUtils.StringToDecimal(dr["NifLimit"].ToString()); }
            if (!dr.IsNull("FullInfoLimit")) { documentsType.FullInfoLimit = StringUtils.StringToDecimal(dr["FullInfoLimit"].ToString()); }
            if (!dr.IsNull("GlobalDocument")) { documentsType.GlobalDocument = DbUtil.GetBoolean(_currentDb.DbType, dr["GlobalDocument"]); } else { documentsType.GlobalDocument = false; }
            if (!dr.IsNull("KeepPDF")) { documentsType.KeepPDF = DbUtil.GetBoolean(_currentDb.DbType, dr["KeepPDF"]); } else { documentsType.KeepPDF = false; }
            if (!dr.IsNull("Instances")) { documentsType.Instances = Convert.ToInt32(dr["Instances"].ToString()); }
            if (!dr.IsNull("ReportLayout")) { documentsType.ReportLayout = dr["ReportLayout"].ToString(); }
            if (!dr.IsNull("HtmlLayout")) { documentsType.HtmlLayout = dr["HtmlLayout"].ToString(); }
            if (!dr.IsNull("IsTaxIncluded")) { documentsType.IsTaxIncluded = DbUtil.GetBoolean(_currentDb.DbType, dr["IsTaxIncluded"]); } else { documentsType.IsTaxIncluded = false; }
            if (!dr.IsNull("SendEmail")) { documentsType.SendEmail = DbUtil.GetBoolean(_currentDb.DbType, dr["SendEmail"]); } else { documentsType.SendEmail = false; }
            if (!dr.IsNull("IsValued")) { documentsType.IsValued = DbUtil.GetBoolean(_currentDb.DbType, dr["IsValued"]); } else { documentsType.IsValued = false; }
            if (!dr.IsNull("StockBehaviour")) { documentsType.StockBehaviour = Convert.ToInt32(dr["StockBehaviour"].ToString()); }
            if (!dr.IsNull("DefaultEntityType")) { documentsType.DefaultEntityType = Convert.ToInt32(dr["DefaultEntityType"].ToString()); }
            if (!dr.IsNull("VoucherExpirationDays")) { documentsType.VoucherExpirationDays = Convert.ToInt32(dr["VoucherExpirationDays"].ToString()); }
            if (!dr.IsNull("VoucherDeductibleAfter")) { documentsType.VoucherDeductibleAfter = Convert.ToInt32(dr["VoucherDeductibleAfter"].ToString()); }
            if (!dr.IsNull("ExtraTableRequired")) { documentsType.ExtraTableRequired = DbUtil.GetBoolean(_currentDb.DbType, dr["ExtraTableRequired"]); } else { documentsType.ExtraTableRequired = false; }
            if (!dr.IsNull("PrintSortByItemgroup")) { documentsType.PrintSortByItemgroup = DbUtil.GetBoolean(_currentDb.DbType, dr["PrintSortByItemgroup"]); } else { documentsType.PrintSortByItemgroup = false; }
            if (!dr.IsNull("Inactive")) { documentsType.Inactive = DbUtil.GetBoolean(_currentDb.DbType, dr["Inactive"]); } else { documentsType.Inactive = false; }
            if (!dr.IsNull("IsAdvancement")) { documentsType.IsAdvancement = DbUtil.GetBoolean(_currentDb.DbType, dr["IsAdvancement"]); } else { documentsType.IsAdvancement = false; }
            if (!dr.IsNull("MandatoryExtraReference")) { documentsType.MandatoryExtraReference = DbUtil.GetBoolean(_currentDb.DbType, dr["MandatoryExtraReference"]); } else { documentsType.MandatoryExtraReference = false; }
            // The stored integer is cast straight to ExtraInfoRequestType with no range check, so
            // any integer is accepted.
            if (!dr.IsNull("SerialNumbersRequest")) { documentsType.SerialNumbersRequest = (ExtraInfoRequestType)(Convert.ToInt32(dr["SerialNumbersRequest"].ToString())); }
            if (!dr.IsNull("BatchesRequest")) { documentsType.BatchesRequest = (ExtraInfoRequestType)(Convert.ToInt32(dr["BatchesRequest"].ToString())); }
            if (!dr.IsNull("MoveSetting")) { documentsType.MoveSetting = Convert.ToInt32(dr["MoveSetting"].ToString()); }
            if (!dr.IsNull("ShowCostChanges")) { documentsType.ShowCostChanges = DbUtil.GetBoolean(_currentDb.DbType, dr["ShowCostChanges"]); } else { documentsType.ShowCostChanges = false; }
            if (!dr.IsNull("DocumentOrder")) { documentsType.DocumentOrder = Convert.ToInt32(dr["DocumentOrder"].ToString()); }
            if (!dr.IsNull("ReplacementDocumentTypeId")) { documentsType.ReplacementDocumentTypeId = Convert.ToInt32(dr["ReplacementDocumentTypeId"].ToString()); }
            if (!dr.IsNull("ForceAskBatches")) { documentsType.ForceAskBatches = DbUtil.GetBoolean(_currentDb.DbType, dr["ForceAskBatches"]); } else { documentsType.ForceAskBatches = false; }
            return documentsType;
        }

        /// <summary>
        /// Applies the same upper-casing and three-character limit as Get(string) and reports
        /// whether any row has that KeyId. A null keyId throws at ToUpper, which is outside the
        /// try.
        /// </summary>
        public bool CheckIfExists(string keyId)
        {
            DataRow data;
            DbParameter[] dbParameters = new DbParameter[1];

            keyId = keyId.ToUpper();

            // No dataBase o KeyId tem o maximo 3 Caracteres
            if (keyId.Length > 3)
                keyId = keyId.Substring(0, 3);

            // Counts matches instead of loading the row, so duplicate KeyIds still give one
            // boolean answer.
            string SQL = "Select count(Id) as DocumentsCount From XConfigDocumentsTypes Where KeyId = @p_keyId;";

            try
            {
                dbParameters[0] = _currentDb.CreateParameter("@p_keyId", keyId);

                data = _currentDb.GetDataRow(SQL, dbParameters);
                if (data != null && !data.IsNull("DocumentsCount"))
                {
                    return (int.Parse(data["DocumentsCount"].ToString()) > 0);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Indica se o tipo de documento indicado pode ser gerdo em XD ou apenas no XRD
        /// </summary>
        /// <returns></returns>
        public bool ValidateXDOnlyTypes(XConfigDocumentsTypesBE docType)
        {
            // Returns true for exactly 22 InvoiceType codes and false otherwise. The match is
            // exact and case-sensitive. A null InvoiceType falls to default and returns false,
            // while a null docType throws NullReferenceException.
            switch (docType.InvoiceType)
            {
                case "FT":
                case "GT":
                case "FS":
                case "VD":
                case "ND":
                case "TD":
                case "GD":
                case "NC":
                case "DC":
                case "GC":
                case "FC":
                case "GR":
                case "FR":
                case "TV":
                case "CM":
                case "RE":
                case "NE":
                case "DI":
                case "FPF":
                case "ORC":
                case "VCH":
                case "DCP":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Retorna os tipos de documento que podem ser gerados em XD
        /// </summary>
        /// <returns></returns>
        public List<XConfigDocumentsTypesBE> GetXDOnlyTypes()
        {
            // Loads all types with GetAll and keeps those accepted by ValidateXDOnlyTypes,
            // preserving the DocumentOrder, Id order.
            List<XConfigDocumentsTypesBE> list = GetAll();
            List<XConfigDocumentsTypesBE> filtered = new List<XConfigDocumentsTypesBE>();
            for (int i = 0; i < list.Count; i++)
            {
                if (ValidateXDOnlyTypes(list[i]))
                {
                    filtered.Add(list[i]);
                }
            }

            return filtered;
        }
        #endregion
    }
}
