/*
 * Extends the SQLite data-access class with maintenance routines: versioned update scripts, bulk
 * back-filling of derived document columns and GUIDs, a full reset of transactional data, seeding
 * of countries and tax groups, and schema probes for tables, views, indexes and columns. All of
 * them send their SQL through ExecuteCommand or the GetDataTable, GetDataSet, GetDataRow and
 * GetDataReader helpers at the end. Those helpers share one rule: when `_transaction` is set, the
 * command runs on that transaction's connection and leaves it open; otherwise each call opens its
 * own connection from `_connectionString` and closes it when done. Placeholders such as
 * <<HEADERS>> or <<TABLENAME>> are filled by string replacement before execution.
 */
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data.UpdateScript;



namespace RalnoRa.Data {
    public partial class SqliteDA : ISqlDA
    {
        /// <summary>
        /// Applies update scripts in the order UpdateScripts.Scripts yields them, skipping any
        /// whose Version is not above the version stored in xconf. After each successful script its
        /// version is written back through the provider, so a run that stops part way resumes at
        /// the next script later. For example, with a stored version of 12 and scripts 11, 12, 13,
        /// 14, only 13 and then 14 run. Any failure stops the loop, and the scripts after it are
        /// not attempted.
        /// </summary>
        internal void RunUpdateScripts(XConfigProvider xConfigProvider, XConfigBE xconf, bool isCriticalRun = false) {
            foreach (var script in UpdateScripts.Scripts) {
                try {
                    if (xconf.UpdateScript < script.Version) {
                        script.ExecuteSQLite(this);
                        xConfigProvider.UpdateScript(xconf, script.Version);
                    }
                } catch (CriticalUpdateScriptException) {
                    // A critical failure reaches the caller only on a critical run. Otherwise it
                    // ends the loop silently, without logging.
                    if (isCriticalRun) {
                        throw;
                    }
                    break;
                } catch (Exception ex) {
                    // A non-critical failure is logged with the script version and ends the loop.
                    // The failing script's version is not recorded, so it runs again on the next
                    // call.
                    Log.Write($"SQLite update script {script.Version} didn't complete");
                    Log.Write(ex);
                    break;
                }
            }
        }


