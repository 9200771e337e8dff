/*
 * Reads and writes currency records in the XConfigCurrency table through one DbUniversal held for
 * the instance's lifetime. A lookup by KeyId first resolves the Id and then reuses the Id-based
 * read. That read fills a DocumentCurrencyBE and supplies defaults for missing stamp and decimal
 * columns. Save routes to a private Insert or Update, and both stamp SyncStamp with the current
 * local time. When the connection reports MySQL, deletes and saves also go through the
 * extended-data provider, in an order fixed for each operation. Most methods log a failure and
 * rethrow it.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both provider contracts: integer Id lookups through Get(int) and string KeyId lookups
    /// through Get(string), with GetAll, Save and Delete shared between them.
    /// </summary>
    public class CurrencyProvider : IEntityProvider<DocumentCurrencyBE>, IEntityProvider<DocumentCurrencyBE,string>
    {
        /// <summary>
        /// Every query, command and extended-data provider in this class uses this connection, so
        /// the database type check and the SQL dialect both follow it.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Reads Db.CurrentDatabase once, here; later changes to that property do not affect an
        /// instance that already exists.
        /// </summary>
        public CurrencyProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given context for every query and extended-data write made by this instance.
        /// </summary>
        public CurrencyProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Looks the currency up by its KeyId; null when no currency has it.
        /// </summary>
        public DocumentCurrencyBE Get(string keyId)
        {
            // Fetches only the Id, so the column mapping and the defaults live in Get(int) alone.
            // A match costs two round trips.
            DbParameter[] sqlParameters = new DbParameter[1];
            sqlParameters[0] = _currentDb.CreateParameter("@p_keyId", keyId);
            DataRow dRow = _currentDb.GetDataRow("Select Id From XConfigCurrency Where KeyId = @p_keyId;", sqlParameters);

            // Covers both no matching row and a row whose Id is null; either case returns null
            // without calling Get(int).
            if (dRow == null || dRow.IsNull("Id"))
                return null;

            return Get(System.Convert.ToInt32(dRow["Id"]));
        }

        /// <summary>
        /// Returns null when no row has this Id. Otherwise it builds a new entity whose Id is the
        /// argument rather than the stored value. Columns that are null keep the entity's own
        /// default, except for the three handled below.
        /// </summary>
        public DocumentCurrencyBE Get(int id)
        {
            DocumentCurrencyBE Currency;
            string query;
            DataRow dRow;
            DbParameter[] sqlParameters = new DbParameter[1];

            query = "Select         Description, " +
                "EuroConvertionRate, Symbol, " +
                "SymbolPosition, KeyId, " +
                "Date, SyncStamp, DecimalPlaces, DecimalItemPlaces " +
                "   From XConfigCurrency " +
                "   Where" +
                "        Id = @p_id;";

            try
            {
                sqlParameters[0] = _currentDb.CreateParameter("@p_id", id);
                dRow = _currentDb.GetDataRow(query, sqlParameters);

                // Every value is converted through its string form, so the parse follows the text
                // the provider gives back for dates, integers and the rate.
                if (dRow != null)
                {
                    Currency = new DocumentCurrencyBE();

                    Currency.Id = id;

                    if (!dRow.IsNull("Description"))
                    {
                        Currency.Description = dRow["Description"].ToString();
                    }
                    if (!dRow.IsNull("EuroConvertionRate"))
                    {
                        Currency.EuroConvertionRate = StringUtils.StringToDecimal(dRow["EuroConvertionRate"].ToString());
                    }
                    if (!dRow.IsNull("Symbol"))
                    {
                        Currency.Symbol = dRow["Symbol"].ToString();
                    }
                    if (!dRow.IsNull("SymbolPosition"))
                    {
                        Currency.SymbolPosition = System.Convert.ToInt32(dRow["SymbolPosition"].ToString());
                    }
                    if (!dRow.IsNull("KeyId"))
                    {
                        Currency.KeyId = dRow["KeyId"].ToString();
                    }
                    if (!dRow.IsNull("Date"))
                    {
                        Currency.Date = System.Convert.ToDateTime(dRow["Date"].ToString());
                    }
                    // A null SyncStamp reads as the moment of the call, so an unsynced row looks
                    // freshly stamped to callers.
                    if (!dRow.IsNull("SyncStamp"))
                    {
                        Currency.SyncStamp = System.Convert.ToDateTime(dRow["SyncStamp"].ToString());
                    }
                    else
                    {
                        Currency.SyncStamp = System.DateTime.Now;
                    }
                    // Both decimal counts fall back to 2 when null. For example, a row with
                    // DecimalPlaces 3 and a null DecimalItemPlaces gives 3 and 2.
                    if (!dRow.IsNull("DecimalPlaces"))
                    {
                        Currency.DecimalPlaces = System.Convert.ToInt32(dRow["DecimalPlaces"].ToString());
                    }
                    else
                    {
                        Currency.DecimalPlaces = 2;
                    }
                    if (!dRow.IsNull("DecimalItemPlaces"))
                    {
                        Currency.DecimalItemPlaces = System.Convert.ToInt32(dRow["DecimalItemPlaces"].ToString());
                    }
                    else
                    {
                        Currency.DecimalItemPlaces = 2;
                    }

                    return Currency;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                // Logged here before rethrowing; callers that also log will record the same
                // failure again.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes by KeyId rather than Id, and returns the number of rows removed (0 when none
        /// match). Unlike Delete, no extended data is removed here.
        /// </summary>
        public int DocumentCurrencyDeleteByKeyId(DocumentCurrencyBE documentCurrency)
        {
            DbParameter[] sqlParameters = new DbParameter[1];
            string query;

            query = "Delete from XConfigCurrency    Where        KeyId = @p_keyId;";

            try
            {
                // Only KeyId is read from the argument, so an entity with any Id and that KeyId
                // removes every row sharing the key.
                sqlParameters[0] = _currentDb.CreateParameter("@p_keyId", documentCurrency.KeyId);

                return _currentDb.ExecuteCommand(query, sqlParameters);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns rows ordered by Id. An empty table gives an empty list, and null is returned
        /// only when GetDataTable gives null. No defaults are applied here, so SyncStamp is never
        /// read.
        /// </summary>
        public List<DocumentCurrencyBE> GetAll()
        {
            try
            {
                DataTable dataTable;
                string sqlQuery = " Select Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date, DecimalPlaces, DecimalPlaces, DecimalItemPlaces  From XConfigCurrency order by id;";
                List<DocumentCurrencyBE> currencies = new List<DocumentCurrencyBE>();
                int i;

                dataTable = _currentDb.GetDataTable(sqlQuery);

                if (dataTable != null)
                {
                    DocumentCurrencyBE Currency;

                    for (i = 0; i < dataTable.Rows.Count; i++)
                    {
                        Currency = new DocumentCurrencyBE();
                        // Id, SymbolPosition, DecimalPlaces and DecimalItemPlaces must be non-null
                        // in every row; a null becomes an empty string, the conversion throws, and
                        // the whole call fails after logging.
                        Currency.Id = System.Convert.ToInt32(dataTable.Rows[i]["Id"].ToString());
                        Currency.Description = dataTable.Rows[i]["Description"].ToString();
                        Currency.EuroConvertionRate = StringUtils.StringToDecimal(dataTable.Rows[i]["EuroConvertionRate"].ToString());
                        Currency.Symbol = dataTable.Rows[i]["Symbol"].ToString();
                        Currency.SymbolPosition = System.Convert.ToInt32(dataTable.Rows[i]["SymbolPosition"].ToString());
                        Currency.KeyId = dataTable.Rows[i]["KeyId"].ToString();

                        // Date alone is parsed leniently. An empty or unparsable value leaves the
                        // entity's default Date instead of failing the list.
                        if (System.DateTime.TryParse(dataTable.Rows[i]["Date"].ToString(), out System.DateTime dte))
                        {
                            Currency.Date = dte;
                        }
                        Currency.DecimalPlaces = System.Convert.ToInt32(dataTable.Rows[i]["DecimalPlaces"].ToString());
                        Currency.DecimalItemPlaces = System.Convert.ToInt32(dataTable.Rows[i]["DecimalItemPlaces"].ToString());

                        currencies.Add(Currency);
                    }

                    return currencies;
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Matches on Entity.Id only and returns true whenever no exception occurs, including when
        /// no row had that Id.
        /// </summary>
        public bool Delete(DocumentCurrencyBE Entity)
        {
            DbParameter[] sqlParameters = new DbParameter[1];
            string query;

            query = "Delete from XConfigCurrency    Where        Id = @p_id;";

            try
            {
                // On MySQL the extended data is removed first. An exception there
                // leaves the local row in place.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    var extendableprovider = new Providers.ExtendableObjectDataProvider<DocumentCurrencyBE>(_currentDb);
                    extendableprovider.Delete(Entity);
                }
                sqlParameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);

                _currentDb.ExecuteCommand(query, sqlParameters);

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// isNew alone picks the path; no lookup checks whether the row exists. A failure inside
        /// Insert or Update is logged there and again here before it is rethrown.
        /// </summary>
        public bool Save(DocumentCurrencyBE Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {

                    this.Insert(Entity);

                }
                else
                {
                    this.Update(Entity);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes every column, including the caller's Id, and then reads the Id back by KeyId. The
        /// entity passed in is changed in place.
        /// </summary>
        private void Insert(DocumentCurrencyBE documentCurrency)
        {
            DbParameter[] sqlParameters = new DbParameter[10];
            string query;
            DataRow newId;


            query = "Insert into XConfigCurrency(" +
                "    Id, Description, " +
                "EuroConvertionRate, Symbol, " +
                "SymbolPosition, KeyId, Date, " +
                "SyncStamp, DecimalPlaces, DecimalItemPlaces" +
                ")values(" +
                "    @p_id, @p_description, " +
                "@p_euroConvertionRate, @p_symbol, " +
                "@p_symbolPosition, @p_keyId, @p_date, @p_syncStamp, " +
                "@p_decimalPlaces, @p_decimalItemPlaces); " +
                "Select Id from XConfigCurrency Where KeyID=@p_keyId;";

            try
            {
                sqlParameters[0] = _currentDb.CreateParameter("@p_id", documentCurrency.Id);
                sqlParameters[1] = _currentDb.CreateParameter("@p_description", documentCurrency.Description);
                sqlParameters[2] = _currentDb.CreateParameter("@p_euroConvertionRate", documentCurrency.EuroConvertionRate);
                sqlParameters[3] = _currentDb.CreateParameter("@p_symbol", documentCurrency.Symbol);
                sqlParameters[4] = _currentDb.CreateParameter("@p_symbolPosition", documentCurrency.SymbolPosition);
                sqlParameters[5] = _currentDb.CreateParameter("@p_keyId", documentCurrency.KeyId);
                sqlParameters[6] = _currentDb.CreateParameter("@p_date", documentCurrency.Date);
                // SyncStamp is always the current local time at insert, whatever the entity holds.
                sqlParameters[7] = _currentDb.CreateParameter("@p_syncStamp", System.DateTime.Now);
                sqlParameters[8] = _currentDb.CreateParameter("@p_decimalPlaces", documentCurrency.DecimalPlaces);
                sqlParameters[9] = _currentDb.CreateParameter("@p_decimalItemPlaces", documentCurrency.DecimalItemPlaces);

                newId = _currentDb.GetDataRow(query, sqlParameters);

                // If the trailing select returns no row or a null Id, documentCurrency.Id keeps
                // the value that was just inserted.
                if (newId != null && !newId.IsNull("Id"))
                {
                    documentCurrency.Id = System.Convert.ToInt32(newId["Id"].ToString());
                }

                // The extended data is saved only after the Id has been read back, so it carries the
                // stored Id. If that save throws, the row is already inserted.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    var extendableprovider = new Providers.ExtendableObjectDataProvider<DocumentCurrencyBE>(_currentDb);
                    extendableprovider.Save(documentCurrency, false);
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Matches on Id, so KeyId itself can be changed here. The affected-row count is not read,
        /// so an Id with no row leaves the table unchanged without an error.
        /// </summary>
        private void Update(DocumentCurrencyBE documentCurrency)
        {
            DbParameter[] sqlParameters = new DbParameter[10];
            string query;

            query = "Update XConfigCurrency    Set  " +
                "       Description = @p_description, EuroConvertionRate = @p_euroConvertionRate, " +
                "Symbol = @p_symbol, SymbolPosition = @p_symbolPosition, " +
                "KeyId = @p_keyId, Date = @p_date,        SyncStamp = @p_syncStamp, " +
                "DecimalPlaces = @p_decimalPlaces, DecimalItemPlaces = @p_decimalItemPlaces      " +
                "       Where         Id = @p_id;";

            try
            {
                sqlParameters[0] = _currentDb.CreateParameter("@p_id", documentCurrency.Id);
                sqlParameters[1] = _currentDb.CreateParameter("@p_description", documentCurrency.Description);
                sqlParameters[2] = _currentDb.CreateParameter("@p_euroConvertionRate", documentCurrency.EuroConvertionRate);
                sqlParameters[3] = _currentDb.CreateParameter("@p_symbol", documentCurrency.Symbol);
                sqlParameters[4] = _currentDb.CreateParameter("@p_symbolPosition", documentCurrency.SymbolPosition);
                sqlParameters[5] = _currentDb.CreateParameter("@p_keyId", documentCurrency.KeyId);
                sqlParameters[6] = _currentDb.CreateParameter("@p_date", documentCurrency.Date);
                // Every update refreshes SyncStamp to now, so an updated row is counted as not
                // synced by GetCloudSyncStatus until CloudSyncStamp is set to the same value.
                sqlParameters[7] = _currentDb.CreateParameter("@p_syncStamp", System.DateTime.Now);
                sqlParameters[8] = _currentDb.CreateParameter("@p_decimalPlaces", documentCurrency.DecimalPlaces);
                sqlParameters[9] = _currentDb.CreateParameter("@p_decimalItemPlaces", documentCurrency.DecimalItemPlaces);

                // The extended data is written before the update. If it throws, the row
                // stays unchanged while the extended data may already hold the new values.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    var extendableprovider = new Providers.ExtendableObjectDataProvider<DocumentCurrencyBE>(_currentDb);
                    extendableprovider.Save(documentCurrency, false);
                }
                _currentDb.ExecuteCommand(query, sqlParameters);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns (synced, not synced) counts over the whole table. For example, three rows, two
        /// with equal stamps and one with a null CloudSyncStamp, give (2, 1).
        /// </summary>
        public System.Tuple<int, int> GetCloudSyncStatus()
        {
            string query = @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from xconfigcurrency;";

            var dataRow = _currentDb.GetDataRow(query);
            System.Tuple<int, int> retVal;
            // On an empty table both sums come back as SQL NULL, and the IsNull checks turn them
            // into 0, the same result as a missing row.
            if (dataRow != null)
            {
                retVal = new System.Tuple<int, int>(dataRow.IsNull("Sync") ? 0 : System.Convert.ToInt32(dataRow["Sync"].ToString()), dataRow.IsNull("NotSync") ? 0 : System.Convert.ToInt32(dataRow["NotSync"].ToString()));
            }
            else
            {
                retVal = new System.Tuple<int, int>(0, 0);
            }
            return retVal;
        }
    }
}
