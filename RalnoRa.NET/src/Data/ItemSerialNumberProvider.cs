/*
 * Reads and writes item serial numbers in the ItemSerialNumber table through one DbUniversal held
 * in _currentDb, and works out how many units of each serial sit in each warehouse. The stock
 * methods run a sorted UNION query over document lines and serial links, then replay the rows in
 * FillListItemSerialNumber or in the matching loop of GetAllItemSerialNumberStock. That replay
 * turns stock flow and stock behaviour codes into +1, -1 or a fixed total under a "guid_warehouse"
 * key. GetItemSerialNumber maps a row to an entity for nearly every read. On MySQL, each save,
 * delete and mapping also goes through ExtendableObjectDataProvider, and that call always comes
 * before the main statement. The reference lookups rebuild counts for a single origin line and ask
 * ExistReference, once per row, whether another line already uses the serial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Data;
using System.Data.Common;
using RalnoRa.Data.Providers;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both provider interfaces from one class. The string-keyed interface is answered by
    /// Get(string), which only parses the key and hands it to Get(Guid). Every statement goes to
    /// the database held in _currentDb.
    /// </summary>
    public class ItemSerialNumberProvider : IEntityProvider<ItemSerialNumber>, IEntityProvider<ItemSerialNumber, string>
    {

        /// <summary>
        /// The database all queries and commands of this instance go to. It is set only in the
        /// constructors, and its DbType decides whether the MySQL extension-data calls run.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Captures whatever Db.CurrentDatabase refers to at construction time. If that property
        /// later refers to another object, this instance keeps the one it captured.
        /// </summary>
        public ItemSerialNumberProvider()
        {
            this._currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Binds the instance to the given context, so every later query and command of this
        /// provider runs there instead of on Db.CurrentDatabase.
        /// </summary>
        public ItemSerialNumberProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        #region IEntityProvider<ItemSerialNumber> Members

        /// <summary>
        /// Returns false instead of throwing when the delete fails; the error is written to the
        /// log.
        /// </summary>
        public bool Delete(ItemSerialNumber Entity)
        {

            try
            {
                // Only the Guid identifies the row, so no other field of Entity affects which row
                // is removed.
                string sqlStatement = @"DELETE FROM ItemSerialNumber WHERE Guid = @p_guid";

                DbParameter[] arParms = new DbParameter[1];

                // The entity's Guid is the only value the statement needs.
                arParms[0] = this._currentDb.CreateParameter("@p_guid", Entity.Guid);

                // On MySQL, the extension data for the entity is removed before the main row.
                if(this._currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // This runs inside the try. If the extension delete throws, the main row is
                    // never deleted and the method returns false.
                    new ExtendableObjectDataProvider<ItemSerialNumber>(this._currentDb).Delete(Entity);
                }

                // The affected row count is not read, so deleting a Guid that has no row still
                // reaches the return true below.
                this._currentDb.ExecuteCommand(sqlStatement, arParms);
                
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Callers learn about the failure only
                // through the false result.
                Log.Write(ex);
                return false;
            }

        }

        /// <summary>
        /// Two statements run in order. The first deletes serial numbers whose only detail rows
        /// belong to this document; serials also used by other documents are kept. The second
        /// deletes this document's detail rows. The first statement finds the serials through those
        /// detail rows, so the two cannot be swapped.
        /// </summary>
        public void DeleteDetails(Guid DocumentGuid)
        {
            // Both statements are sent in one command, so they share one parameter set. The inner
            // select is wrapped in the derived table ExceptSN because MySQL rejects a DELETE whose
            // subquery reads the table being deleted directly. For example, a serial linked to
            // documents A and B appears in ExceptSN when A is passed and so survives, while a
            // serial linked only to A is deleted.
            string sqlStatement = @"DELETE isn FROM itemserialnumber AS isn
                                   LEFT JOIN
                               itemserialnumberdetail AS isnd ON isnd.serialnumberguid = isn.guid 
                           WHERE
                               isnd.DocumentGuid = @p_documentGuid
                               && isn.Guid NOT IN 
                               (SELECT 
                                   ExceptSN.Guid
                               FROM
                                   (
                                   SELECT 
                                       isnIN.Guid
                                   FROM
                                       itemserialnumber AS isnIN
                                   LEFT JOIN itemserialnumberdetail AS isndIN ON isndIN.serialnumberguid = isnIN.guid
                                   LEFT JOIN itemserialnumberdetail AS isnd2 ON isnd2.DocumentGuid != @p_documentGuid
                                   WHERE
                                       isndIN.DocumentGuid = @p_documentGuid
                                       AND isnd2.SerialNumberGuid = isnIN.guid
                           		) AS ExceptSN
                           	);

                           DELETE FROM ItemSerialNumberDetail WHERE DocumentGuid = @p_documentGuid;";

            // A single parameter is enough because both statements use only @p_documentGuid.
            DbParameter[] arParms = new DbParameter[1];

            arParms[0] = this._currentDb.CreateParameter("@p_documentGuid", DocumentGuid);

            // There is no try/catch here, so a database error reaches the caller, unlike Delete,
            // which returns false.
            this._currentDb.ExecuteCommand(sqlStatement, arParms);
        }

        /// <summary>
        /// Loading an existing entity in place is not offered. Callers use the Get overloads, which
        /// build a new entity from a row.
        /// </summary>
        public void Fill(ItemSerialNumber Entity)
        {
            // Every call throws, whatever the entity.
            throw new NotSupportedException("This method is not allowed.");
        }

        /// <summary>
        /// A key that is not a valid Guid returns null without touching the database.
        /// </summary>
        public ItemSerialNumber Get(string KeyId)
        {
            // Receives the parsed value when the key text is a valid Guid.
            Guid guid;

            if (Guid.TryParse(KeyId, out guid))
            {
                // A parsable key goes through the same query and mapping as a direct Guid lookup.
                return Get(guid);
            }

            // Both an unparsable key and a null key end here, since Guid.TryParse returns false
            // for them.
            return null;
        }

        public ItemSerialNumber Get(Guid guid)
        {

            // Holds the single row the lookup returns, or null when none matches.
            DataRow dr;
            // Only the Guid parameter is needed.
            DbParameter[] arParms = new DbParameter[1];

            // Reuses the shared column list so the row has every column GetItemSerialNumber reads.
            string sqlStatement = GetSelect() + " WHERE Guid = @p_guid";

            // Errors in the lookup are logged and rethrown rather than turned into null.
            try
            {
                
                // The Guid is passed as a parameter, not spliced into the SQL text.
                arParms[0] = this._currentDb.CreateParameter("@p_guid", guid);
                // A null result here means no row matched the Guid.
                dr = this._currentDb.GetDataRow(sqlStatement, arParms);

                // Only a returned row is mapped; otherwise the method falls through to null.
                if (dr != null)
                {
                    // The mapper returns null when the row's ItemKeyId is null, so a null result
                    // can mean either no row or a row without an item key.
                    return GetItemSerialNumber(dr);
                }

                // No matching row gives null instead of an exception.
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged first, then thrown again to the caller.
                Log.Write(ex);
                // Rethrows after logging, so this lookup fails loudly, unlike GetAll.
                throw ex;
            }

        }

        /// <summary>
        /// Reads every serial number row. There is no ORDER BY, so the list follows whatever order
        /// the database returns.
        /// </summary>
        public List<ItemSerialNumber> GetAll()
        {
            // Starts empty, so a null table still yields an empty list.
            List<ItemSerialNumber> lstItemSerialNumber = new List<ItemSerialNumber>();


            // Any failure below is logged and turned into an empty list.
            try
            {
                // The shared column list with no WHERE clause, so the whole table is read.
                string sqlStatement = GetSelect();

                // The whole table is loaded at once.
                DataTable dt = this._currentDb.GetDataTable(sqlStatement);

                // A null table skips the loop and returns the empty list.
                if (dt != null)
                {
                    // Rows are mapped in table order.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        // Each row goes through the common mapper, including the MySQL extension
                        // fill.
                        ItemSerialNumber itemSerialNumber = GetItemSerialNumber(dr);

                        // The mapped entity is appended as is.
                        lstItemSerialNumber.Add(itemSerialNumber);
                    }
                }

                // Returns the filled list.
                return lstItemSerialNumber;
            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // An empty list is returned on error, so callers cannot tell a failure from an
                // empty table.
                return new List<ItemSerialNumber>();
            }
        }

        /// <summary>
        /// Serial numbers linked to one document line. Rows whose serial has no ItemKeyId are
        /// skipped, and any error returns an empty list.
        /// </summary>
        public List<ItemSerialNumber> GetAll(Guid detailGuid)
        {
            // Query and mapping errors are both caught below.
            try
            {
                // Only the detail line Guid is bound.
                DbParameter[] arParms = new DbParameter[1];

                // The detail line Guid is bound as a parameter.
                arParms[0] = this._currentDb.CreateParameter("@p_detailGuid", detailGuid);

                // The join starts from the detail rows. A detail row whose serial no longer exists
                // therefore comes back with all serial columns null, and the mapper's null
                // ItemKeyId check drops it.
                string sqlStatement = @"SELECT 
                                   isn.Guid,
                                   isn.ItemKeyId,
                                   isn.Identifier1,
                                   isn.Identifier2,
                                   isn.Identifier3,
                                   isn.SerialNumberType,
                                   isn.AttributeCode,
                                   isn.BatchGuid
                               FROM
                                   ItemSerialNumberDetail AS isnd
                                       LEFT JOIN
                                   ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                               WHERE
                                   DetailGuid = @p_detailGuid";

                // The table holds one row per detail link of the given line.
                DataTable dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // Mapping and the skipping of null results are done by the internal overload.
                return GetAll(dt, detailGuid);
            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // An error gives an empty list, the same as a line with no serials.
                return new List<ItemSerialNumber>();
            }
        }

        /// <summary>
        /// Rows without an ItemKeyId make GetItemSerialNumber return null, and those rows are left
        /// out.
        /// </summary>
        internal List<ItemSerialNumber> GetAll(DataTable dt, Guid detailGuid)
        {
            // Starts empty, so null or empty tables give an empty list.
            List<ItemSerialNumber> lstItemSerialNumber = new List<ItemSerialNumber>();

            // A null table and a table with no rows are both treated as having nothing to map.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Rows are mapped in table order.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Takes the current row.
                    DataRow dr = dt.Rows[i];

                    // Maps the row through the shared mapper.
                    ItemSerialNumber itemSerialNumber = GetItemSerialNumber(dr);

                    // The null check is what drops rows with no ItemKeyId.
                    if (itemSerialNumber != null)
                    {
                        // Only non-null entities are added.
                        lstItemSerialNumber.Add(itemSerialNumber);                        
                    }
                }
            }

            // Returns the filtered list.
            return lstItemSerialNumber;
        }

        /// <summary>
        /// Groups serial numbers by the DetailGuid column. Rows where it is null are put under
        /// Guid.Empty.
        /// </summary>
        internal Dictionary<Guid, List<ItemSerialNumber>> GetAll(DataTable dt)
        {
            // One list per DetailGuid value, each kept in the order its rows appear in the table.
            Dictionary<Guid, List<ItemSerialNumber>> lstItemSerialNumber = new Dictionary<Guid, List<ItemSerialNumber>>();

            // A null or empty table returns an empty dictionary.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Rows are grouped in table order.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Takes the current row.
                    DataRow dr = dt.Rows[i];

                    // Reset per row so a null DetailGuid does not reuse the previous row's key.
                    Guid documentGuid = Guid.Empty;

                    // DataRow.IsNull throws when the table has no DetailGuid column, so callers
                    // must select it.
                    if (!dr.IsNull("DetailGuid"))
                    {
                        // Parses the column text as a Guid. Text that is not a Guid throws a
                        // FormatException.
                        documentGuid = new Guid(dr["DetailGuid"].ToString());
                    }

                    // Rows without an ItemKeyId map to null and create no group at all, not even
                    // an empty one.
                    ItemSerialNumber itemSerialNumber = GetItemSerialNumber(dr);

                    // Only mapped rows are grouped.
                    if (itemSerialNumber != null)
                    {
                        // A group is created the first time its key appears. For example, rows
                        // (D1,S1), (D1,S2), (null,S3) give D1 with [S1,S2] and Guid.Empty with
                        // [S3].
                        if (!lstItemSerialNumber.ContainsKey(documentGuid))
                        {
                            // Creates the group list the first time a key is seen.
                            lstItemSerialNumber.Add(documentGuid, new List<ItemSerialNumber>());
                        }

                        // Appends to the group in table order.
                        lstItemSerialNumber[documentGuid].Add(itemSerialNumber);
                    }
                }
            }

            // Returns the grouped dictionary.
            return lstItemSerialNumber;
        }


        /// <summary>
        /// isNew selects INSERT or UPDATE. Errors are logged and rethrown, so the method never
        /// returns false.
        /// </summary>
        public bool Save(ItemSerialNumber Entity, bool isNew)
        {
            // Insert and Update have no handler of their own; their errors reach the catch below.
            try
            {
                // The caller decides which statement runs. Nothing here checks whether the Guid
                // already exists.
                if (isNew)
                {
                    // A Guid that is already present makes the INSERT fail, and that failure is
                    // logged and rethrown.
                    Insert(Entity);
                }
                else
                {
                    // An UPDATE for a Guid with no row changes nothing.
                    Update(Entity);
                }

                // Reached only when the chosen statement completes.
                return true;
            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows after logging.
                throw ex;
            }
        }

        /// <summary>
        /// Writes a new row with all eight columns taken from the entity.
        /// </summary>
        private void Insert(ItemSerialNumber itemSerialNumber)
        {
            // One slot per column in the INSERT.
            DbParameter[] arParms = new DbParameter[8];

            // The column list matches GetSelect, so a row written here reads back through
            // GetItemSerialNumber.
            string sqlStatement = @"INSERT INTO ItemSerialNumber
		          (
		            Guid, ItemKeyId, Identifier1, Identifier2, Identifier3, SerialNumberType, AttributeCode, BatchGuid
		          )
		          VALUES
		          (
                    @p_guid, @p_itemKeyId, @p_identifier1, @p_identifier2, @p_identifier3, @p_serialNumberType, @p_attributeCode, @p_batchGuid
		          );";

            // The entity's Guid becomes the row key.
            arParms[0] = this._currentDb.CreateParameter("@p_guid", itemSerialNumber.Guid);
            // The item key, stored as the entity holds it.
            arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemSerialNumber.ItemKeyId);
            // The first of the three identifiers.
            arParms[2] = this._currentDb.CreateParameter("@p_identifier1", itemSerialNumber.Identifier1);
            // The second identifier.
            arParms[3] = this._currentDb.CreateParameter("@p_identifier2", itemSerialNumber.Identifier2);
            // The third identifier.
            arParms[4] = this._currentDb.CreateParameter("@p_identifier3", itemSerialNumber.Identifier3);
            // Stores only the type's Id, so the entity's SerialNumberType must be set before
            // saving.
            arParms[5] = this._currentDb.CreateParameter("@p_serialNumberType", itemSerialNumber.SerialNumberType.Id);
            // The attribute code, stored as the entity holds it.
            arParms[6] = this._currentDb.CreateParameter("@p_attributeCode", itemSerialNumber.AttributeCode);
            // The batch Guid, stored as the entity holds it.
            arParms[7] = this._currentDb.CreateParameter("@p_batchGuid", itemSerialNumber.BatchGuid);

            // On MySQL, the extension data is saved before the main statement runs.
            if (this._currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                // All three save paths pass false as the second argument. Because this runs first,
                // a failure here stops the main INSERT from running.
                new ExtendableObjectDataProvider<ItemSerialNumber>(this._currentDb).Save(itemSerialNumber, false);
            }

            // Runs the INSERT with the eight parameters.
            this._currentDb.ExecuteCommand(sqlStatement, arParms);
                              
        }

        /// <summary>
        /// Rewrites every non-key column of the row matching the entity's Guid. The Guid itself is
        /// never changed.
        /// </summary>
        private void Update(ItemSerialNumber itemSerialNumber)
        {
            // The WHERE clause uses only Guid, so at most the one row with that key is touched.
            string sqlStatement = @"UPDATE ItemSerialNumber 
                            SET
                                ItemKeyId = @p_itemKeyId, 
                                Identifier1 = @p_identifier1, 
                                Identifier2 = @p_identifier2, 
                                Identifier3 = @p_identifier3, 
                                SerialNumberType = @p_serialNumberType, 
                                AttributeCode = @p_attributeCode, 
                                BatchGuid = @p_batchGuid
                            WHERE Guid = @p_guid;";

            // One slot per placeholder, the Guid included.
            DbParameter[] arParms = new DbParameter[8];

            // This parameter identifies the row rather than setting a value.
            arParms[0] = this._currentDb.CreateParameter("@p_guid", itemSerialNumber.Guid);
            // The item key to write.
            arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemSerialNumber.ItemKeyId);
            // The first identifier to write.
            arParms[2] = this._currentDb.CreateParameter("@p_identifier1", itemSerialNumber.Identifier1);
            // The second identifier to write.
            arParms[3] = this._currentDb.CreateParameter("@p_identifier2", itemSerialNumber.Identifier2);
            // The third identifier to write.
            arParms[4] = this._currentDb.CreateParameter("@p_identifier3", itemSerialNumber.Identifier3);
            // As in Insert, only the type's Id is written.
            arParms[5] = this._currentDb.CreateParameter("@p_serialNumberType", itemSerialNumber.SerialNumberType.Id);
            // The attribute code to write.
            arParms[6] = this._currentDb.CreateParameter("@p_attributeCode", itemSerialNumber.AttributeCode);
            // The batch Guid to write.
            arParms[7] = this._currentDb.CreateParameter("@p_batchGuid", itemSerialNumber.BatchGuid);

            // Same ordering as Insert: extension data is saved before the main row.
            if (this._currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                // Passes false, as the other save paths do.
                new ExtendableObjectDataProvider<ItemSerialNumber>(this._currentDb).Save(itemSerialNumber, false);
            }

            // Changing zero rows is not an SQL error, so an unknown Guid passes silently.
            this._currentDb.ExecuteCommand(sqlStatement, arParms);
        }
        
        /// <summary>
        /// An upsert keyed on Guid, using MySQL's ON DUPLICATE KEY UPDATE. An existing row is
        /// overwritten field by field.
        /// </summary>
        public bool Save(ItemSerialNumber itemSerialNumber)
        {

            // Errors are logged and rethrown, so the true below is the only value ever returned.
            try
            {
                // One slot per column.
                DbParameter[] arParms = new DbParameter[8];

                // The update list repeats every column but Guid, so a duplicate key keeps the key
                // and replaces the other seven values.
                string sqlStatement = @"INSERT INTO ItemSerialNumber
		              (
		                Guid, ItemKeyId, Identifier1, Identifier2, Identifier3, SerialNumberType, AttributeCode, BatchGuid
		              )
		              VALUES
		              (
                        @p_guid, @p_itemKeyId, @p_identifier1, @p_identifier2, @p_identifier3, @p_serialNumberType, @p_attributeCode, @p_batchGuid
		              ) 
                      ON DUPLICATE KEY UPDATE
                         ItemKeyId = @p_itemKeyId, 
                         Identifier1 = @p_identifier1, 
                         Identifier2 = @p_identifier2, 
                         Identifier3 = @p_identifier3, 
                         SerialNumberType = @p_serialNumberType, 
                         AttributeCode = @p_attributeCode, 
                         BatchGuid = @p_batchGuid;";

                // The Guid decides between inserting and updating.
                arParms[0] = this._currentDb.CreateParameter("@p_guid", itemSerialNumber.Guid);
                // Each parameter is used twice, once in VALUES and once in the update list.
                arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemSerialNumber.ItemKeyId);
                // The first identifier.
                arParms[2] = this._currentDb.CreateParameter("@p_identifier1", itemSerialNumber.Identifier1);
                // The second identifier.
                arParms[3] = this._currentDb.CreateParameter("@p_identifier2", itemSerialNumber.Identifier2);
                // The third identifier.
                arParms[4] = this._currentDb.CreateParameter("@p_identifier3", itemSerialNumber.Identifier3);
                // Needs SerialNumberType to be set, as in Insert.
                arParms[5] = this._currentDb.CreateParameter("@p_serialNumberType", itemSerialNumber.SerialNumberType.Id);
                // The attribute code.
                arParms[6] = this._currentDb.CreateParameter("@p_attributeCode", itemSerialNumber.AttributeCode);
                // The batch Guid.
                arParms[7] = this._currentDb.CreateParameter("@p_batchGuid", itemSerialNumber.BatchGuid);

                // Extension data is saved first here too.
                if (this._currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // The same extension save as Insert and Update.
                    new ExtendableObjectDataProvider<ItemSerialNumber>(this._currentDb).Save(itemSerialNumber, false);
                }

                // Runs the upsert.
                this._currentDb.ExecuteCommand(sqlStatement, arParms);

                // Reached only when both steps succeed.
                return true;
            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows after logging.
                throw ex;
            }

        }

        /// <summary>
        /// Obtém o número de série pela keyId 
        /// </summary>
        /// <param name="identifier">1 ou 2 ou 3</param>
        public ItemSerialNumber Get(string keyid, int identifier, string itemKeyId, string attributeCode, Guid batchGuid, int warehouse)
        {

            // All four parameters are bound below, even when the identifier or attribute filter is
            // left out of the SQL.
            DbParameter[] arParms = new DbParameter[4];

            // The first half of the union takes lines linked to a serial number. The second half
            // takes flow 5 lines with no link, matched to serials of the same item and attribute
            // code. IFNULL makes a null attribute code equal an empty one. Both halves are ordered
            // by date so FillListItemSerialNumber can replay them in sequence.
            string sqlStatement = @"SELECT isn.*, 
                                  isnd.SerialNumberGuid, 
                                  db.Stockflow,
                                  db2.Stockflow AS OriginalStockFlow,
                                  db.StockBehavior,
                                  db2.StockBehavior AS OriginalStockBehavior,
                                  db.OriginWarehouse,
                                  db.DestinationWarehouse,
                                  db.TaxPointDate,
                                  db.DocumentTypeId,
                                  db.SerieId,
                                  db.Number
                           FROM
                               DocumentsBodys AS db
                                   LEFT JOIN
                               ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid
                                   INNER JOIN
                               ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                                   LEFT JOIN
                               DocumentsReferences AS dr ON isnd.DetailGuid = dr.OriginBodyGuid
                                   LEFT JOIN
                               DocumentsReferences AS dr2 ON isnd.DetailGuid = dr2.DestinationBodyGuid 
                                   LEFT JOIN
                               DocumentsBodys AS db2 ON dr2.OriginBodyGuid = db2.Guid
                           WHERE
                               <<WHERE>>
                           GROUP BY db.DocumentTypeId, db.SerieId, db.Number, isn.Guid, isn.AttributeCode, isn.BatchGuid, db.OriginWarehouse, db.StockFlow, db2.Stockflow

                           UNION ALL 

                           SELECT 
                               isn.*,
                               isnd.SerialNumberGuid,
                               db.Stockflow,
                               NULL AS OriginalStockFlow,
                               db.StockBehavior,
                               NULL AS OriginalStockBehavior,
                               db.OriginWarehouse,
                               db.DestinationWarehouse,
                               db.TaxPointDate,
                               db.DocumentTypeId,
                               db.SerieId,
                               db.Number
                           FROM
                               DocumentsBodys AS db
                                    LEFT JOIN
                                ItemAttributeDetails AS IAD ON db.DocumentGuid = IAD.DocumentGuid AND db.Guid = IAD.DetailGuid
                                   INNER JOIN
                               ItemSerialNumber AS isn ON db.ItemKeyId = isn.ItemKeyId AND IFNULL(IAD.AttributeCode, '') = IFNULL(isn.AttributeCode, '')
                                   LEFT JOIN
                               ItemSerialNumberDetail AS isnd ON isn.Guid = isnd.SerialNumberGuid AND db.Guid = isnd.DetailGuid
                           WHERE
                               <<WHERE2>>
                           GROUP BY db.DocumentTypeId , db.SerieId , db.Number , isn.Guid , isn.AttributeCode , isn.BatchGuid , db.OriginWarehouse , db.StockFlow

                           ORDER BY TaxPointDate , DocumentTypeId , SerieId , Number;";

            // A line qualifies when it is a stock movement (1, 2 or 3) or a copy of another line,
            // and it is linked to the serial. Flow 5 lines qualify either way.
            string sqlWhere = @"db.itemKeyId = @p_itemKeyId
                                   AND BatchGuid = @p_batchGuid
                                   AND (((db.StockFlow = 1 OR db.StockFlow = 2 OR db.StockFlow = 3 OR NOT dr2.DestinationBodyGuid IS NULL)
                                   AND NOT isnd.SerialNumberGuid IS NULL) OR (db.StockFlow = 5)) ";

            // The second half accepts only flow 5 lines that have no link to the serial, so its
            // rows always arrive with SerialNumberGuid null.
            string sqlWhere2 = @"db.itemKeyId = @p_itemKeyId 
                                    AND db.StockFlow = 5 
                                    AND isnd.SerialNumberGuid IS NULL ";

            // An identifier other than 1, 2 or 3 adds no identifier filter, so any serial of the
            // item, batch and attribute code can match.
            if (identifier == 1)
            {
                // The same identifier filter goes into both halves, so both halves look at the
                // same serial. For example, identifier 2 with keyid "X" adds isn.Identifier2 =
                // @p_keyId to each half.
                sqlWhere += " AND isn.Identifier1 = @p_keyId";
                // The second half gets the identifier 1 filter.
                sqlWhere2 += " AND isn.Identifier1 = @p_keyId";
            }
            else if (identifier == 2)
            {
                // The first half, filtered on identifier 2.
                sqlWhere += " AND isn.Identifier2 = @p_keyId";
                // The second half, filtered on identifier 2.
                sqlWhere2 += " AND isn.Identifier2 = @p_keyId";
            }
            else if (identifier == 3)
            {
                // The first half, filtered on identifier 3.
                sqlWhere += " AND isn.Identifier3 = @p_keyId";
                // The second half, filtered on identifier 3.
                sqlWhere2 += " AND isn.Identifier3 = @p_keyId";
            }

            // When the attribute code is null or empty, the query does not filter on attribute
            // code at all.
            if (!string.IsNullOrEmpty(attributeCode))
            {
                // Filters the first half on the exact attribute code.
                sqlWhere += " AND isn.AttributeCode = @p_atributeCode ";
                // The second half gets the same attribute filter.
                sqlWhere2 += " AND isn.AttributeCode = @p_atributeCode ";
            }

            // Only fixed SQL fragments are spliced into the text. Caller values stay in the
            // parameters.
            sqlStatement = sqlStatement.Replace("<<WHERE>>", sqlWhere);
            // Fills the second half's placeholder.
            sqlStatement = sqlStatement.Replace("<<WHERE2>>", sqlWhere2);

            // Query errors are logged and rethrown below.
            try
            {
                // The value searched for in the chosen identifier column.
                arParms[0] = this._currentDb.CreateParameter("@p_keyId", keyid);
                // The item key used by both halves.
                arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // Bound under the name the attribute filter uses.
                arParms[2] = this._currentDb.CreateParameter("@p_atributeCode", attributeCode);
                // The batch Guid used by the first half's filter.
                arParms[3] = this._currentDb.CreateParameter("@p_batchGuid", batchGuid);

                // The rows arrive sorted by date and document, which the replay needs.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);
                // Stays empty when the table is null, so the result becomes null.
                var lstItemSerialNumber = new List<ItemSerialNumber>();

                if (dt != null)
                {
                    // The warehouse filter is applied inside the replay, before the first entry is
                    // chosen.
                    lstItemSerialNumber = FillListItemSerialNumber(dt, warehouse);
                }

                // Only the first serial/warehouse entry after the replay is returned, with its
                // computed AvailableQuantity. When no rows are found, the result is null.
                return lstItemSerialNumber.Count > 0 ? lstItemSerialNumber[0] : null;


            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows after logging.
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the serial number row directly, without replaying documents, so
        /// AvailableQuantity is not computed. The identifier and attribute rules are the same as in
        /// the overload above.
        /// </summary>
        public ItemSerialNumber Get(string keyid, int identifier, string itemKeyId, string attributeCode, Guid batchGuid)
        {

            // Stays null when no row matches or the matched row has no ItemKeyId.
            ItemSerialNumber itemSerialNumber = null;
            // Four slots, one for each possible placeholder.
            DbParameter[] arParms = new DbParameter[4];

            // Starts from the shared column list of the ItemSerialNumber table.
            string sqlStatement = GetSelect();
            // Item and batch are always required. The identifier and attribute filters below only
            // narrow the search further.
            string sqlWhere = " WHERE itemKeyId = @p_itemKeyId AND BatchGuid = @p_batchGuid";

            if (identifier == 1)
            {
                // Matches on the first identifier column.
                sqlWhere += " AND Identifier1 = @p_keyId";
            }
            else if (identifier == 2)
            {
                // Matches on the second identifier column.
                sqlWhere += " AND Identifier2 = @p_keyId";
            }
            else if (identifier == 3)
            {
                // Matches on the third identifier column.
                sqlWhere += " AND Identifier3 = @p_keyId";
            }

            if (!string.IsNullOrEmpty(attributeCode))
            {
                // The fragment starts with a space because it is appended right after the previous
                // condition.
                sqlWhere += " AND AttributeCode = @p_atributeCode ";
            }

            // Appends the built WHERE clause.
            sqlStatement += sqlWhere;

            // Errors are logged and rethrown below.
            try
            {
                // The searched identifier value.
                arParms[0] = this._currentDb.CreateParameter("@p_keyId", keyid);
                // The item key filter value.
                arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // Bound every time, but used only when the attribute filter was added.
                arParms[2] = this._currentDb.CreateParameter("@p_atributeCode", attributeCode);
                // The batch filter value.
                arParms[3] = this._currentDb.CreateParameter("@p_batchGuid", batchGuid);

                // Only one row is mapped even when several serials match the filters.
                var dr = this._currentDb.GetDataRow(sqlStatement, arParms);

                // A null row leaves the result null.
                if (dr != null)
                {
                    // Maps through the shared mapper, which returns null for a row without an item
                    // key.
                    itemSerialNumber = GetItemSerialNumber(dr);
                }

                // Returns the mapped entity or null.
                return itemSerialNumber;

            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows after logging.
                throw ex;
            }
        }

        /// <summary>
        /// Returns every serial of the item and batch with its computed quantity per warehouse. On
        /// any error it returns an empty list instead of throwing.
        /// </summary>
        public List<ItemSerialNumber> GetAll(string itemKeyId, string attributeCode, Guid batchGuid, int warehouse)
        {
            // Any error inside is logged and turned into an empty list.
            try
            {
                // Stays empty when the query returns no table.
                List<ItemSerialNumber> lstItemSerialNumber = new List<ItemSerialNumber>();
                // There is no identifier here, so only three parameters are needed.
                DbParameter[] arParms = new DbParameter[3];

                // This variant excludes document references whose origin is the all-zero Guid.
                // Such a reference therefore never counts as a copied line.
                string sqlStatement = @"SELECT isn.*, 
                                      isnd.SerialNumberGuid, 
                                      db.Stockflow,
                                      db2.Stockflow AS OriginalStockFlow,
                                      db.StockBehavior,
                                      db2.StockBehavior AS OriginalStockBehavior,
                                      db.OriginWarehouse,
                                      db.DestinationWarehouse,
                                      db.TaxPointDate,
                                      db.DocumentTypeId,
                                      db.SerieId,
                                      db.Number
                               FROM
                                   DocumentsBodys AS db
                                       LEFT JOIN
                                   ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid
                                       INNER JOIN
                                   ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                                       LEFT JOIN
                                   DocumentsReferences AS dr ON isnd.DetailGuid = dr.OriginBodyGuid
                                       LEFT JOIN
                                   DocumentsReferences AS dr2 ON isnd.DetailGuid = dr2.DestinationBodyGuid AND dr2.OriginBodyGuid != '00000000-0000-0000-0000-000000000000'
                                       LEFT JOIN
                                   DocumentsBodys AS db2 ON dr2.OriginBodyGuid = db2.Guid
                               WHERE
                                   <<WHERE>>
                               GROUP BY db.DocumentTypeId, db.SerieId, db.Number, isn.Guid, isn.AttributeCode, isn.BatchGuid, db.OriginWarehouse, db.StockFlow, db2.Stockflow

                               UNION ALL 

                               SELECT 
                                   isn.*,
                                   isnd.SerialNumberGuid,
                                   db.Stockflow,
                                   NULL AS OriginalStockFlow,
                                   db.StockBehavior,
                                   NULL AS OriginalStockBehavior,
                                   db.OriginWarehouse,
                                   db.DestinationWarehouse,
                                   db.TaxPointDate,
                                   db.DocumentTypeId,
                                   db.SerieId,
                                   db.Number
                               FROM
                                   DocumentsBodys AS db
                                        LEFT JOIN
                                    ItemAttributeDetails AS IAD ON db.DocumentGuid = IAD.DocumentGuid AND db.Guid = IAD.DetailGuid
                                       INNER JOIN
                                   ItemSerialNumber AS isn ON db.ItemKeyId = isn.ItemKeyId AND IFNULL(IAD.AttributeCode, '') = IFNULL(isn.AttributeCode, '')
                                       LEFT JOIN
                                   ItemSerialNumberDetail AS isnd ON isn.Guid = isnd.SerialNumberGuid AND db.Guid = isnd.DetailGuid
                               WHERE
                                   <<WHERE2>>
                               GROUP BY db.DocumentTypeId , db.SerieId , db.Number , isn.Guid , isn.AttributeCode , isn.BatchGuid , db.OriginWarehouse , db.StockFlow

                               ORDER BY TaxPointDate , DocumentTypeId , SerieId , Number;";

                // The same line rules as the single-serial Get, without any identifier filter.
                string sqlWhere = @"db.itemKeyId = @p_itemKeyId
                                       AND BatchGuid = @p_batchGuid
                                       AND (((db.StockFlow = 1 OR db.StockFlow = 2 OR db.StockFlow = 3 OR NOT dr2.DestinationBodyGuid IS NULL)
                                       AND NOT isnd.SerialNumberGuid IS NULL) OR (db.StockFlow = 5)) ";

                // The same second-half rule: flow 5 lines without a link.
                string sqlWhere2 = @"db.itemKeyId = @p_itemKeyId 
                                        AND db.StockFlow = 5 
                                        AND isnd.SerialNumberGuid IS NULL ";

                if (!string.IsNullOrEmpty(attributeCode))
                {
                    // This fragment has no leading space and relies on sqlWhere ending with one.
                    sqlWhere += "AND isn.AttributeCode = @p_atributeCode ";
                    // The same reliance on a trailing space applies to sqlWhere2.
                    sqlWhere2 += "AND isn.AttributeCode = @p_atributeCode ";
                }

                // Fills the first half's placeholder.
                sqlStatement = sqlStatement.Replace("<<WHERE>>", sqlWhere);
                // Fills the second half's placeholder.
                sqlStatement = sqlStatement.Replace("<<WHERE2>>", sqlWhere2);
                                
                // The item key shared by both halves.
                arParms[0] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // Bound even when the attribute filter was not added.
                arParms[1] = this._currentDb.CreateParameter("@p_atributeCode", attributeCode);
                // The batch Guid for the first half.
                arParms[2] = this._currentDb.CreateParameter("@p_batchGuid", batchGuid);

                // Rows come back in date and document order for the replay.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // A null table leaves the list empty.
                if (dt != null)
                {
                    // Returns every key that survives the warehouse filter, totals of zero or
                    // below included.
                    lstItemSerialNumber = FillListItemSerialNumber(dt, warehouse);
                }              

                // Returns the replayed list.
                return (lstItemSerialNumber);


            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // Errors give an empty list, not an exception.
                return new List<ItemSerialNumber>();
            }
        }

        /// <summary>
        /// Replays the document rows, already sorted by tax point date, document type, series and
        /// number, to work out how many units of each serial number sit in each warehouse. Totals
        /// are kept per serial number and warehouse under the key "guid_warehouse". A row whose
        /// stock flow ends up as 1 adds a unit and a row with 2 or 3 removes one. A row with 5 sets
        /// the total to exactly 1 or 0. For example, rows with flows 1, 2, 1 for the same serial in
        /// warehouse 3 leave "guid_3" at 1.
        /// </summary>
        private List<ItemSerialNumber> FillListItemSerialNumber(DataTable dt, int warehouse)
        {
            // Stays empty when the table has no rows.
            var lstItemSerialNumber = new List<ItemSerialNumber>();
            // Holds one running entity per "guid_warehouse" key across all rows. Transfers can add
            // entries for destination warehouses as well.
            var dicItemSerialNumber = new Dictionary<string, ItemSerialNumber>();

            // Points at the entry for the current row's origin warehouse.
            ItemSerialNumber itemSerialNumber;

            // Declared outside the loop and reset at the start of each row.
            Guid guid = Guid.Empty;
            // Non-null only when the row carries a link to the serial.
            Guid? serialNumberGuid = null;

            // Stays 0 when the column is null, so such rows are keyed under warehouse 0.
            int originWarehouse = 0;
            // A value of 0 means the row is not treated as a transfer.
            int destinationWarehouse = 0;

            // Unlike the values reset in the loop, this one keeps the last value read from a
            // StockBehavior column.
            StockBehaviour orderStockBehavior = StockBehaviour.Available;
            // Reset to Available each row. Available means "no special origin behaviour".
            StockBehaviour originalOrderStockBehavior = StockBehaviour.Available;

            // -1 matches no case of either switch, so it means "no movement".
            int stockFlow = -1;
            // 0 means the row has no origin line.
            int originalStockFlow = 0;

            // Every per-row value is reset here so a null column cannot inherit the previous row's
            // value. orderStockBehavior is set only when StockBehavior is present.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Reset so a null Guid does not take the previous row's serial.
                guid = Guid.Empty;
                // Reset so flow 5 sets 0 unless this row has a link.
                serialNumberGuid = null;

                // Reset to -1, which means no movement.
                stockFlow = -1;

                // Reset to warehouse 0.
                originWarehouse = 0;
                // Reset so only rows with a destination count as transfers.
                destinationWarehouse = 0;

                // Reset to "no origin".
                originalStockFlow = 0;

                // Reset to the default behaviour.
                originalOrderStockBehavior = StockBehaviour.Available;

                // Takes the current row.
                var dr = dt.Rows[i];

                if (!dr.IsNull("Guid"))
                {
                    // Rows with a null Guid all share the Guid.Empty part of the key.
                    guid = new Guid(dr["Guid"].ToString());
                }

                if (!dr.IsNull("OriginWarehouse"))
                {
                    // Converting through the string form accepts any numeric column type.
                    originWarehouse = Convert.ToInt32(dr["OriginWarehouse"].ToString());
                }

                if (!dr.IsNull("DestinationWarehouse"))
                {
                    // A non-zero destination turns this row into a transfer, handled after the
                    // main switch.
                    destinationWarehouse = Convert.ToInt32(dr["DestinationWarehouse"].ToString());
                }

                // The key joins the serial Guid and the origin warehouse, so the same serial in
                // warehouses 1 and 3 gives two separate entries, "guid_1" and "guid_3".
                if (dicItemSerialNumber.ContainsKey(guid + "_" + originWarehouse))
                {
                    // Continues the running total for this serial and warehouse.
                    itemSerialNumber = dicItemSerialNumber[guid + "_" + originWarehouse];
                }
                else
                {
                    // The first row seen for a key supplies the identifiers and other fields.
                    // Later rows for that key only move AvailableQuantity.
                    itemSerialNumber = GetItemSerialNumber(dr);
                    // The entry is tied to the origin warehouse, which the warehouse filter at the
                    // end compares against.
                    itemSerialNumber.WarehouseId = originWarehouse;

                    // Registers the new entry under its key.
                    dicItemSerialNumber.Add(guid + "_" + originWarehouse, itemSerialNumber);
                }

                if (!dr.IsNull("SerialNumberGuid"))
                {
                    // Set only on rows from the first half of the union, where the serial link
                    // exists. Case 5 below relies on this.
                    serialNumberGuid = new Guid(dr["SerialNumberGuid"].ToString());
                }

                // When Stockflow is null, stockFlow stays at -1, which no case of the switch below
                // handles, so the row changes no quantity.
                if (!dr.IsNull("Stockflow"))
                {
                    // Converted through the string form, like the other numeric columns.
                    stockFlow = Convert.ToInt32(dr["Stockflow"].ToString());

                    if (!dr.IsNull("OriginalStockFlow"))
                    {
                        // The origin line's flow. It stays 0 when the line has no origin.
                        originalStockFlow = Convert.ToInt32(dr["OriginalStockFlow"].ToString());
                    }

                    if (!dr.IsNull("OriginalStockBehavior"))
                    {
                        // The origin line's behaviour. It stays Available when there is no origin.
                        originalOrderStockBehavior = (StockBehaviour)Convert.ToInt32(dr["OriginalStockBehavior"].ToString());
                    }

                    //devolução
                    if (stockFlow == 0)
                    {
                        // A line with stock flow 0 that comes from another line (a return) takes
                        // the opposite of the original flow: an original entry (1) becomes an exit
                        // (2), and an original exit becomes an entry.
                        if (originalStockFlow == 1)
                        {
                            // For example, flow 0 with original flow 1 becomes 2, so the row
                            // removes a unit.
                            stockFlow = 2;
                        }
                        else if (originalStockFlow == 2)
                        {
                            // Original flow 2 becomes 1, so the row adds a unit back.
                            stockFlow = 1;
                        }
                    }
                    else if (stockFlow == originalStockFlow && originalOrderStockBehavior != StockBehaviour.Order)
                    {
                        // A copy with the same flow as its origin does not move stock a second
                        // time: origin 2 with copy 2 becomes 0. Rows with no origin never reach
                        // this, since their originalStockFlow of 0 cannot equal a non-zero flow.
                        stockFlow = 0;
                    }

                    //se o documento original for uma guia de consignação, a documento de devolução será o oposto de stockflow
                    if (originalOrderStockBehavior == StockBehaviour.Consignment)
                    {
                        // This runs after the return step. A flow-0 line whose consignment origin
                        // had flow 1 becomes 2 above, then 1 here, and so adds a unit.
                        if (stockFlow == 1)
                        {
                            // An entry on a consignment origin counts as an exit.
                            stockFlow = 2;
                        }
                        else if (stockFlow == 2)
                        {
                            // An exit on a consignment origin counts as an entry.
                            stockFlow = 1;
                        }
                        else
                        {
                            // Any other flow, such as 3 or 5, becomes 0 under a consignment
                            // origin.
                            stockFlow = 0;
                        }
                    }
                }

                // StockBehavior is read whether or not Stockflow was present, and the adjustments
                // below run in this order. Moving them would change the final flow when more than
                // one condition holds.
                if (!dr.IsNull("StockBehavior"))
                {
                    // Overwrites the behaviour kept from earlier rows. Without this column, the
                    // last value read stays in force.
                    orderStockBehavior = (StockBehaviour)Convert.ToInt32(dr["StockBehavior"].ToString());

                    // 0 is used when the row has no document type.
                    var documentTypeId = 0;

                    if (!dr.IsNull("DocumentTypeId"))
                    {
                        // Unlike the Convert-based reads, Field<Int32> needs the column's stored
                        // type to be Int32, or it throws an InvalidCastException.
                        documentTypeId = dr.Field<Int32>("DocumentTypeId");
                    }

                    // The document type comes from the global configuration list. When the type id
                    // is unknown, documentType is null and the checks that need it are skipped.
                    var documentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == documentTypeId);

                    // A purchase document with consignment behaviour, whose origin is not a
                    // consignment, counts in the opposite direction: its entry is treated as an
                    // exit and its exit as an entry.
                    if (orderStockBehavior == StockBehaviour.Consignment && originalOrderStockBehavior != StockBehaviour.Consignment && (documentType != null && documentType.DocumentType == (int)EDocumentType.Purchase))
                    {
                        // The flip runs on the flow as already adjusted by the origin rules above.
                        if (stockFlow == 1)
                        {
                            // Entry becomes exit.
                            stockFlow = 2;
                        }
                        else if (stockFlow == 2)
                        {
                            // Exit becomes entry.
                            stockFlow = 1;
                        }
                    }

                    //se o documento de origem for uma guia de consignação, então não haverá movimento de stock para este documento
                    if (originalOrderStockBehavior == StockBehaviour.Consignment && orderStockBehavior == StockBehaviour.Available && documentType != null && documentType.InvoiceType != "GD")
                    {
                        // Setting 0 here cancels any flip from the origin rules, so such a line
                        // moves nothing.
                        stockFlow = 0;
                    }

                    //se o stockbehavior for de venda ou cliente, atribui o consignment
                    if (originalOrderStockBehavior == StockBehaviour.Consignment)
                    {
                        // After this, a line whose own behaviour was something else, such as
                        // Order, still counts in the switch below because its origin is a
                        // consignment.
                        orderStockBehavior = StockBehaviour.Consignment;
                    }
                }

                // Only Available and Consignment behaviours change the count. Flows 0 and 4 never
                // do. Flow 5 overwrites the total: 1 when the row is linked to the serial number,
                // 0 when the row came from the second half of the union with no link.
                switch (stockFlow)
                {
                    // Flow 0 changes nothing.
                    case 0:
                        break;
                    // An entry adds a unit.
                    case 1:
                        // Other behaviours, such as Order, leave the total unchanged even when the
                        // flow is a movement.
                        if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                        {
                            // Adds one unit to this serial's count in its origin warehouse.
                            itemSerialNumber.AvailableQuantity++;
                        }
                        // End of the entry case.
                        break;
                    // Flows 2 and 3 are both exits.
                    case 2:
                    case 3:
                        // The same behaviour filter as for entries.
                        if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                        {
                            // A total can go negative when exits come before entries in the sorted
                            // rows.
                            itemSerialNumber.AvailableQuantity--;
                        }
                        // End of the exit case.
                        break;
                    // Flow 4 changes nothing.
                    case 4:
                        // End of the flow 4 case.
                        break;
                    // Flow 5 replaces the total instead of adding to it.
                    case 5:
                        // True only for first-half rows, which carry the serial link.
                        if (serialNumberGuid.HasValue)
                        {
                            // Sets the total to 1 whatever came before, so later rows count from
                            // there.
                            itemSerialNumber.AvailableQuantity = 1;
                        }
                        else
                        {
                            // A flow 5 line without this serial sets its total to 0.
                            itemSerialNumber.AvailableQuantity = 0;
                        }
                        // End of the flow 5 case.
                        break;
                }

                //transferência, verificar saída no destino
                if (destinationWarehouse != 0)
                {
                    // This placeholder is replaced on both branches below.
                    ItemSerialNumber itemSerialNumberD = new ItemSerialNumber();

                    // The destination entry uses the same "guid_warehouse" key form, with the
                    // destination warehouse.
                    if (dicItemSerialNumber.ContainsKey(guid + "_" + destinationWarehouse))
                    {
                        // Continues the existing destination total.
                        itemSerialNumberD = dicItemSerialNumber[guid + "_" + destinationWarehouse];
                    }
                    else
                    {
                        // A destination entry seen for the first time copies the serial's fields
                        // but starts from 0, so only mirrored movements count toward it.
                        itemSerialNumberD = itemSerialNumber.Clone();
                        // Clears the quantity that Clone copied from the origin entry.
                        itemSerialNumberD.AvailableQuantity = 0;
                        // Ties the clone to the destination warehouse.
                        itemSerialNumberD.WarehouseId = destinationWarehouse;
                        // Registers the destination entry so later rows find it.
                        dicItemSerialNumber.Add(guid + "_" + destinationWarehouse, itemSerialNumberD);
                    }


                    // The mirror ignores behaviour codes other than Available and Consignment in
                    // the same way. For example, flow 2 from warehouse 1 to 4 gives "guid_1" -1
                    // and "guid_4" +1.
                    switch (stockFlow)
                    {
                        // Flow 0 does not touch the destination.
                        case 0:
                            break;
                        // An entry at the origin is an exit at the destination.
                        case 1:
                            if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                            {
                                // Removes a unit from the destination.
                                itemSerialNumberD.AvailableQuantity--;
                            }
                            break;
                        // Exits at the origin are entries at the destination.
                        case 2:
                        case 3:
                            // Uses the same behaviour filter as the origin side.
                            if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                            {
                                // Adds a unit at the destination.
                                itemSerialNumberD.AvailableQuantity++;
                            }

                            // End of the mirrored exit case.
                            break;
                        // Flow 4 is not mirrored.
                        case 4:
                            // End of the flow 4 case. Flow 5 has no case here, so it never changes
                            // a destination total.
                            break;
                    }

                }
            }


            // Totals of zero or below are still returned here, unlike in
            // GetAllItemSerialNumberStock.
            if (dicItemSerialNumber.Count > 0)
            {
                // Copies out every entry, destination entries included, before any filtering.
                lstItemSerialNumber = dicItemSerialNumber.Values.ToList();
            }

            // Filtering is skipped when nothing was built.
            if (lstItemSerialNumber.Count > 0)
            {
                // A warehouse of 0 or below, including -1, returns the serials of every warehouse.
                if (warehouse != -1 && warehouse > 0)
                {
                    // Keeps only entries whose WarehouseId equals the requested warehouse.
                    lstItemSerialNumber = lstItemSerialNumber.Where(x => x.WarehouseId == warehouse).ToList();
                }
            }

            // Returns the entries, filtered or not.
            return lstItemSerialNumber;

        }

        /// <summary>
        /// Serials recorded on one origin line, each counted as available unless another line
        /// already references it from that origin.
        /// </summary>
        public List<ItemSerialNumber> GetAllReferences(string itemKeyId, int warehouse, Guid originBodyGuid)
        {
            // Any error is logged and turned into an empty list.
            try
            {
                // Stays empty when no table is returned.
                List<ItemSerialNumber> lstItemSerialNumber = new List<ItemSerialNumber>();
                // Only the item and the origin line are bound.
                DbParameter[] arParms = new DbParameter[2];
                
                // The inner joins keep only lines that have serial links. Because db.Guid must
                // equal the origin line, every row belongs to that one line.
                string sqlStatement = @"SELECT isn.*,
                                      db.OriginWarehouse
                               FROM
                                   DocumentsBodys AS db
                                       INNER JOIN
                                   ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid
                                       INNER JOIN
                                   ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                               WHERE
                                   db.itemKeyId = @p_itemKeyId
                                   AND db.Guid = @p_originBodyGuid
                               ORDER BY db.TaxPointDate, db.DocumentTypeId, db.SerieId, db.Number;";        
                        
                // The item key filter.
                arParms[0] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // The origin line filter.
                arParms[1] = this._currentDb.CreateParameter("@p_originBodyGuid", originBodyGuid);

                // Loads the origin line's serial rows.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // A null table leaves the list empty.
                if (dt != null)
                {
                    // The count for each serial is worked out per row, with one reference lookup
                    // per row.
                    lstItemSerialNumber = FillListItemSerialNumberReference(dt, originBodyGuid, warehouse);
                }

                // Returns the counted list.
                return (lstItemSerialNumber);


            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // Errors give an empty list.
                return new List<ItemSerialNumber>();
            }
        }

        /// <summary>
        /// Same as GetAllReferences, but narrowed to one identifier. It returns the first match, or
        /// null.
        /// </summary>
        public ItemSerialNumber GetReference(string keyid, int identifier, string itemKeyId, int warehouse, Guid originBodyGuid)
        {
            // Three parameters are bound. There is no attribute filter in this lookup.
            DbParameter[] arParms = new DbParameter[3];

            // The same origin-line query as GetAllReferences, with a placeholder for the
            // identifier filter.
            string sqlStatement = @"SELECT isn.*,
                                  db.OriginWarehouse
                           FROM
                               DocumentsBodys AS db
                                   INNER JOIN
                               ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid
                                   INNER JOIN
                               ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                           WHERE
                               <<WHERE>>
                           ORDER BY db.TaxPointDate, db.DocumentTypeId, db.SerieId, db.Number;";

            // Item and origin line are always required.
            string sqlWhere = @"db.itemKeyId = @p_itemKeyId
                                   AND db.Guid = @p_originBodyGuid ";

            if (identifier == 1)
            {
                // Matches on the first identifier.
                sqlWhere += " AND isn.Identifier1 = @p_keyId";
            }
            else if (identifier == 2)
            {
                // Matches on the second identifier.
                sqlWhere += " AND isn.Identifier2 = @p_keyId";
            }
            else if (identifier == 3)
            {
                // Matches on the third identifier. Any other identifier value leaves every serial
                // of the line eligible.
                sqlWhere += " AND isn.Identifier3 = @p_keyId";
            }

            // Only a fixed fragment is spliced. The key value stays a parameter.
            sqlStatement = sqlStatement.Replace("<<WHERE>>", sqlWhere);

            // Errors are logged and rethrown below.
            try
            {
                // The searched identifier value.
                arParms[0] = this._currentDb.CreateParameter("@p_keyId", keyid);
                // The item key filter.
                arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // The origin line filter.
                arParms[2] = this._currentDb.CreateParameter("@p_originBodyGuid", originBodyGuid);

                // Loads the matching rows.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // Stays empty when the table is null, which makes the result null.
                var lstItemSerialNumber = new List<ItemSerialNumber>();

                if (dt != null)
                {
                    // The same counting as GetAllReferences, including the warehouse filter.
                    lstItemSerialNumber = FillListItemSerialNumberReference(dt, originBodyGuid, warehouse);
                }

                // The first entry is returned even when its AvailableQuantity has dropped to 0.
                return lstItemSerialNumber.Count > 0 ? lstItemSerialNumber[0] : null;


            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows, unlike GetAllReferences, which returns an empty list.
                throw ex;
            }
        }

        /// <summary>
        /// Each row adds one unit, then takes it back when the serial is already on a line
        /// referencing originBodyGuid. For example, two rows for one serial, one of them already
        /// referenced, give 2 - 1 = 1.
        /// </summary>
        private List<ItemSerialNumber> FillListItemSerialNumberReference(DataTable dt, Guid originBodyGuid, int warehouse)
        {
            // Stays empty when no rows are read.
            var lstItemSerialNumber = new List<ItemSerialNumber>();
            // Keyed by "guid_warehouse", as in FillListItemSerialNumber.
            var dicItemSerialNumber = new Dictionary<string, ItemSerialNumber>();

            // The entry the current row adds to.
            ItemSerialNumber itemSerialNumber;
            // Reset at the start of each row.
            Guid guid = Guid.Empty;

            // Stays 0 when the column is null.
            int originWarehouse = 0;

            // Each row of the origin line is counted once.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Reset so a null Guid does not take the previous row's serial.
                guid = Guid.Empty;
                // Reset so a null warehouse is keyed as 0.
                originWarehouse = 0;
                
                // Takes the current row.
                var dr = dt.Rows[i];

                if (!dr.IsNull("Guid"))
                {
                    // The serial's Guid, which forms the first part of the key.
                    guid = new Guid(dr["Guid"].ToString());
                }

                if (!dr.IsNull("OriginWarehouse"))
                {
                    // The warehouse, which forms the second part of the key.
                    originWarehouse = Convert.ToInt32(dr["OriginWarehouse"].ToString());
                }

                if (dicItemSerialNumber.ContainsKey(guid + "_" + originWarehouse))
                {
                    // Continues the existing count for this key.
                    itemSerialNumber = dicItemSerialNumber[guid + "_" + originWarehouse];
                }
                else
                {
                    // No null check follows, so a row without an ItemKeyId reaches the WarehouseId
                    // assignment with a null entity.
                    itemSerialNumber = GetItemSerialNumber(dr);
                    // Ties the new entry to the row's origin warehouse.
                    itemSerialNumber.WarehouseId = originWarehouse;

                    // Registers the new entry.
                    dicItemSerialNumber.Add(guid + "_" + originWarehouse, itemSerialNumber);
                }

                // Every row adds one unit first.
                itemSerialNumber.AvailableQuantity++;

                // One query per row. Its answer depends only on the serial and the origin line,
                // not on the row.
                if(ExistReference(itemSerialNumber.Guid, originBodyGuid))
                {
                    // Takes back the unit added above, so a serial already referenced from this
                    // origin nets 0 for that row.
                    itemSerialNumber.AvailableQuantity--;
                }
            }


            // Copies out every entry.
            if (dicItemSerialNumber.Count > 0)
            {
                // The list of counted entries.
                lstItemSerialNumber = dicItemSerialNumber.Values.ToList();
            }

            // Filtering is skipped on an empty list.
            if (lstItemSerialNumber.Count > 0)
            {
                // As in FillListItemSerialNumber, any warehouse of 0 or below keeps every
                // warehouse.
                if (warehouse != -1 && warehouse > 0)
                {
                    // Keeps only entries for the requested warehouse.
                    lstItemSerialNumber = lstItemSerialNumber.Where(x => x.WarehouseId == warehouse).ToList();
                }
            }

            // Returns the entries, filtered or not.
            return lstItemSerialNumber;

        }

        /// <summary>
        /// Counts detail rows of this serial on lines that reference originBodyGuid as their
        /// origin. A query error counts as "not referenced".
        /// </summary>
        private bool ExistReference(Guid serialNumberGuid, Guid originBodyGuid)
        {
            // Stays 0 when the count column is null.
            var count = 0;

            // Counts links of this serial on any line listed as a destination of the origin line.
            // The origin line's own links are not counted unless it is also listed as its own
            // destination.
            string sqlStatement = @"SELECT COUNT(*) AS CountSN
                           FROM
                               DocumentsBodys AS db
                                   INNER JOIN
                               ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid
                           WHERE
                               isnd.SerialNumberGuid = @p_serialNumberGuid
                               AND db.GUID IN 
                                             (SELECT 
                                                 DestinationBodyGuid
                                              FROM
                                                 documentsreferences
                                              WHERE
                                                 OriginBodyGuid = @originBodyGuid)";

            // Errors are logged and reported as false.
            try
            {                                
                // The two parameter names must match the SQL, including the one without the p_
                // prefix.
                DbParameter[] arParms = new DbParameter[2];
                // The serial to look for.
                arParms[0] = this._currentDb.CreateParameter("@p_serialNumberGuid", serialNumberGuid);
                // This name has no p_ prefix and must stay in step with @originBodyGuid in the
                // SQL.
                arParms[1] = this._currentDb.CreateParameter("@originBodyGuid", originBodyGuid);

                // COUNT(*) always yields one row, so a null row means the read returned nothing.
                var dr = this._currentDb.GetDataRow(sqlStatement, arParms);

                // Only a returned row is inspected.
                if (dr != null)
                {
                    // A null count is left at 0.
                    if (!dr.IsNull("CountSN"))
                    {
                        // Converted through the string form.
                        count = Convert.ToInt32(dr["CountSN"].ToString());
                    }

                    // Any count above 0 means the serial is already referenced.
                    if (count > 0)
                    {
                        // The serial is referenced.
                        return true;
                    }

                    // A count of 0 means not referenced.
                    return false;
                }
                else
                {
                    // No row is treated as not referenced.
                    return false;
                }


            }
            catch (Exception ex)
            {
                // The error is logged before false is returned.
                Log.Write(ex);
                // An error counts the serial as not referenced, so the caller leaves it available.
                return false;
            }
        }

        /// <summary>
        /// Tells whether a value already exists for the serial number type. With isGlobal, it
        /// checks across all items and attribute codes. Otherwise it checks only the given item and
        /// attribute code, and a null attribute code is compared as an empty one.
        /// </summary>
        public bool VerifyIfExist(string value, int identifier, string itemKeyId, int typeId, string attributeCode, bool isGlobal)
        {
            // Holds the single count row.
            DataRow dr;
            // Stays 0 when the count column is null.
            var count = 0;

            // The type filter is always applied, so the same value under another serial number
            // type never counts as a duplicate.
            string sqlStatement = @"SELECT
                               COUNT(Guid) AS Count
                           FROM
                               ItemSerialNumber
                           WHERE
                                SerialNumberType = @p_serialNumberTypeId
                               <<WHERE>>
                                ";

            // Starts empty. With an identifier outside 1 to 3 and isGlobal true, the query counts
            // every serial of the type.
            var sqlWhere = "";

            if (identifier == 1)
            {
                // Checks the value against the first identifier.
                sqlWhere += " AND Identifier1 = @p_value";
            }
            else if (identifier == 2)
            {
                // Checks the value against the second identifier.
                sqlWhere += " AND Identifier2 = @p_value";
            }
            else if (identifier == 3)
            {
                // Checks the value against the third identifier.
                sqlWhere += " AND Identifier3 = @p_value";
            }

            // Only the non-global check restricts the count to one item and attribute code.
            if(!isGlobal)
            {
                // The column side maps NULL to '' with ifnull, and the parameter side maps null to
                // "" below, so null and empty attribute codes match each other.
                sqlWhere += " AND ItemKeyId = @p_itemKeyId AND ifnull(AttributeCode,'') = @p_attributeCode";
            }

            // Only fixed text is spliced. The value, item and attribute stay parameters.
            sqlStatement = sqlStatement.Replace("<<WHERE>>", sqlWhere);

            // Errors are logged and rethrown below.
            try
            {
                // All four values are bound whether or not the WHERE clause uses them.
                DbParameter[] arParms = new DbParameter[4];
                // The value to look for.
                arParms[0] = this._currentDb.CreateParameter("@p_value", value);
                // Used only when the check is not global.
                arParms[1] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // The serial number type the value belongs to.
                arParms[2] = this._currentDb.CreateParameter("@p_serialNumberTypeId", typeId);
                // Null becomes "" to line up with the ifnull on the column side.
                arParms[3] = this._currentDb.CreateParameter("@p_attributeCode", attributeCode==null?"":attributeCode);

                // COUNT returns one row.
                dr = this._currentDb.GetDataRow(sqlStatement, arParms);

                // A null row is treated as no match.
                if (dr != null)
                {
                    // A null count stays 0.
                    if (!dr.IsNull("Count"))
                    {
                        // Converted through the string form.
                        count = Convert.ToInt32(dr["Count"].ToString());
                    }

                    // Any count above 0 means the value is taken.
                    if (count > 0)
                    {
                        // The value already exists.
                        return true;
                    }

                    // A count of 0 means the value is free.
                    return false;
                }
                else
                {
                    // No row is treated as no match.
                    return false;
                }


            }
            catch (Exception ex)
            {
                // The error is logged before it is thrown again.
                Log.Write(ex);
                // Rethrows, so a failed check is never read as "not existing".
                throw ex;
            }

        }

        /// <summary>
        /// The base SELECT shared by Get(Guid), GetAll() and the five-argument Get. Its columns are
        /// the ones GetItemSerialNumber reads.
        /// </summary>
        private string GetSelect()
        {
            // The same eight columns that Insert writes.
            string sqlStatement = @"SELECT Guid, ItemKeyId, Identifier1, Identifier2, Identifier3, SerialNumberType, AttributeCode, BatchGuid FROM ItemSerialNumber";

            // Returns the base SELECT.
            return sqlStatement;
        }

        /// <summary>
        /// Reads serial rows directly, without computing stock. The attribute parameter is always
        /// passed but used only when the attribute code is not empty.
        /// </summary>
        public List<ItemSerialNumber> GetAllOffline(string itemKeyId, string attributeCode, Guid batchGuid)
        {
            // Any error is logged and turned into an empty list.
            try
            {
                // Stays empty when no table is returned.
                List<ItemSerialNumber> lstItemSerialNumber = new List<ItemSerialNumber>();
                // Three slots, one of them for the optional attribute filter.
                DbParameter[] arParms = new DbParameter[3];

                // The statement ends with a space, so the attribute fragment below can be appended
                // without a leading one.
                string sqlStatement = @"SELECT Guid, 
                                      ItemKeyId, 
                                      Identifier1, 
                                      Identifier2, 
                                      Identifier3, 
                                      SerialNumberType, 
                                      AttributeCode, 
                                      BatchGuid 
                               FROM ItemSerialNumber
                               WHERE ItemKeyId = @p_itemKeyId AND
                                     BatchGuid = @p_batchGuid ";

                // The item key filter.
                arParms[0] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                // Bound before it is known whether the filter uses it.
                arParms[1] = this._currentDb.CreateParameter("@p_atributeCode", attributeCode);
                // The batch filter.
                arParms[2] = this._currentDb.CreateParameter("@p_batchGuid", batchGuid);

                if (!string.IsNullOrEmpty(attributeCode))
                {
                    // Appended only when an attribute code was given.
                    sqlStatement += "AND AttributeCode = @p_atributeCode ";
                }

                // Loads the matching serial rows.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // A null table leaves the list empty.
                if (dt != null)
                {
                    // Rows are mapped in table order.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        // Takes the current row.
                        var dr = dt.Rows[i];

                        // Each row is mapped through the shared mapper, including the MySQL
                        // extension fill.
                        var itemSerialNumber = GetItemSerialNumber(dr);

                        // Whatever the mapper returns is added to the list.
                        lstItemSerialNumber.Add(itemSerialNumber);
                    }
                }

                // Returns the mapped list.
                return (lstItemSerialNumber);


            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // Errors give an empty list.
                return new List<ItemSerialNumber>();
            }
        }


        /// <summary>
        /// Maps a row to an entity. A null ItemKeyId returns null, and callers rely on that to skip
        /// rows. A SerialNumberType id missing from the global dictionary leaves the type unset.
        /// </summary>
        public ItemSerialNumber GetItemSerialNumber(DataRow dr)
        {
            // Starts from a fresh entity, so fields whose columns are null keep the entity's
            // defaults.
            ItemSerialNumber itemSerialNumber = new ItemSerialNumber();
            // Marks the entity as loaded rather than new.
            itemSerialNumber.IsNew = false;

            // Stays 0 when the type column is null.
            int serialNumberTypeId = 0;

            if (!dr.IsNull("Guid"))
            {
                // The Guid constructor throws a FormatException when the column text is not a
                // Guid.
                itemSerialNumber.Guid = new Guid(dr["Guid"].ToString());
            }

            if (!dr.IsNull("ItemKeyId"))
            {
                // Every row passed in must have an ItemKeyId column, or IsNull throws.
                itemSerialNumber.ItemKeyId = dr["ItemKeyId"].ToString();
            }
            else
            {
                // Returns before any other column is read, so a row without an item key needs no
                // other columns.
                return null;
            }

            if (!dr.IsNull("Identifier1"))
            {
                // The first identifier, as text.
                itemSerialNumber.Identifier1 = dr["Identifier1"].ToString();
            }
            if (!dr.IsNull("Identifier2"))
            {
                // The second identifier, as text.
                itemSerialNumber.Identifier2 = dr["Identifier2"].ToString();
            }
            if (!dr.IsNull("Identifier3"))
            {
                // The third identifier, as text.
                itemSerialNumber.Identifier3 = dr["Identifier3"].ToString();
            }

            if (!dr.IsNull("SerialNumberType"))
            {
                // The type column is converted through its string form before the dictionary
                // lookup.
                serialNumberTypeId = Convert.ToInt32(dr["SerialNumberType"].ToString());

                if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberTypeId))
                {
                    // The entity takes the shared type object from
                    // GlobalVars.GlobalSerialNumberTypes.
                    itemSerialNumber.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberTypeId];
                }
            }

            if (!dr.IsNull("AttributeCode"))
            {
                // The attribute code, as text.
                itemSerialNumber.AttributeCode = dr["AttributeCode"].ToString();
            }

            if (!dr.IsNull("BatchGuid"))
            {
                // Parsed like Guid, so text that is not a Guid throws.
                itemSerialNumber.BatchGuid = new Guid(dr["BatchGuid"].ToString());
            }

            // Marks the entity as loaded again.
            itemSerialNumber.IsNew = false;

            // On MySQL, extension fields are loaded after the base columns.
            if(this._currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                // The entity is passed by ref, so the returned reference is whatever the variable
                // holds once Fill returns.
                new ExtendableObjectDataProvider<ItemSerialNumber>(this._currentDb).Fill(ref itemSerialNumber);
            }

            // Returns the mapped entity.
            return itemSerialNumber;
        }

        /// <summary>
        /// Builds the stock per serial number and warehouse with the same replay rules as
        /// FillListItemSerialNumber. It also carries the batch key and type and the warehouse
        /// description. An empty item key returns an empty list without querying.
        /// </summary>
        public List<ItemSerialNumberStock> GetAllItemSerialNumberStock(string itemKeyId)
        {
            // An empty or null key returns before any query is built.
            if (string.IsNullOrEmpty(itemKeyId))
            {
                // No item key means nothing to look up.
                return new List<ItemSerialNumberStock>();
            }

            // Any error inside is logged and turned into an empty list.
            try
            {
                // Stays empty when the table is null or every total ends at zero.
                var lstItemSerialNumberStock = new List<ItemSerialNumberStock>();
                // One running entry per "guid_warehouse" key, as in FillListItemSerialNumber.
                Dictionary<string, ItemSerialNumberStock> lstItemSerialNumberStockDic = new Dictionary<string, ItemSerialNumberStock>();
                // The item key is the only parameter. There is no batch or attribute filter, so
                // every serial of the item is counted.
                DbParameter[] arParms = new DbParameter[1];

                // The same two-half union as the serial queries, with ItemBatch joined in each
                // half for the batch key and type. The second half again carries only flow 5 lines
                // with no serial link.
                string sqlStatement = @"SELECT isn.*,
                                      ib.KeyId AS BatchKeyId,
                                      ib.BatchTypeId AS BatchTypeId,
                                      isnd.SerialNumberGuid, 
                                      db.Stockflow,
                                      db2.Stockflow AS OriginalStockFlow,
                                      db.StockBehavior,
                                      db2.StockBehavior AS OriginalStockBehavior,
                                      db.OriginWarehouse,
                                      db.DestinationWarehouse,
                                      db.TaxPointDate,
                                      db.DocumentTypeId,
                                      db.SerieId,
                                      db.Number
                               FROM
                                   DocumentsBodys AS db
                                       LEFT JOIN
                                   ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid
					                                   INNER JOIN
					                                   ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                                       LEFT JOIN
                                   ItemBatch AS ib ON isn.BatchGuid = ib.Guid
                                       LEFT JOIN
                                   DocumentsReferences AS dr ON isnd.DetailGuid = dr.OriginBodyGuid
                                       LEFT JOIN
                                   DocumentsReferences AS dr2 ON isnd.DetailGuid = dr2.DestinationBodyGuid AND dr2.OriginBodyGuid != '00000000-0000-0000-0000-000000000000'
                                       LEFT JOIN
                                   DocumentsBodys AS db2 ON dr2.OriginBodyGuid = db2.Guid
                               WHERE
                                   db.itemKeyId = @p_itemKeyId
                                   AND (((db.StockFlow = 1 OR db.StockFlow = 2 OR db.StockFlow = 3 OR NOT dr2.DestinationBodyGuid IS NULL)
                                   AND NOT isnd.SerialNumberGuid IS NULL) OR (db.StockFlow = 5))
                               GROUP BY db.DocumentTypeId, db.SerieId, db.Number, isn.Guid, isn.AttributeCode, isn.BatchGuid, db.OriginWarehouse, db.StockFlow, db2.Stockflow
                               
                               UNION ALL 

                               SELECT 
                                   isn.*,
                                   ib.KeyId AS BatchKeyId,
                                   ib.BatchTypeId AS BatchTypeId,
                                   isnd.SerialNumberGuid,
                                   db.Stockflow,
                                   NULL AS OriginalStockFlow,
                                   db.StockBehavior,
                                   NULL AS OriginalStockBehavior,
                                   db.OriginWarehouse,
                                   db.DestinationWarehouse,
                                   db.TaxPointDate,
                                   db.DocumentTypeId,
                                   db.SerieId,
                                   db.Number
                               FROM
                                   DocumentsBodys AS db
                                        LEFT JOIN
                                   ItemAttributeDetails AS IAD ON db.DocumentGuid = IAD.DocumentGuid AND db.Guid = IAD.DetailGuid
                                       INNER JOIN
                                   ItemSerialNumber AS isn ON db.ItemKeyId = isn.ItemKeyId AND IFNULL(IAD.AttributeCode, '') = IFNULL(isn.AttributeCode, '')
                                       LEFT JOIN
                                   ItemSerialNumberDetail AS isnd ON isn.Guid = isnd.SerialNumberGuid AND db.Guid = isnd.DetailGuid
                                       LEFT JOIN
                                   ItemBatch AS ib ON isn.BatchGuid = ib.Guid
                               WHERE
                                   db.itemKeyId = @p_itemKeyId AND db.StockFlow = 5 AND isnd.SerialNumberGuid IS NULL
                               GROUP BY db.DocumentTypeId , db.SerieId , db.Number , isn.Guid , isn.AttributeCode , isn.BatchGuid , db.OriginWarehouse , db.StockFlow

                               ORDER BY TaxPointDate , DocumentTypeId , SerieId , Number;";

                // The item key used by both halves.
                arParms[0] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);

                // Rows come back sorted by date and document for the replay.
                var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

                // A null table skips the replay and leaves the list empty.
                if (dt != null)
                {

                    // Replaced on every row by either a new entry or the existing one for its key.
                    var itemSerialNumberStock = new ItemSerialNumberStock();
                    // Replaced whenever a row is a transfer.
                    var itemSerialNumberStockDestination = new ItemSerialNumberStock();

                    // Reset each row. Only read when a new key is created.
                    int serialNumberTypeId = 0;

                    // Reset each row. Forms the first part of the key.
                    Guid guid = Guid.Empty;
                    // Non-null only on first-half rows, which carry a serial link.
                    Guid? serialNumberGuid = null;

                    // Stays 0 when the column is null.
                    int originWarehouse = 0;
                    // 0 means the row is not a transfer.
                    int destinationWarehouse = 0;

                    // Like FillListItemSerialNumber, keeps the last value read from a
                    // StockBehavior column.
                    StockBehaviour orderStockBehavior = StockBehaviour.Available;
                    // Reset to Available each row.
                    StockBehaviour originalOrderStockBehavior = StockBehaviour.Available;

                    // -1 means no movement.
                    int stockFlow = -1;
                    // 0 means the row has no origin line.
                    int originalStockFlow = 0;

                    // The rules in this loop must stay in step with FillListItemSerialNumber so
                    // that both give the same quantities for the same rows.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // A fresh entry is made for each row, but it is used only when the key
                        // below is new.
                        itemSerialNumberStock = new ItemSerialNumberStock();

                        // Reset to 0 for each row.
                        serialNumberTypeId = 0;

                        // Reset so a null Guid does not take the previous serial.
                        guid = Guid.Empty;
                        // Reset so flow 5 sets 0 unless this row has a link.
                        serialNumberGuid = null;

                        // Reset to no movement.
                        stockFlow = -1;

                        // Reset to warehouse 0.
                        originWarehouse = 0;
                        // Reset so only rows with a destination count as transfers.
                        destinationWarehouse = 0;

                        // Reset to no origin.
                        originalStockFlow = 0;

                        // Reset to the default behaviour.
                        originalOrderStockBehavior = StockBehaviour.Available;

                        // Takes the current row.
                        var dr = dt.Rows[i];

                        if (!dr.IsNull("Guid"))
                        {
                            // The serial's Guid, which forms the key.
                            guid = new Guid(dr["Guid"].ToString());
                        }

                        if (!dr.IsNull("OriginWarehouse"))
                        {
                            // The warehouse, which forms the other half of the key.
                            originWarehouse = Convert.ToInt32(dr["OriginWarehouse"].ToString());
                        }

                        if (!dr.IsNull("DestinationWarehouse"))
                        {
                            // A non-zero destination triggers the mirrored movement below.
                            destinationWarehouse = Convert.ToInt32(dr["DestinationWarehouse"].ToString());
                        }


                        // The "guid_warehouse" key works as it does in FillListItemSerialNumber.
                        // Descriptive fields are filled only when the key is first created.
                        if (lstItemSerialNumberStockDic.ContainsKey(guid + "_" + originWarehouse))
                        {
                            // Continues the existing total for this serial and warehouse.
                            itemSerialNumberStock = lstItemSerialNumberStockDic[guid + "_" + originWarehouse];
                        }
                        else
                        {
                            if (!dr.IsNull("ItemKeyId"))
                            {
                                // Unlike GetItemSerialNumber, a null ItemKeyId does not skip the
                                // row here. The field just stays unset.
                                itemSerialNumberStock.ItemKeyId = dr["ItemKeyId"].ToString();
                            }

                            // The entry belongs to the origin warehouse.
                            itemSerialNumberStock.WarehouseId = originWarehouse;

                            // A warehouse id missing from the global list leaves
                            // WarehouseDescription unset; no error is raised.
                            var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemSerialNumberStock.WarehouseId);
                            
                            if(warehouse != null)
                            {
                                // The description is copied once, when the entry is created.
                                itemSerialNumberStock.WarehouseDescription = warehouse.Description;
                            }

                            if (!dr.IsNull("Identifier1"))
                            {
                                // The first identifier.
                                itemSerialNumberStock.Identifier1 = dr["Identifier1"].ToString();
                            }
                            if (!dr.IsNull("Identifier2"))
                            {
                                // The second identifier.
                                itemSerialNumberStock.Identifier2 = dr["Identifier2"].ToString();
                            }
                            if (!dr.IsNull("Identifier3"))
                            {
                                // The third identifier.
                                itemSerialNumberStock.Identifier3 = dr["Identifier3"].ToString();
                            }

                            if (!dr.IsNull("SerialNumberType"))
                            {
                                // Converted through the string form before the dictionary lookup.
                                serialNumberTypeId = Convert.ToInt32(dr["SerialNumberType"].ToString());

                                if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberTypeId))
                                {
                                    // Uses the shared type object from the global dictionary.
                                    itemSerialNumberStock.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberTypeId];
                                }
                            }

                            if (!dr.IsNull("AttributeCode"))
                            {
                                // The attribute code.
                                itemSerialNumberStock.AttributeCode = dr["AttributeCode"].ToString();
                            }

                            if (!dr.IsNull("BatchGuid"))
                            {
                                // Parsed as a Guid. Text that is not a Guid throws.
                                itemSerialNumberStock.BatchGuid = new Guid(dr["BatchGuid"].ToString());
                            }

                            if (!dr.IsNull("BatchKeyId"))
                            {
                                // Null when the serial has no matching ItemBatch row, since that
                                // table is LEFT JOINed.
                                itemSerialNumberStock.BatchKeyId = dr["BatchKeyId"].ToString();
                            }

                            if (!dr.IsNull("BatchTypeId"))
                            {
                                // Converted through the string form.
                                itemSerialNumberStock.BatchTypeId = Convert.ToInt32(dr["BatchTypeId"].ToString());
                            }

                            // Registers the new entry under its key.
                            lstItemSerialNumberStockDic.Add(guid + "_" + originWarehouse, itemSerialNumberStock);
                        }

                        if (!dr.IsNull("SerialNumberGuid"))
                        {
                            // Set only on first-half rows, which have a serial link.
                            serialNumberGuid = new Guid(dr["SerialNumberGuid"].ToString());
                        }

                        if (!dr.IsNull("Stockflow"))
                        {
                            // The row's own flow, before the origin rules adjust it.
                            stockFlow = Convert.ToInt32(dr["Stockflow"].ToString());

                            if (!dr.IsNull("OriginalStockFlow"))
                            {
                                // The origin line's flow. It stays 0 without an origin.
                                originalStockFlow = Convert.ToInt32(dr["OriginalStockFlow"].ToString());
                            }

                            if (!dr.IsNull("OriginalStockBehavior"))
                            {
                                // The origin line's behaviour.
                                originalOrderStockBehavior = (StockBehaviour)Convert.ToInt32(dr["OriginalStockBehavior"].ToString());
                            }

                            //devolução
                            if (stockFlow == 0)
                            {
                                // As in FillListItemSerialNumber, a return takes the opposite of
                                // its origin's flow.
                                if (originalStockFlow == 1)
                                {
                                    // An original entry returned counts as an exit.
                                    stockFlow = 2;
                                }
                                else if (originalStockFlow == 2)
                                {
                                    // An original exit returned counts as an entry.
                                    stockFlow = 1;
                                }
                            }
                            else if (stockFlow == originalStockFlow && originalOrderStockBehavior != StockBehaviour.Order)
                            {
                                // A copy with the same flow as its origin moves nothing.
                                stockFlow = 0;
                            }

                            //se o documento original for uma guia de consignação, a documento de devolução será o oposto de stockflow
                            if (originalOrderStockBehavior == StockBehaviour.Consignment)
                            {
                                // Flips the flow when the origin is a consignment.
                                if (stockFlow == 1)
                                {
                                    // Entry becomes exit.
                                    stockFlow = 2;
                                }
                                else if (stockFlow == 2)
                                {
                                    // Exit becomes entry.
                                    stockFlow = 1;
                                }
                                else
                                {
                                    // Any other flow becomes 0 under a consignment origin.
                                    stockFlow = 0;
                                }
                            }
                        }

                        // Same behaviour adjustments as in FillListItemSerialNumber. The overwrite
                        // to Consignment has to stay last.
                        if (!dr.IsNull("StockBehavior"))
                        {
                            // Overwrites the behaviour kept from earlier rows.
                            orderStockBehavior = (StockBehaviour)Convert.ToInt32(dr["StockBehavior"].ToString());

                            // 0 is used when the row has no document type.
                            var documentTypeId = 0;

                            if (!dr.IsNull("DocumentTypeId"))
                            {
                                // Needs the column's stored type to be Int32, as in
                                // FillListItemSerialNumber.
                                documentTypeId = dr.Field<Int32>("DocumentTypeId");
                            }

                            // Null when the id is not in the global list, which skips both checks
                            // that need it.
                            var documentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == documentTypeId);

                            // A purchase with consignment behaviour, whose origin is not a
                            // consignment, counts in the opposite direction.
                            if (orderStockBehavior == StockBehaviour.Consignment && originalOrderStockBehavior != StockBehaviour.Consignment && (documentType != null && documentType.DocumentType == (int)EDocumentType.Purchase))
                            {
                                if (stockFlow == 1)
                                {
                                    // Entry becomes exit.
                                    stockFlow = 2;
                                }
                                else if (stockFlow == 2)
                                {
                                    // Exit becomes entry.
                                    stockFlow = 1;
                                }
                            }

                            //se o documento de origem for uma guia de consignação, então não haverá movimento de stock para este documento
                            if (originalOrderStockBehavior == StockBehaviour.Consignment && orderStockBehavior == StockBehaviour.Available && documentType != null && documentType.InvoiceType != "GD")
                            {
                                // Cancels any flip from the origin rules.
                                stockFlow = 0;
                            }

                            //se o stockbehavior for de venda ou cliente, atribui o consignment
                            if (originalOrderStockBehavior == StockBehaviour.Consignment)
                            {
                                // Makes the switch below count lines that follow a consignment
                                // origin.
                                orderStockBehavior = StockBehaviour.Consignment;
                            }
                        }

                        // Flow 1 adds a unit, 2 and 3 remove one, and 5 sets the total to 1 or 0.
                        // Only Available and Consignment behaviours count.
                        switch (stockFlow)
                        {
                            // Flow 0 changes nothing.
                            case 0:
                                break;
                            // An entry adds a unit.
                            case 1:
                                // The same behaviour filter as in FillListItemSerialNumber.
                                if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                                {
                                    // Adds one unit at the origin warehouse.
                                    itemSerialNumberStock.AvailableQuantity++;
                                }
                                // End of the entry case.
                                break;
                            // Flows 2 and 3 are both exits.
                            case 2:
                            case 3:
                                // The same behaviour filter applies to exits.
                                if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                                {
                                    // The total can go negative and is kept when it does.
                                    itemSerialNumberStock.AvailableQuantity--;
                                }
                                // End of the exit case.
                                break;
                            // Flow 4 changes nothing.
                            case 4:
                                // End of the flow 4 case.
                                break;
                            // Flow 5 replaces the total.
                            case 5:
                                // True only on first-half rows, which carry the serial link.
                                if (serialNumberGuid.HasValue)
                                {
                                    // A linked flow 5 line sets the total to 1.
                                    itemSerialNumberStock.AvailableQuantity = 1;
                                }
                                else
                                {
                                    // An unlinked flow 5 line sets the total to 0, so the entry is
                                    // dropped at the end unless later rows move it.
                                    itemSerialNumberStock.AvailableQuantity = 0;
                                }
                                // End of the flow 5 case.
                                break;
                        }

                        //transferência, verificar saída no destino
                        if (destinationWarehouse != 0)
                        {
                            // This placeholder is replaced on both branches below.
                            itemSerialNumberStockDestination = new ItemSerialNumberStock();

                            if (lstItemSerialNumberStockDic.ContainsKey(guid + "_" + destinationWarehouse))
                            {
                                // Continues the existing destination total.
                                itemSerialNumberStockDestination = lstItemSerialNumberStockDic[guid + "_" + destinationWarehouse];
                            }
                            else
                            {
                                // Clone copies the origin entry's descriptive fields, which the
                                // origin entry received when its key was first created.
                                itemSerialNumberStockDestination = itemSerialNumberStock.Clone();
                                // Clears the quantity copied by Clone.
                                itemSerialNumberStockDestination.AvailableQuantity = 0;
                                // Ties the clone to the destination warehouse.
                                itemSerialNumberStockDestination.WarehouseId = destinationWarehouse;

                                // The destination gets its own warehouse description instead of
                                // the origin's.
                                var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemSerialNumberStockDestination.WarehouseId);

                                if (warehouse != null)
                                {
                                    // Replaces the description copied from the origin.
                                    itemSerialNumberStockDestination.WarehouseDescription = warehouse.Description;
                                }

                                // Registers the destination entry so later rows find it.
                                lstItemSerialNumberStockDic.Add(guid + "_" + destinationWarehouse, itemSerialNumberStockDestination);
                            }


                            // Mirrors the origin movement in reverse. Flow 5 has no case, so it
                            // never changes a destination.
                            switch (stockFlow)
                            {
                                // Flow 0 does not touch the destination.
                                case 0:
                                    break;
                                // An entry at the origin is an exit at the destination.
                                case 1:
                                    if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                                    {
                                        // Removes a unit at the destination.
                                        itemSerialNumberStockDestination.AvailableQuantity--;
                                    }
                                    break;
                                // Exits at the origin are entries at the destination.
                                case 2:
                                case 3:
                                    // The same behaviour filter applies to the mirror.
                                    if (orderStockBehavior == StockBehaviour.Available || orderStockBehavior == StockBehaviour.Consignment)
                                    {
                                        // Adds a unit at the destination.
                                        itemSerialNumberStockDestination.AvailableQuantity++;
                                    }

                                    // End of the mirrored exit case.
                                    break;
                                // Flow 4 is not mirrored.
                                case 4:
                                    // End of the flow 4 case.
                                    break;
                            }

                        }
                    }
                }

                // Filtering is skipped when no entries were built.
                if (lstItemSerialNumberStockDic.Count > 0)
                {
                    // Entries whose total is exactly zero are dropped. Negative totals are kept.
                    lstItemSerialNumberStock = lstItemSerialNumberStockDic.Values.ToList().Where(x => x.AvailableQuantity != 0).ToList();
                }

                // Returns the entries whose total is not zero.
                return lstItemSerialNumberStock;


            }
            catch (Exception ex)
            {
                // The error is logged before the empty list is returned.
                Log.Write(ex);
                // Errors give an empty list.
                return new List<ItemSerialNumberStock>();
            }
        }

        /// <summary>
        /// Builds a movement history for an item, newest first. The flow and behaviour codes are
        /// turned into translated labels through parameters, so the query text does not depend on
        /// the language.
        /// </summary>
        public DataTable ItemSerialNumberTraceabilityReport(string itemKeyId)
        {
            // MySQL needs CONCAT. The other database type uses the || operator to build the "type
            // series/number" text.
            var documentIdentifier = IniFile.DbType == (int)IniFile.DatabaseType.MySQL
                ? @"
                                Concat(xconfigdocumentstypes.KeyId, ' ', documentsBodys.SerieId, '/', documentsBodys.Number) "
                : "xconfigdocumentstypes.KeyId || ' ' || documentsBodys.SerieId || '/' || documentsBodys.Number ";

            // One slot for the item key plus nine translated labels.
            DbParameter[] arParms = new DbParameter[10];
            
            // Starts from the serial links and LEFT JOINs outward, with ItemStockOrders supplying
            // the date, flow and warehouse of each movement. The WHERE clause on iso.ItemKeyId
            // drops links that have no stock order row. Codes outside the CASE lists show the
            // undefined label.
            string sqlStatement = @"SELECT " + documentIdentifier + @" AS DocumentIdentifier,
                                iso.ItemKeyId AS ItemKeyId,
                                documentsBodys.ItemDescription AS ItemDescription,
                                isn.AttributeCode AS AttributeCode,
                                serialnumbertype.Description as SerialNumberDescription,
                                ib.KeyId AS BatchKeyId,
                                batchtype.Description AS BatchTypeDescription,
                                isn.Identifier1 AS Identifier1,
                                isn.Identifier2 AS Identifier2,
                                isn.Identifier3 AS Identifier3,
                                iso.TaxPointDate AS StockDate,
                                case
                                     when iso.StockFlow = 1 then @p_stockFlow1
                                     when iso.StockFlow = 2 then @p_stockFlow2
                                     when iso.StockFlow = 3 then @p_stockFlow3
                                     when iso.StockFlow = 4 then @p_stockFlow4
                                     when iso.StockFlow = 5 then @p_stockFlow5
                                     else @p_undefined
                                end as StockFlow, 
                                case
                                     when DocumentsBodys.StockBehavior = 0 then @p_stockBehavior0
                                     when DocumentsBodys.StockBehavior = 1 then @p_stockBehavior1
                                     when DocumentsBodys.StockBehavior = 2 then @p_stockBehavior2                                     
                                     else @p_undefined
                                end as StockBehavior,                                 
                                xconfigwarehouses.Description AS WarehouseDescription,
                                documentsBodys.EntityKeyId AS EntityKeyId,
                                entities.Name as EntityDescription,
                                documentsBodys.Terminal AS Terminal
                            FROM
                                ItemSerialNumberDetail AS isnd
                                    LEFT JOIN
                                ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
                                    left join
                                serialnumbertype ON serialnumbertype.id = isn.SerialNumberType
                                    LEFT JOIN
                                ItemStockOrders AS iso ON isnd.DetailGuid = iso.DetailGuid
                                    LEFT JOIN
                                ItemBatch AS ib ON isn.BatchGuid = ib.Guid
                                    LEFT JOIN
                                batchtype ON batchtype.id = ib.BatchTypeId
                                    LEFT JOIN
                                documentsbodys ON documentsbodys.Guid = isnd.DetailGuid
                                    left join
                                xconfigdocumentstypes ON xconfigdocumentstypes.id = documentsbodys.DocumentTypeId
                                    left join
                                Entities ON entities.keyid = documentsBodys.EntityKeyId
                                    left join
                                xconfigwarehouses ON xconfigwarehouses.id = iso.WarehouseId
                            where
                                iso.ItemKeyId = @p_itemKeyId
                            GROUP BY isn.Guid , isn.AttributeCode , isn.BatchGuid , iso.WarehouseId , iso.StockFlow
                            ORDER by iso.TaxPointDate DESC;";

            
            // The item key is the only value that filters rows. The other nine parameters are
            // display text.
            arParms[0] = this._currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
            // Each label comes from Language.Translate and is passed as a value, so the SQL text
            // stays the same in every language.
            arParms[1] = this._currentDb.CreateParameter("@p_stockFlow1", Language.Translate(32202));
            arParms[2] = this._currentDb.CreateParameter("@p_stockFlow2", Language.Translate(32203));
            arParms[3] = this._currentDb.CreateParameter("@p_stockFlow3", Language.Translate(20320));
            arParms[4] = this._currentDb.CreateParameter("@p_stockFlow4", Language.Translate(20321));
            arParms[5] = this._currentDb.CreateParameter("@p_stockFlow5", Language.Translate(20322));
            arParms[6] = this._currentDb.CreateParameter("@p_undefined", Language.Translate(32201));
            arParms[7] = this._currentDb.CreateParameter("@p_stockBehavior0", Language.Translate(37144));
            arParms[8] = this._currentDb.CreateParameter("@p_stockBehavior1", Language.Translate(37145));
            arParms[9] = this._currentDb.CreateParameter("@p_stockBehavior2", Language.Translate(37146));

            // The raw report rows, with attribute codes not yet turned into text.
            var dt = this._currentDb.GetDataTable(sqlStatement, arParms);

            //aplicar a descrição dos atributos
            var dtBase = dt.Select();
            // Clone copies the schema only, so the returned table starts with no rows.
            var dtDataTable = dt.Clone();

            // Rows are copied in the order the query returned them, newest first.
            for (int i = 0; i < dtBase.Length; i++)
            {
                // The code is replaced by readable "Name: Value" text on the source row, so the
                // copy below carries the text.
                dtBase[i]["AttributeCode"] = FillAttributesColumn(dtBase[i]["AttributeCode"].ToString());
                // ImportRow copies the edited row, values included, into the new table.
                dtDataTable.ImportRow(dtBase[i]);
            }

            // Returns the table with readable attribute text.
            return dtDataTable;
        }


        /// <summary>
        /// Turns an attribute key into "Name: Value" pairs joined by "; ". Attributes or values
        /// missing from the global dictionary are skipped, so the result can be an empty string. A
        /// null or empty key returns a translated placeholder.
        /// </summary>
        public string FillAttributesColumn(string attributeString)
        {
            // Null and empty keys take the placeholder branch.
            if (!string.IsNullOrEmpty(attributeString))
            {
                // Splits the key into attribute id and value id pairs.
                var ElementList = ItemAttributeElement.FromKey(attributeString);
                // Collects one "Name: Value" string per attribute that resolves.
                var lstAtributos = new List<string>();

                // Attributes are handled in the order FromKey returns them.
                foreach (ItemAttributeElement element in ElementList)
                {
                    // Attributes not in GlobalVars.GlobalDicItemAttribute are skipped without an
                    // error.
                    if (GlobalVars.GlobalDicItemAttribute.ContainsKey(element.ItemAttributeId))
                    {
                        // The shared attribute definition.
                        ItemAttribute atributo = GlobalVars.GlobalDicItemAttribute[element.ItemAttributeId];
                        // The value is found by its id among the attribute's values. An unknown id
                        // gives null.
                        var atributoValor = atributo.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);

                        // Values not found among the attribute's values are skipped as well.
                        if (atributoValor != null)
                        {
                            // For example, an attribute "Colour" with value "Red" gives "Colour:
                            // Red".
                            lstAtributos.Add(atributo.Name + ": " + atributoValor.Value);
                        }
                    }
                }

                // Two resolved pairs give "Colour: Red; Size: M". None resolved gives an empty
                // string, not the placeholder.
                return string.Join("; ", lstAtributos);
            }
            else
            {
                // Only a null or empty key yields this translated text.
                return Language.Translate(39617);
            }

        }


        #endregion
    }
}
