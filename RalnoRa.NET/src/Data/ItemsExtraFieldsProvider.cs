/*
 * Reads and writes rows of the ItemsExtraFields table, where each item key carries up to ten
 * name/value string pairs, a JSON-encoded ExternalReferences column and a SyncStamp. Every method
 * goes through the single DbUniversal held in _currentDb. Each one builds parameterized SQL and
 * maps the result either to ItemsExtraFieldsBE objects (Get and GetAll, through GetFromDataRow) or
 * to a DataTable shaped like the table (GetAllItemsExtraFields). Writes enter through Save, which
 * picks Insert or Update from the caller's isNew flag; Update falls back to Insert when no row
 * matched, and on MySQL Insert itself upserts. ExternalReferences has its own pair of methods and
 * is serialized with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Implements IEntityProvider for ItemsExtraFieldsBE; the only state an instance keeps is the
    /// database handle, so one provider can serve any item key.
    /// </summary>
    public class ItemsExtraFieldsProvider : IEntityProvider<ItemsExtraFieldsBE>
    {
        /// <summary>
        /// Database handle used by every query and command here; only the constructors assign it.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Captures whatever Db.CurrentDatabase returns at construction time, so a later
        /// reassignment of Db.CurrentDatabase does not affect this instance.
        /// </summary>
        public ItemsExtraFieldsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Lets the caller supply the database instead of the global current one; a null context is
        /// stored as is and fails with a NullReferenceException on the first query.
        /// </summary>
        public ItemsExtraFieldsProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        /// <summary>
        /// Looks up one row by ItemKeyId and maps it with GetFromDataRow, returning null when
        /// GetDataRow yields no row; errors are logged and rethrown with their original stack by
        /// the bare throw.
        /// </summary>
        public ItemsExtraFieldsBE Get(string KeyId)
        {
            IDbDataParameter[] parms = new IDbDataParameter[1];
            try
            {
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", KeyId);
                // Lists the key and the ten pairs explicitly, so ExternalReferences and SyncStamp
                // are not loaded here; GetItemExternalReferences reads ExternalReferences
                // separately.
                DataRow dr = _currentDb.GetDataRow(
                                        @"SELECT ItemKeyId, PropertyName1,        PropertyValue1,        PropertyName2,        PropertyValue2,        PropertyName3,        PropertyValue3,        PropertyName4,        PropertyValue4,        PropertyName5,        PropertyValue5,        PropertyName6,        PropertyValue6,        PropertyName7,        PropertyValue7,        PropertyName8,        PropertyValue8,        PropertyName9,        PropertyValue9,        PropertyName10,        PropertyValue10    FROM ItemsExtraFields  WHERE ItemKeyId = @p_itemKeyId;", parms);
                return dr!=null? GetFromDataRow(dr) : null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }


        /// <summary>
        /// Copies the key and all twenty property columns into a new entity, each through
        /// GetValueOrFallback with an empty-string fallback; ExternalReferences is not assigned
        /// because neither SELECT that feeds this method includes it.
        /// </summary>
        private static ItemsExtraFieldsBE GetFromDataRow(DataRow dr)
        {
            return new ItemsExtraFieldsBE
            {
                ItemKeyId = dr.GetValueOrFallback<string>("ItemKeyId", ""),
                PropertyName1 = dr.GetValueOrFallback<string>("PropertyName1", ""),
                PropertyValue1 = dr.GetValueOrFallback<string>("PropertyValue1", ""),
                PropertyName2 = dr.GetValueOrFallback<string>("PropertyName2", ""),
                PropertyValue2 = dr.GetValueOrFallback<string>("PropertyValue2", ""),
                PropertyName3 = dr.GetValueOrFallback<string>("PropertyName3", ""),
                PropertyValue3 = dr.GetValueOrFallback<string>("PropertyValue3", ""),
                PropertyName4 = dr.GetValueOrFallback<string>("PropertyName4", ""),
                PropertyValue4 = dr.GetValueOrFallback<string>("PropertyValue4", ""),
                PropertyName5 = dr.GetValueOrFallback<string>("PropertyName5", ""),
                PropertyValue5 = dr.GetValueOrFallback<string>("PropertyValue5", ""),
                PropertyName6 = dr.GetValueOrFallback<string>("PropertyName6", ""),
                PropertyValue6 = dr.GetValueOrFallback<string>("PropertyValue6", ""),
                PropertyName7 = dr.GetValueOrFallback<string>("PropertyName7", ""),
                PropertyValue7 = dr.GetValueOrFallback<string>("PropertyValue7", ""),
                PropertyName8 = dr.GetValueOrFallback<string>("PropertyName8", ""),
                PropertyValue8 = dr.GetValueOrFallback<string>("PropertyValue8", ""),
                PropertyName9 = dr.GetValueOrFallback<string>("PropertyName9", ""),
                PropertyValue9 = dr.GetValueOrFallback<string>("PropertyValue9", ""),
                PropertyName10 = dr.GetValueOrFallback<string>("PropertyName10", ""),
                PropertyValue10 = dr.GetValueOrFallback<string>("PropertyValue10", "")
            };
        }

        /// <summary>
        /// Loads every row of the table into a list, in the order the data table holds them; a null
        /// table gives an empty list rather than null.
        /// </summary>
        public List<ItemsExtraFieldsBE> GetAll()
        {
            try
            {
                // No WHERE and no ORDER BY, so the whole table is read in one call and row order
                // is whatever the database returns.
                DataTable dt = _currentDb.GetDataTable(@"SELECT ItemKeyId, PropertyName1,        PropertyValue1,        PropertyName2,        PropertyValue2,        PropertyName3,        PropertyValue3,        PropertyName4,        PropertyValue4,        PropertyName5,        PropertyValue5,        PropertyName6,        PropertyValue6,        PropertyName7,        PropertyValue7,        PropertyName8,        PropertyValue8,        PropertyName9,        PropertyValue9,        PropertyName10,        PropertyValue10    FROM ItemsExtraFields;");
                List<ItemsExtraFieldsBE> l = new List<ItemsExtraFieldsBE>();

                // Zero rows and a null table both end with a list of Count 0, so callers never
                // need a null check.
                if (dt == null)
                {
                    return l;
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    // Null rows are skipped, so the list can be shorter than dt.Rows.Count.
                    if (dr != null)
                    {
                        ItemsExtraFieldsBE tmp = GetFromDataRow(dr);
                        l.Add(tmp);
                    }
                }

                return l;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the per-key table with the single-argument overload, then blanks all twenty
        /// property columns of the rows whose ItemKeyId appears in clearFields; only the in-memory
        /// table changes and nothing is written back. Example: keyIds {"A","B"} with clearFields
        /// {"B"} returns two rows, A as stored and B with its key kept but every name and value set
        /// to an empty string.
        /// </summary>
        public DataTable GetAllItemsExtraFields(string[] keyIds, string[] clearFields)
        {
            DataTable result = GetAllItemsExtraFields(keyIds);
            // A null clearFields clears nothing; an empty array has the same effect through the
            // loop.
            if(clearFields == null)
            {
                return result;
            }
            foreach(DataRow row in result.Rows)
            {
                // The match is exact string equality through LINQ Contains on the key's text, so
                // keys that differ only in case do not match.
                if( clearFields.Contains(row["ItemKeyId"].ToString()) )
                {
                    row["PropertyName1"] = "";
                    row["PropertyValue1"] = "";
                    row["PropertyName2"] = "";
                    row["PropertyValue2"] = "";
                    row["PropertyName3"] = "";
                    row["PropertyValue3"] = "";
                    row["PropertyName4"] = "";
                    row["PropertyValue4"] = "";
                    row["PropertyName5"] = "";
                    row["PropertyValue5"] = "";
                    row["PropertyName6"] = "";
                    row["PropertyValue6"] = "";
                    row["PropertyName7"] = "";
                    row["PropertyValue7"] = "";
                    row["PropertyName8"] = "";
                    row["PropertyValue8"] = "";
                    row["PropertyName9"] = "";
                    row["PropertyValue9"] = "";
                    row["PropertyName10"] = "";
                    row["PropertyValue10"] = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Returns one row per requested key, in the order of itemsKeyId, with one query per key. A
        /// key with no stored row still gets a row that holds only the key and empty strings, and a
        /// key listed twice gives two rows. Unlike the other readers, any exception here is logged
        /// and null is returned instead of rethrowing.
        /// </summary>
        public DataTable GetAllItemsExtraFields(string[] itemsKeyId)
        {
            try
            {
                // The always-false condition returns no rows but gives dt the table's full column
                // schema, so the rows added below can be addressed by column name.
                DataTable dt = _currentDb.GetDataTable("select * from ItemsExtraFields where 1=2;");
                for (int i = 0; i < itemsKeyId.Length; i++)
                {
                    // A fresh parameter array is built on each pass because each query binds a
                    // different key.
                    IDbDataParameter[] parms = new IDbDataParameter[] { _currentDb.CreateParameter("@p_itemKeyId", itemsKeyId[i]) };
                    DataTable result = _currentDb.GetDataTable("select * from ItemsExtraFields where ItemKeyId=@p_itemKeyId;", parms);

                    // Adds an empty row to dt before it is filled; any column that select *
                    // returns but that is not assigned below keeps the default a new DataRow gets.
                    var new_row = dt.Rows.Add();
                    
                    // Only the first matching row is copied; ToString turns a database NULL into
                    // an empty string, so the copied columns never hold DBNull.
                    if(result != null && result.Rows != null && result.Rows.Count >= 1)
                    {   
                        new_row["ItemKeyId"] = result.Rows[0]["ItemKeyId"].ToString();
                        new_row["PropertyName1"] = result.Rows[0]["PropertyName1"].ToString();
                        new_row["PropertyValue1"] = result.Rows[0]["PropertyValue1"].ToString();
                        new_row["PropertyName2"] = result.Rows[0]["PropertyName2"].ToString();
                        new_row["PropertyValue2"] = result.Rows[0]["PropertyValue2"].ToString();
                        new_row["PropertyName3"] = result.Rows[0]["PropertyName3"].ToString();
                        new_row["PropertyValue3"] = result.Rows[0]["PropertyValue3"].ToString();
                        new_row["PropertyName4"] = result.Rows[0]["PropertyName4"].ToString();
                        new_row["PropertyValue4"] = result.Rows[0]["PropertyValue4"].ToString();
                        new_row["PropertyName5"] = result.Rows[0]["PropertyName5"].ToString();
                        new_row["PropertyValue5"] = result.Rows[0]["PropertyValue5"].ToString();
                        new_row["PropertyName6"] = result.Rows[0]["PropertyName6"].ToString();
                        new_row["PropertyValue6"] = result.Rows[0]["PropertyValue6"].ToString();
                        new_row["PropertyName7"] = result.Rows[0]["PropertyName7"].ToString();
                        new_row["PropertyValue7"] = result.Rows[0]["PropertyValue7"].ToString();
                        new_row["PropertyName8"] = result.Rows[0]["PropertyName8"].ToString();
                        new_row["PropertyValue8"] = result.Rows[0]["PropertyValue8"].ToString();
                        new_row["PropertyName9"] = result.Rows[0]["PropertyName9"].ToString();
                        new_row["PropertyValue9"] = result.Rows[0]["PropertyValue9"].ToString();
                        new_row["PropertyName10"] = result.Rows[0]["PropertyName10"].ToString();
                        new_row["PropertyValue10"] = result.Rows[0]["PropertyValue10"].ToString();
                    }
                    else
                    {
                        // The requested key itself is written so callers can match the row to its
                        // input; for example, a key "X" that is absent from the table yields a row
                        // X with twenty empty strings.
                        new_row["ItemKeyId"] = itemsKeyId[i];
                        new_row["PropertyName1"] = "";
                        new_row["PropertyValue1"] = "";
                        new_row["PropertyName2"] = "";
                        new_row["PropertyValue2"] = "";
                        new_row["PropertyName3"] = "";
                        new_row["PropertyValue3"] = "";
                        new_row["PropertyName4"] = "";
                        new_row["PropertyValue4"] = "";
                        new_row["PropertyName5"] = "";
                        new_row["PropertyValue5"] = "";
                        new_row["PropertyName6"] = "";
                        new_row["PropertyValue6"] = "";
                        new_row["PropertyName7"] = "";
                        new_row["PropertyValue7"] = "";
                        new_row["PropertyName8"] = "";
                        new_row["PropertyValue8"] = "";
                        new_row["PropertyName9"] = "";
                        new_row["PropertyValue9"] = "";
                        new_row["PropertyName10"] = "";
                        new_row["PropertyValue10"] = "";
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes by the entity's key; Entity must not be null because its ItemKeyId is read
        /// directly.
        /// </summary>
        public bool Delete(ItemsExtraFieldsBE Entity)
        {
            return Delete(Entity.ItemKeyId);
        }

        /// <summary>
        /// Removes every row with this ItemKeyId and returns true once the command runs, whether or
        /// not any row matched; failures are logged and rethrown.
        /// </summary>
        public bool Delete(string itemKeyId)
        {
            DbParameter[] parms = new DbParameter[1];
            string sql = @"DELETE FROM itemsextrafields WHERE ItemKeyId = @p_itemKeyId;";
            try
            {
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemKeyId);
                _currentDb.ExecuteCommand(sql, parms);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Single entry point for writes: isNew selects Insert, otherwise Update, and Update
        /// inserts when no row matched, so isNew false works for both existing and new keys. Errors
        /// from either path are logged here, because Insert and Update only rethrow, and then
        /// rethrown; the method returns true only when no exception occurred.
        /// </summary>
        public bool Save(ItemsExtraFieldsBE Entity, bool isNew)
        {
            try
            {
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
        /// Write fields of ItemsExtraFieldsBE to the provided database table.
        /// </summary>
        /// <param name="itemsExtraField">must have all fields</param>
        private void Insert(ItemsExtraFieldsBE itemsExtraField)
        {
            // The parameter slots follow a fixed layout: index 0 is the key, pair k has its name
            // at 2k-1 and its value at 2k, and index 21 is the stamp; for example, pair 3 uses
            // parms[5] and parms[6]. Adding a pair means growing this array and both SQL lists
            // together.
            DbParameter[] parms = new DbParameter[22];
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO ItemsExtraFields ");
            sql.Append("(");
            sql.Append("ItemKeyId, ");
            sql.Append("PropertyName1, PropertyValue1, ");
            sql.Append("PropertyName2, PropertyValue2, ");
            sql.Append("PropertyName3, PropertyValue3, ");
            sql.Append("PropertyName4, PropertyValue4, ");
            sql.Append("PropertyName5, PropertyValue5, ");
            sql.Append("PropertyName6, PropertyValue6, ");
            sql.Append("PropertyName7, PropertyValue7, ");
            sql.Append("PropertyName8, PropertyValue8, ");
            sql.Append("PropertyName9, PropertyValue9, ");
            sql.Append("PropertyName10, PropertyValue10, ");
            sql.Append("SyncStamp");
            sql.Append(") VALUES (");
            sql.Append("@p_itemKeyId, ");
            sql.Append("@p_propertyName1, @p_propertyValue1, ");
            sql.Append("@p_propertyName2, @p_propertyValue2, ");
            sql.Append("@p_propertyName3, @p_propertyValue3, ");
            sql.Append("@p_propertyName4, @p_propertyValue4, ");
            sql.Append("@p_propertyName5, @p_propertyValue5, ");
            sql.Append("@p_propertyName6, @p_propertyValue6, ");
            sql.Append("@p_propertyName7, @p_propertyValue7, ");
            sql.Append("@p_propertyName8, @p_propertyValue8, ");
            sql.Append("@p_propertyName9, @p_propertyValue9, ");
            sql.Append("@p_propertyName10,@p_propertyValue10, ");
            sql.Append("@p_syncStamp)");
            
            // On MySQL the statement becomes an upsert: a collision on a unique key overwrites all
            // twenty property columns and SyncStamp instead of failing, and ItemKeyId is left as
            // it was. Other database types get only the INSERT built above.
            if(IniFile.DbType == (int)IniFile.DatabaseType.MySQL){
                sql.Append("ON DUPLICATE KEY UPDATE ");
                sql.Append("PropertyName1 = @p_propertyName1, PropertyValue1 = @p_propertyValue1, ");
                sql.Append("PropertyName2 = @p_propertyName2, PropertyValue2 = @p_propertyValue2, ");
                sql.Append("PropertyName3 = @p_propertyName3, PropertyValue3 = @p_propertyValue3, ");
                sql.Append("PropertyName4 = @p_propertyName4, PropertyValue4 = @p_propertyValue4, ");
                sql.Append("PropertyName5 = @p_propertyName5, PropertyValue5 = @p_propertyValue5, ");
                sql.Append("PropertyName6 = @p_propertyName6, PropertyValue6 = @p_propertyValue6, ");
                sql.Append("PropertyName7 = @p_propertyName7, PropertyValue7 = @p_propertyValue7, ");
                sql.Append("PropertyName8 = @p_propertyName8, PropertyValue8 = @p_propertyValue8, ");
                sql.Append("PropertyName9 = @p_propertyName9, PropertyValue9 = @p_propertyValue9, ");
                sql.Append("PropertyName10 = @p_propertyName10, PropertyValue10 = @p_propertyValue10, ");
                sql.Append("SyncStamp = @p_syncStamp;");
            }

            try
            {
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemsExtraField.ItemKeyId);
                parms[1] = _currentDb.CreateParameter("@p_propertyName1", itemsExtraField.PropertyName1);
                parms[2] = _currentDb.CreateParameter("@p_propertyValue1", itemsExtraField.PropertyValue1);
                parms[3] = _currentDb.CreateParameter("@p_propertyName2", itemsExtraField.PropertyName2);
                parms[4] = _currentDb.CreateParameter("@p_propertyValue2", itemsExtraField.PropertyValue2);
                parms[5] = _currentDb.CreateParameter("@p_propertyName3", itemsExtraField.PropertyName3);
                parms[6] = _currentDb.CreateParameter("@p_propertyValue3", itemsExtraField.PropertyValue3);
                parms[7] = _currentDb.CreateParameter("@p_propertyName4", itemsExtraField.PropertyName4);
                parms[8] = _currentDb.CreateParameter("@p_propertyValue4", itemsExtraField.PropertyValue4);
                parms[9] = _currentDb.CreateParameter("@p_propertyName5", itemsExtraField.PropertyName5);
                parms[10] = _currentDb.CreateParameter("@p_propertyValue5", itemsExtraField.PropertyValue5);
                parms[11] = _currentDb.CreateParameter("@p_propertyName6", itemsExtraField.PropertyName6);
                parms[12] = _currentDb.CreateParameter("@p_propertyValue6", itemsExtraField.PropertyValue6);
                parms[13] = _currentDb.CreateParameter("@p_propertyName7", itemsExtraField.PropertyName7);
                parms[14] = _currentDb.CreateParameter("@p_propertyValue7", itemsExtraField.PropertyValue7);
                parms[15] = _currentDb.CreateParameter("@p_propertyName8", itemsExtraField.PropertyName8);
                parms[16] = _currentDb.CreateParameter("@p_propertyValue8", itemsExtraField.PropertyValue8);
                parms[17] = _currentDb.CreateParameter("@p_propertyName9", itemsExtraField.PropertyName9);
                parms[18] = _currentDb.CreateParameter("@p_propertyValue9", itemsExtraField.PropertyValue9);
                parms[19] = _currentDb.CreateParameter("@p_propertyName10", itemsExtraField.PropertyName10);
                parms[20] = _currentDb.CreateParameter("@p_propertyValue10", itemsExtraField.PropertyValue10);
                // SyncStamp records the local time of this write, taken from DateTime.Now.
                parms[21] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                _currentDb.ExecuteCommand(sql.ToString(), parms);
            }
            catch (Exception ex)
            {
                // Nothing is logged here; Save logs whatever propagates out of this method.
                throw ex;
            }
        }
        /// <summary>
        /// Update an existing ItemsExtraFields record. This is only to be called from Save()
        /// </summary>
        /// <param name="itemsExtraField">must all fields</param>
        private void Update(ItemsExtraFieldsBE itemsExtraField)
        {
            // Uses the same 22-slot layout as Insert: key at 0, pair k at 2k-1 and 2k, stamp at
            // 21.
            DbParameter[] parms = new DbParameter[22];
            // Overwrites all ten pairs and SyncStamp for the key; ItemKeyId and ExternalReferences
            // stay unchanged.
            string sql = @"Update ItemsExtraFields
					Set        PropertyName1  = @p_propertyName1 , PropertyValue1  = @p_propertyValue1,        PropertyName2  = @p_propertyName2 , PropertyValue2  = @p_propertyValue2,        PropertyName3  = @p_propertyName3 , PropertyValue3  = @p_propertyValue3,        PropertyName4  = @p_propertyName4 , PropertyValue4  = @p_propertyValue4,        PropertyName5  = @p_propertyName5 , PropertyValue5  = @p_propertyValue5,        PropertyName6  = @p_propertyName6 , PropertyValue6  = @p_propertyValue6,        PropertyName7  = @p_propertyName7 , PropertyValue7  = @p_propertyValue7,        PropertyName8  = @p_propertyName8 , PropertyValue8  = @p_propertyValue8,        PropertyName9  = @p_propertyName9 , PropertyValue9  = @p_propertyValue9,        PropertyName10 = @p_propertyName10, PropertyValue10 = @p_propertyValue10,        SyncStamp = @p_syncStamp    
					Where 
						ItemKeyId = @p_itemKeyId;";
            try
            {
                parms[0] = _currentDb.CreateParameter("@p_itemKeyId", itemsExtraField.ItemKeyId);
                parms[1] = _currentDb.CreateParameter("@p_propertyName1", itemsExtraField.PropertyName1);
                parms[2] = _currentDb.CreateParameter("@p_propertyValue1", itemsExtraField.PropertyValue1);
                parms[3] = _currentDb.CreateParameter("@p_propertyName2", itemsExtraField.PropertyName2);
                parms[4] = _currentDb.CreateParameter("@p_propertyValue2", itemsExtraField.PropertyValue2);
                parms[5] = _currentDb.CreateParameter("@p_propertyName3", itemsExtraField.PropertyName3);
                parms[6] = _currentDb.CreateParameter("@p_propertyValue3", itemsExtraField.PropertyValue3);
                parms[7] = _currentDb.CreateParameter("@p_propertyName4", itemsExtraField.PropertyName4);
                parms[8] = _currentDb.CreateParameter("@p_propertyValue4", itemsExtraField.PropertyValue4);
                parms[9] = _currentDb.CreateParameter("@p_propertyName5", itemsExtraField.PropertyName5);
                parms[10] = _currentDb.CreateParameter("@p_propertyValue5", itemsExtraField.PropertyValue5);
                parms[11] = _currentDb.CreateParameter("@p_propertyName6", itemsExtraField.PropertyName6);
                parms[12] = _currentDb.CreateParameter("@p_propertyValue6", itemsExtraField.PropertyValue6);
                parms[13] = _currentDb.CreateParameter("@p_propertyName7", itemsExtraField.PropertyName7);
                parms[14] = _currentDb.CreateParameter("@p_propertyValue7", itemsExtraField.PropertyValue7);
                parms[15] = _currentDb.CreateParameter("@p_propertyName8", itemsExtraField.PropertyName8);
                parms[16] = _currentDb.CreateParameter("@p_propertyValue8", itemsExtraField.PropertyValue8);
                parms[17] = _currentDb.CreateParameter("@p_propertyName9", itemsExtraField.PropertyName9);
                parms[18] = _currentDb.CreateParameter("@p_propertyValue9", itemsExtraField.PropertyValue9);
                parms[19] = _currentDb.CreateParameter("@p_propertyName10", itemsExtraField.PropertyName10);
                parms[20] = _currentDb.CreateParameter("@p_propertyValue10", itemsExtraField.PropertyValue10);
                parms[21] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                // A result of 0 is taken to mean no row has this key, so the same entity is
                // inserted with a fresh SyncStamp, which makes Update an upsert. The Insert runs
                // inside this try, so its failure propagates the same way as a failed update.
                if (_currentDb.ExecuteCommand(sql, parms) == 0)//Record does not exits
                {
                    Insert(itemsExtraField);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Not supported: every call throws NotSupportedException, so callers must use Get or
        /// GetAll instead.
        /// </summary>
        public void Fill(ItemsExtraFieldsBE Entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loads the JSON in the ExternalReferences column into entity.ExternalReferences as a
        /// string-to-string dictionary and returns true only when a non-empty value was found and
        /// deserialized. It returns false and leaves the entity unchanged when the entity is null,
        /// its key is empty, no row exists, or the column is NULL or empty. The entity is changed
        /// in place; ref is never used to replace it.
        /// </summary>
        public bool GetItemExternalReferences(ref ItemsExtraFieldsBE entity)
        {
            if (entity != null && !String.IsNullOrEmpty(entity.ItemKeyId))
            {
                try
                {
                    string sql = @"SELECT ExternalReferences FROM ItemsExtraFields WHERE ItemKeyId = @p_itemKeyId;";
                    DbParameter[] parms = new DbParameter[] {
                        _currentDb.CreateParameter("@p_itemKeyId", entity.ItemKeyId)
                    };
                    DataRow dr = _currentDb.GetDataRow(sql, parms);
                    if(dr != null && !dr.IsNull("ExternalReferences"))
                    {
                        String src = dr["ExternalReferences"].ToString();
                        if (!String.IsNullOrEmpty(src))
                        {
                            // Newtonsoft.Json throws on malformed JSON, and that error is logged
                            // and rethrown; a stored literal null deserializes to a null
                            // dictionary, yet the method still returns true.
                            entity.ExternalReferences = JsonConvert.DeserializeObject<Dictionary<string, string>>(src);
                            return true;
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// Serializes entity.ExternalReferences to JSON and stores it with a new SyncStamp for the
        /// key, leaving the property pairs untouched. It returns false without touching the
        /// database when the entity is null, its key is empty or its dictionary is null. Unlike
        /// Update, it inserts nothing when no row matches and still returns true. Example: a
        /// dictionary with one entry "a" to "1" is stored as {"a":"1"}.
        /// </summary>
        public bool UpdateItemExternalReferences(ItemsExtraFieldsBE entity)
        {
            if(entity != null && !String.IsNullOrEmpty(entity.ItemKeyId) && entity.ExternalReferences != null)
            {
                try
                {
                    string sql = @"Update ItemsExtraFields 
                                Set ExternalReferences  = @p_externalReferences, SyncStamp = @p_syncStamp 
                                Where ItemKeyId = @p_itemKeyId;";
                    DbParameter[] parms = new DbParameter[] {
                        _currentDb.CreateParameter("@p_itemKeyId", entity.ItemKeyId),
                        _currentDb.CreateParameter("@p_syncStamp", DateTime.Now),
                        _currentDb.CreateParameter("@p_externalReferences", JsonConvert.SerializeObject(entity.ExternalReferences))
                    };
                    _currentDb.ExecuteCommand(sql, parms);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }else
            {
                return false;
            }
        }
    }

}