        /// <summary>
        /// Back-fills columns copied from the document type into every document table. Headers get
        /// cashierflow, documentkeyid (from keyid) and invoicetype, and bodies get StockFlow. Each
        /// value comes from a correlated subquery on xconfigdocumentstypes by DocumentTypeId, and
        /// every row is overwritten.
        /// </summary>
        public void FillDocumentStockFields() {
            // The four header tables are updated in one multi-statement command. A header whose
            // type id has no match in xconfigdocumentstypes gets NULL in all three columns,
            // because a scalar subquery with no row yields NULL.
            ExecuteCommand(@"
                update documentsheaders
                    set 
                        cashierflow = (select cashierflow from xconfigdocumentstypes where id = documentsheaders.documenttypeid),
                        documentkeyid = (select keyid from xconfigdocumentstypes where id = documentsheaders.documenttypeid),
                        invoicetype = (select invoicetype from xconfigdocumentstypes where id = documentsheaders.documenttypeid);
                        
                update documentsheaderssub
                    set 
                        cashierflow = (select cashierflow from xconfigdocumentstypes where id = documentsheaderssub.documenttypeid),
                        documentkeyid = (select keyid from xconfigdocumentstypes where id = documentsheaderssub.documenttypeid),
                        invoicetype = (select invoicetype from xconfigdocumentstypes where id = documentsheaderssub.documenttypeid);
                        
                update docheadersmanual
                    set 
                        cashierflow = (select cashierflow from xconfigdocumentstypes where id = docheadersmanual.documenttypeid),
                        documentkeyid = (select keyid from xconfigdocumentstypes where id = docheadersmanual.documenttypeid),
                        invoicetype = (select invoicetype from xconfigdocumentstypes where id = docheadersmanual.documenttypeid);  
                        
                update docheaderscanceled
                    set 
                        cashierflow = (select cashierflow from xconfigdocumentstypes where id = docheaderscanceled.documenttypeid),
                        documentkeyid = (select keyid from xconfigdocumentstypes where id = docheaderscanceled.documenttypeid),
                        invoicetype = (select invoicetype from xconfigdocumentstypes where id = docheaderscanceled.documenttypeid);");

            // Body tables use ifnull(...,0), so a body row whose document type is missing gets
            // StockFlow 0 rather than NULL.
            ExecuteCommand("update documentsbodys set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId),0);");
            ExecuteCommand("update docbodyscanceled set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = docbodyscanceled.DocumentTypeId),0);");
            ExecuteCommand("update docbodysmanual set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = docbodysmanual.DocumentTypeId),0);");
            ExecuteCommand("update documentsbodysdeleted set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = documentsbodysdeleted.DocumentTypeId),0);");
            ExecuteCommand("update documentsbodysopen set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = documentsbodysopen.DocumentTypeId),0);");
            ExecuteCommand("update documentsbodyssub set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = documentsbodyssub.DocumentTypeId),0);");
            ExecuteCommand("update tmpdocumentstables set StockFlow = ifnull((select xconfigdocumentstypes.StockFlow from xconfigdocumentstypes where xconfigdocumentstypes.Id = tmpdocumentstables.DocumentTypeId),0);");
        }


        /// <summary>
        /// Assigns GUIDs in a header/body table pair whose names are pasted into the SQL. Headers
        /// without a GUID get a new one, each body row is linked to its header's GUID, and every
        /// body row then receives a fresh GUID of its own. Errors are logged and swallowed, so the
        /// caller is not told of a failure.
        /// </summary>
        public void UpdateTableGuids(string headersTable, string bodysTable) {
            // Each GUID is built from 16 random bytes as 32 lowercase hex chars u, laid out as
            // 8-4-"4"+3-v+3-12 with v one of 8, 9, a or b. That is the version-4 UUID text shape,
            // e.g. u = "0123456789abcdef0123456789abcdef" with v = "a" gives
            // 01234567-89ab-4def-a123-456789abcdef. The always-true where clause referencing the
            // outer table makes the subquery correlated, so SQLite evaluates it per row instead of
            // once, and each row gets a different value.
            string query = @"
                    update <<HEADERS>>
                        SET
                            guid =(SELECT substr( u, 1, 8 ) || '-' || substr( u, 9, 4 ) || '-4' || substr( u, 13, 3 ) || '-' || v || substr( u, 17, 3 ) || '-' || substr( u, 21, 12 )
                                      FROM ( 
                                        SELECT lower( hex(randomblob( 16 )  )  ) AS u,
                                               substr( '89ab', abs( random(  )  ) % 4 + 1, 1 ) AS v 
                                        where <<HEADERS>>.Id = <<HEADERS>>.Id) )
                    where 
                        guid is null or
                        guid = '00000000-0000-0000-0000-000000000000';

                update <<BODYS>>
                    set
                        documentguid = (
                            select 
                                guid from <<HEADERS>> 
                                where 
                                    <<HEADERS>>.DocumentTypeId = <<BODYS>>.DocumentTypeId 
                                    and <<HEADERS>>.SerieId = <<BODYS>>.SerieId 
                                    and <<HEADERS>>.Number = <<BODYS>>.Number);

                update <<BODYS>>
                        set
                            guid =(SELECT substr( u, 1, 8 ) || '-' || substr( u, 9, 4 ) || '-4' || substr( u, 13, 3 ) || '-' || v || substr( u, 17, 3 ) || '-' || substr( u, 21, 12 )
                                            FROM ( 
                                                SELECT lower( hex(randomblob( 16 )  )  ) AS u,
                                                             substr( '89ab', abs( random(  )  ) % 4 + 1, 1 ) AS v
                                                where <<BODYS>>.Id = <<BODYS>>.Id ));";

            // Table names are substituted as raw text, so they must be plain identifiers. Both
            // replacements affect every occurrence, including those inside the subqueries.
            query=query.Replace("<<HEADERS>>",headersTable);
            query=query.Replace("<<BODYS>>",bodysTable);
            
            try {
                // Statement order matters: headers must have GUIDs before bodies copy them into
                // documentguid. A body with no header matching DocumentTypeId, SerieId and Number
                // gets a NULL documentguid. The last statement has no where clause, so existing
                // body GUIDs are replaced on every call.
                ExecuteCommand(query);
            }
            catch (Exception ex) {
                Log.Write(ex);
            }
        }
        #region Initializations

        /// <summary>
        /// Runs VACUUM, which rebuilds the database file. Any exception is rethrown to the caller,
        /// after which the stack trace starts here.
        /// </summary>
        public void VerifyDatabase()
        {
            try
            {
                this.ExecuteCommand("VACUUM");
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Wipes transactional data (documents, receipts, stock, sessions, deliveries, payments and
        /// so on) and resets counters in the config record, leaving master data such as items and
        /// entities in place but zeroing their balances, stock and cost fields. Errors in the main
        /// body are logged and rethrown, while errors while deleting temporary files are only
        /// logged.
        /// </summary>
        public void ClearAllData(bool keepCounters, bool keepATSeries)
        {
            XConfigProvider xconfigProvider = new XConfigProvider();
            try
            {
                // The flags give three outcomes. keepCounters=false deletes all document counters.
                // keepCounters=true with keepATSeries=true keeps the counter rows but zeroes their
                // counter, dates and hash. keepCounters=true with keepATSeries=false leaves the
                // counters untouched. These statements go through Db.CurrentDatabase, not this
                // instance.
                if (!keepCounters) {
                    Db.CurrentDatabase.ExecuteCommand("delete from XConfigDocumentsCounters;");
                } else if (keepATSeries) {
                    Db.CurrentDatabase.ExecuteCommand("update XConfigDocumentsCounters set counter = 0, LastIncrementDate = '1900-01-01', LastOsDate = '1900-01-01', SignatureHashPT = '';");
                }
                // One multi-statement command. The sqlite_sequence update resets the autoincrement
                // sequence for CashierAccountSession, so new sessions start numbering from 1 again
                // after its rows are deleted.
                this.ExecuteCommand(@"
                        delete from ReceiptsHeaders;
                        delete from ReceiptsBodys;
                        delete from ReceiptsPaymentdetails;
                        delete from ReceiptsTaxdetails;
                        delete from DocumentsBodys;
                        delete from DocumentsHeaders;
                        delete from TmpDocumentsTables;
                        delete from XconfigSaleZonesAreaObjects;
                        delete from XConfigSaleZonesAreaObjectsHistory;
                        delete from DocumentsBodysDeleted;
                        delete from DocumentsBodysSub;
                        delete from DocumentsHeadersSub;
                        delete from DocHeadersCanceled;
                        delete from DocBodysCanceled;
                        delete from DocHeadersManual;
                        delete from DocBodysManual;
                        delete from DocumentsBodysOpen;
                        delete from documentsrelations;
                        delete from CheckingAccountCustomers;
                        delete from CXMov;
                        delete from TransactionHistory;
                        delete from InvoicePaymentDetails;
                        delete from delivery;
                        delete from DeliveryBlackList;
                        delete from DeliveryItem;
                        delete from DeliveryStatus;
                        delete from paymentBankDetails;
                        delete from documentsreferences;
                        delete from documentsrelations;
                        delete from itemstock;
                        delete from itemstockorders;
                        delete from itemcostchanges;
                        delete from documentextrafieldreference;
                        delete from businessaccountledger;                        
                        delete from xconfigsalepoints;
                        update Entities SET Balance = 0;
                        update items set averagecostprice=0,currentstock=0;
                        update itemsupplier set NetPrice = 0, retailprice = 0, costpricedate = '0001-01-01 00:00:00', discount1 = 0, discount2 = 0, discount3 = 0, lastDocSeries = 0, lastDocType = '', lastDocNumber = 0, lastnetamount = 0, lastquantity=0;
                        delete from Voucher;
                        delete from PointsDiscountsHeaders;
                        delete from EntityPointsLedger;
                        delete from voucherpaymentdetail;
                        delete from suspendeddocumentsheaders;
                        delete from suspendeddocumentsbodys;
                        delete from CashierAccountSessionDeclarations;
                        delete from CashierAccountSession;
                        UPDATE sqlite_sequence SET seq=0 WHERE name='CashierAccountSession';
                        delete from detailitemattributesmapping;
                        delete from itembatch;
                        delete from itembatchdetail;
                        delete from itemserialnumber;
                        delete from itemserialnumberdetail;
                        delete from productionorderdetail;
                        delete from productionorder;
                        delete from mobileinventory;
                        delete from mobileinventoryitem;
                        delete from mobileinventoryitemserialnumbers;
                        delete from salesnfce;
                        delete from salessat;
                        delete from mbwaypaymentdetails;
                        delete from mbreferences;
                        delete from ItemIssue;
                        delete from ItemIssueDetail;
                        delete from ItemIssueStock;
                        delete from ItemIssueStockOrders;
                        delete from guitapaymentdetails;
                        delete from tefcounter;
                ");
                // Each terminal has its own TmpDocumentsBodys table suffixed with its Id, e.g.
                // terminal 3 uses TmpDocumentsBodys3. Failures are ignored per terminal, so a
                // missing table does not stop the reset.
                for (int x = 0; x < GlobalVars.GlobalListTerminals.Count; x++)
                {
                    try
                    {
                        this.ExecuteCommand("Delete from TmpDocumentsBodys" + GlobalVars.GlobalListTerminals[x].Id);
                    }
                    catch { }
                }
                // The config row is reloaded after the deletes, and session, invoice, order and
                // manual counters plus signature hashes are reset. Shift restarts at 1, and a new
                // DatabaseIdentifier is generated, so the cleared database is distinguishable from
                // its previous state. If no config row exists, this step is skipped.
                XConfigBE xconf= xconfigProvider.Get(IniFile.ConfigID);

                if (xconf!= null)
                {
                    xconf.Session = 0;
                    xconf.SessionDate = DateTime.Now;
                    xconf.InvoiceCounter = 0;
                    xconf.SubTotalCounter = 0;
                    xconf.OrderCounter = 0;
                    xconf.OrderCounterDelivery = 0;
                    xconf.SignatureHashPT = "";
                    xconf.SignatureHashSubPT = "";
                    xconf.Shift = 1;
                    xconf.SignatureHashManualPT = "";
                    xconf.ManualInvoiceCounter=0;
                    xconf.DatabaseIdentifier = Guid.NewGuid();
                    xconfigProvider.Save(xconf, false);
                }
                // After resetting NumDocCX on every terminal, the in-memory terminal configuration
                // is reloaded and a reload message for TerminalBE is sent, so cached terminal data
                // matches the table.
                this.ExecuteCommand("Update xconfigterminals set NumDocCX = 1");
                GlobalVars.LoadTerminalConfig();
                DataSyncUtils.SendReloadDataListMessage(typeof(TerminalBE));


                try
                {
                    // Deletes files starting with TMP in Constant.PathXml. Both separator kinds
                    // are turned into '|' so the last split segment is the bare file name, e.g.
                    // "xml/sub\\TMP1.xml" becomes "xml|sub|TMP1.xml" and then "TMP1.xml", which is
                    // joined back onto Constant.PathXml.
                    string[] fileList = System.IO.Directory.GetFiles(Constant.PathXml, "TMP*");
                    for (int i = 0; i < fileList.Length; i++)
                    {
                        fileList[i] = fileList[i].Replace("\\", "|");
                        fileList[i] = fileList[i].Replace("/", "|");
                        string[] arrFileName = fileList[i].Split('|');
                        System.IO.File.Delete(Constant.PathXml + arrFileName[arrFileName.Length - 1]);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }
        /// <summary>
        /// Seeds a fixed list of countries. "insert or ignore" skips rows that conflict with an
        /// existing key, so repeated calls leave existing rows, including edited descriptions,
        /// unchanged.
        /// </summary>
        public void InitializeCountries()
        {
            string query = @"
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (33,'FR','FR_FR','France');                
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (34,'ES','ES_ES','España');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (39,'IT','IT_IT','Italia');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (44,'UK','EN_UK','United Kingdom');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (55,'BR','PT_BR','Brasil');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (258,'MZ','MZ_MZ','Moçambique');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (351,'PT','PT_PT','Portugal');
                insert or ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (244,'AO','PT_AO','Angola');
                ";
            this.ExecuteCommand(query);

        }

        /// <summary>
        /// Builds tax codes and tax groups from every row of XConfigTaxes under the given tax type
        /// and region, then calls XConfigTaxGroupMakeLinks. The key of each row is the first three
        /// letters of its Description in upper case followed by its Id, e.g. Description "Normal"
        /// with Id 2 gives "NOR2". TaxCode falls back to that short key when NULL. Rows whose key
        /// already exists are left as they are.
        /// </summary>
        public void InitializeTaxGroups(string taxTypeKeyId, int regionId)
        {
            string query = @"
                insert or ignore into XConfigTaxesCodes
                select    
                    (ShortKey || Id) as TaxCodeKeyId,
                    '<<TAXTYPE>>' as TaxTypeKeyId,
                    Description,
                    ifnull(TaxCode,ShortKey) as TaxCode
                    from
                    (
                        select
                            Id,
                            upper(substr(Description,1,3)) as ShortKey,
                            Description,
                            TaxCode
                            from XConfigTaxes
                    ) as TabX;

                insert or ignore into XConfigTaxesGroups
                select    
                    (ShortKey || Id) as TaxCodeKeyId,
                    '<<TAXTYPE>>' as TaxTypeKeyId,
                    <<REGIONID>> as RegionId,
                    Id as TaxId
                    from
                    (
                        select
                            Id,
                            upper(substr(Description,1,3)) as ShortKey,
                            Description,
                            TaxCode
                            from XConfigTaxes
                    ) as TabX;

                -- UPDATE XConfigTaxes
                -- SET TaxType = (
                --     SELECT TaxTypeKeyId 
                --     FROM XConfigTaxesGroups
                --     WHERE XConfigTaxes.id = XConfigTaxesGroups.taxid
                -- );
                ";
            // Single quotes in the tax type are doubled so the value stays inside its SQL string
            // literal, e.g. O'X becomes O''X. A null tax type removes the placeholder, giving an
            // empty string literal. The region id is an int, so its text is always numeric.
            query = query.Replace("<<TAXTYPE>>",taxTypeKeyId?.Replace("'", "''"));
            query = query.Replace("<<REGIONID>>",regionId.ToString());
        
            try {
                this.ExecuteCommand(query);
                XConfigTaxGroupMakeLinks();
            }
            catch (Exception ex) {
                // On failure, the final query text is logged along with the exception, and the
                // exception is rethrown.
                Log.Write(query);
                Log.Write(ex);
                throw ex;
            }
        }
        public void InitializeTemporaryDatabase()
        {
        }
        #endregion

        #region Database tools

        public bool ColumnExists(string tableName, string columnName)
        {
            DataTable dt = new DataTable();
            string query = @"pragma table_info(<<TABLENAME>>);";
            query = query.Replace("<<TABLENAME>>", tableName);
            try
            {
                dt = GetDataTable(query);
                if (dt != null)
                {
                    DataRow[] rows = dt.Select("name ='" + columnName + "'");
                    if (rows.Length > 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Looks the name up in sqlite_master's tbl_name, which views, indexes and triggers also
        /// carry, so a view name also returns true. LIKE compares ASCII letters case-insensitively
        /// and treats % and _ as wildcards. A null name becomes "" and matches nothing. Errors are
        /// logged and reported as false.
        /// </summary>
        public bool TableExists(string tableName)
        {

            DataTable dt = new DataTable();
            string query = @"select
    1
    from sqlite_master
    where
        tbl_Name LIKE @p_tableName;";
            DbParameter[] parameters = new DbParameter[1];
            try
            {
                parameters[0] = new SqliteParameter("@p_tableName", DbType.String);
                parameters[0].Value = tableName ?? "";

                dt = GetDataTable(query, parameters);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Restricted to type 'view' with an exact, case-sensitive name comparison. Errors are
        /// logged and reported as false.
        /// </summary>
        public bool ViewExists(string viewName)
        {
            DataTable dt;
            string query = @"
                select
                    1
                    from sqlite_master
                    where
                        type = 'view' and
                        tbl_name = @p_viewName;";
            DbParameter[] parameters = new DbParameter[1];
            try
            {
                parameters[0] = new SqliteParameter("@p_viewName", DbType.String);
                parameters[0].Value = viewName;

                dt = GetDataTable(query, parameters);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// True only when an entry with this name belongs to this table. Both arguments are matched
        /// exactly, with null treated as "".
        /// </summary>
        public bool IndexExists(string tableName, string indexName)
        {
            DataTable dt;
            string query = @"
                select
                    1
                    from sqlite_master
                    where
                        name = @p_indexName and
                        tbl_name = @p_tableName;";
            DbParameter[] parameters = new DbParameter[2];
            try
            {
                parameters[0] = new SqliteParameter("@p_indexName", DbType.String);
                parameters[0].Value = indexName ?? "";
                parameters[1] = new SqliteParameter("@p_tableName", DbType.String);
                parameters[1].Value = tableName ?? "";

                dt = GetDataTable(query, parameters);
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }



        #endregion

        #region Table utils

        public System.Collections.Generic.List<string> GetTableColumns(string tableName)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            DataTable dt;
            string query = @"pragma table_info(<<TABLENAME>>);";
            query = query.Replace("<<TABLENAME>>", tableName);

            try
            {
                dt = GetDataTable(query);

                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        list.Add(dt.Rows[i]["name"].ToString());
                    }
                    return list;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        #endregion

        #region Data Retrieval

        /// <summary>
        /// Fills a whole DataSet from the command. Inside a transaction it borrows the
        /// transaction's connection and leaves it open; otherwise it opens a private connection and
        /// closes it on exit. Because the data is fully buffered, the result remains usable after
        /// the connection closes. Errors are logged, together with the SQL text outside a
        /// transaction, and rethrown.
        /// </summary>
        private DataSet getDataSet(SqliteCommand cmd)
        {
            DataSet data = new DataSet();
            if (_transaction != null)
            {
                try
                {
                    cmd.Connection = _transaction.Connection;
                    new SqliteDataAdapter(cmd).Fill(data);

                    return data;
                }
                catch (Exception ex)
                {
                    RalnoRa.Utils.Log.Write(ex);
                    throw ex;
                }
            }
            else
            {
                using (SqliteConnection cnn = new SqliteConnection(_connectionString))
                {
                    try
                    {
                        cnn.Open();
                        cmd.Connection = cnn;
                        using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
                        {
                            da.Fill(data);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        Log.Write(cmd.CommandText);
                        throw ex;
                    }
                    return data;
                }
            }

        }

        /// <summary>
        /// Wraps the text in a new command without parameters and delegates to getDataSet. A
        /// failure is logged here and also inside getDataSet.
        /// </summary>
        public DataSet GetDataSet(string sqlCommandText)
        {
            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                return getDataSet(cmd);
            }
            catch (Exception ex)
            {
                RalnoRa.Utils.Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Parameters are attached only when the array is non-null. Their names must match the
        /// placeholders used in the SQL text.
        /// </summary>
        public DataSet GetDataSet(string sqlCommandText, IDbDataParameter[] parameters)
        {
            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                return getDataSet(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same connection rules as getDataSet, but returns only the first result table, or null
        /// when the command produced none. A query returning zero rows still yields an empty table,
        /// not null.
        /// </summary>
        private DataTable getDataTable(SqliteCommand cmd)
        {
            DataSet data = new DataSet();
            if (_transaction != null)
            {
                try
                {
                    cmd.Connection = _transaction.Connection;
                    new SqliteDataAdapter(cmd).Fill(data);

                    if (data.Tables.Count > 0)
                    {
                        return data.Tables[0];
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
            else
            {
                using (SqliteConnection cnn = new SqliteConnection(_connectionString))
                {
                    try
                    {
                        cnn.Open();
                        cmd.Connection = cnn;
                        using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
                        {
                            da.Fill(data);
                            if (data.Tables.Count > 0)
                            {
                                return data.Tables[0];
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        Log.Write(cmd.CommandText);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to getDataTable. Exceptions are logged and rethrown.
        /// </summary>
        public DataTable GetDataTable(string sqlCommandText)
        {
            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                return getDataTable(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// When GlobalVars.RunProfiler is set, the SQL text is logged before execution; parameter
        /// values are not logged.
        /// </summary>
        public DataTable GetDataTable(string sqlCommandText, IDbDataParameter[] parameters)
        {

            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                if (GlobalVars.RunProfiler)
                {
                    RalnoRa.Utils.Log.Write(sqlCommandText);
                }
                return getDataTable(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same as the parameterised overload with no parameters.
        /// </summary>
        public DbDataReader GetDataReader(string sqlCommandText)
        {
            return this.GetDataReader(sqlCommandText, null);
        }

        /// <summary>
        /// Returns an open reader, which the caller must close. Outside a transaction the reader is
        /// created with CloseConnection, so closing the reader also closes the connection opened
        /// here. Inside a transaction the shared connection stays open after the reader closes.
        /// </summary>
        public DbDataReader GetDataReader(string sqlCommandText, IDbDataParameter[] parameters)
        {
            SqliteCommand cmd = new SqliteCommand();
            DbDataReader result = null;
            try
            {
                cmd.CommandText = sqlCommandText;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                SqliteConnection cnn;
                if (_transaction != null)
                {
                    cnn = _transaction.Connection;
                }
                else
                {
                    cnn = new SqliteConnection(_connectionString);
                    cnn.Open();
                }
                cmd.Connection = cnn;
                if (_transaction == null)
                {
                    result = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
                else
                {
                    result = cmd.ExecuteReader();
                }
                return result;
            }
            catch (Exception ex)
            {
                // A reader exists only after ExecuteReader has succeeded; it is closed here before
                // the exception is logged and rethrown.
                if (result != null && !result.IsClosed)
                {
                    result.Close();
                }
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the first row of the first result table, or null when there is no table or no
        /// row. Extra rows are ignored, so callers expecting exactly one match get no error for
        /// duplicates.
        /// </summary>
        private DataRow getDataRow(SqliteCommand cmd)
        {
            DataSet data = new DataSet();
            if (_transaction != null)
            {
                try
                {
                    cmd.Connection = _transaction.Connection;
                    new SqliteDataAdapter(cmd).Fill(data);

                    if (data.Tables.Count > 0)
                    {
                        if (data.Tables[0].Rows.Count > 0)
                        {
                            return data.Tables[0].Rows[0];
                        }
                        else
                        {
                            return null;
                        }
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
            else
            {
                using (SqliteConnection cnn = new SqliteConnection(_connectionString))
                {
                    try
                    {
                        cnn.Open();
                        cmd.Connection = cnn;
                        using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
                        {
                            da.Fill(data);
                            if (data.Tables.Count > 0)
                            {
                                if (data.Tables[0].Rows.Count > 0)
                                {
                                    return data.Tables[0].Rows[0];
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        Log.Write("SqlCommandText: " + cmd.CommandText);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the text without parameters through getDataRow. Exceptions are logged and rethrown.
        /// </summary>
        public DataRow GetDataRow(string sqlCommandText)
        {
            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                return getDataRow(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Parameters are attached only when the array is non-null. A query that matches nothing
        /// returns null rather than throwing.
        /// </summary>
        public DataRow GetDataRow(string sqlCommandText, IDbDataParameter[] parameters)
        {
            SqliteCommand cmd = new SqliteCommand();
            try
            {
                cmd.CommandText = sqlCommandText;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                return getDataRow(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion
    }
}
