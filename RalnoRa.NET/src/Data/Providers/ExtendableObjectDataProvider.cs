/*
 * Maps the user-defined extra fields of an ExtendableObject to rows of per-type extra tables and
 * back, and keeps a document's or line's references to extra-table records. Each public method
 * first resolves the type whose table definitions apply (LookupType), then that type's key fields
 * and the object's key text, and then walks the one-record-per-object tables found in the global
 * dictionaries. Save creates missing tables and columns before writing, while the Fill methods
 * only read and fall back to per-type defaults when a table or row is missing. Values pass through
 * ToDbValue and FromDbValue, which store non-scalar values as JSON. The reference methods work on
 * DocumentExtraFieldReference by document Guid and line Guid. Caught errors are logged and
 * rethrown everywhere except in Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Stores the custom values of an ExtendableObject in the extra tables the user defined for its
    /// type (GlobalVars.GlobalDictionaryExtraTablesByType / GlobalDictionaryExtraFieldsByTable).
    /// Each extra table "Name_TypeName_extrafields" holds an Id, the key of the object it belongs to
    /// (EntityKey: the values of the type's UniqueKeyId fields, or Guid / KeyId / Id, joined by '|')
    /// and one column per extra field. The values are read and written as "Name.Field" custom values,
    /// the record Id as "Name.Id". Documents and their lines also keep references to records of
    /// other extra tables ("ExtraTableReferences.Name.Id") in DocumentExtraFieldReference.
    /// </summary>
    public class ExtendableObjectDataProvider<T> where T : ExtendableObject
    {
        /// <summary>
        /// Column of every extra table created here that holds the owning object's key text; Save,
        /// Fill, FillMany and Delete match records by it.
        /// </summary>
        private const string KeyColumn = "EntityKey";
        private const string ReferencesTable = "DocumentExtraFieldReference";
        /// <summary>
        /// Custom-value keys of the form ExtraTableReferences.&lt;table&gt;.Id carry referenced
        /// record Ids; SaveExtraTableReference strips this prefix and the .Id suffix to get the
        /// table name.
        /// </summary>
        private const string ReferencesPrefix = "ExtraTableReferences.";

        /// <summary>
        /// Database every query of this provider runs against, fixed by the constructor: the given
        /// context, or Db.CurrentDatabase when none is given.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public ExtendableObjectDataProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ExtendableObjectDataProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region Type description
        /// <summary>
        /// The type whose extra tables T uses: T itself, or the type named by its
        /// ExtendableObjectEquivalentAttribute when T has no tables of its own.
        /// </summary>
        private static Type LookupType
        {
            get
            {
                Type type = typeof(T);
                // The dictionary is keyed by the short type Name. When T has no entry and no
                // equivalent attribute, T itself is returned, and GetTables then yields nothing.
                if (!GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(type.Name))
                {
                    object[] attributes = type.GetCustomAttributes(typeof(ExtendableObjectEquivalentAttribute), true);
                    if (attributes.Length > 0 && ((ExtendableObjectEquivalentAttribute)attributes[0]).EquivalentType != null)
                        type = ((ExtendableObjectEquivalentAttribute)attributes[0]).EquivalentType;
                }
                return type;
            }
        }

        private static IEnumerable<ExtraFieldsTable> GetTables(bool includeMultiple)
        {
            Dictionary<string, ExtraFieldsTable> tables;
            // A missing or null entry means the type has no extra tables, so Save, Fill and Delete
            // loop over nothing.
            if (!GlobalVars.GlobalDictionaryExtraTablesByType.TryGetValue(LookupType.Name, out tables) || tables == null)
                return Enumerable.Empty<ExtraFieldsTable>();

            // Passing true (as Delete does) keeps every table. Passing false keeps one-record
            // tables, plus multi-record ones when ExtendableObject.LoadMultiplerRecordTables is
            // set. ToList evaluates the filter at once.
            return tables.Values.Where(t => includeMultiple || !t.AllowMultipleRegistries || ExtendableObject.LoadMultiplerRecordTables).ToList();
        }

        private static List<EntityExtraField> GetFields(ExtraFieldsTable table)
        {
            Dictionary<string, EntityExtraField> fields;
            // Fields are registered under the table's full name, the same name used for the SQL
            // table. Fields with no Name are dropped, since they could name neither a column nor a
            // custom value.
            if (!GlobalVars.GlobalDictionaryExtraFieldsByTable.TryGetValue(table.GetFullTableName(), out fields) || fields == null)
                return new List<EntityExtraField>();
            return fields.Values.Where(f => !string.IsNullOrEmpty(f.Name)).ToList();
        }

        /// <summary>
        /// Names of the properties that identify an object of the looked-up type.
        /// </summary>
        private static string[] GetKeyFields(Type type)
        {
            object[] attributes = type.GetCustomAttributes(typeof(UniqueKeyIdAttribute), true);
            // An explicit UniqueKeyIdAttribute with at least one key field takes precedence over
            // the property-name fallback below.
            if (attributes.Length > 0 && ((UniqueKeyIdAttribute)attributes[0]).KeyFields.Length > 0)
                return ((UniqueKeyIdAttribute)attributes[0]).KeyFields;

            // Otherwise the first public property found among Guid, KeyId and Id, in that order,
            // is used alone. With none of them the array is empty, GetKey returns null, and the
            // object is neither saved, filled nor deleted.
            foreach (string name in new[] { "Guid", "KeyId", "Id" })
            {
                if (type.GetProperty(name) != null)
                    return new[] { name };
            }
            return new string[0];
        }

        /// <summary>
        /// Table holding the objects of the looked-up type, joined when a query filters by it.
        /// </summary>
        private static string GetBaseTable(Type type)
        {
            // Only FillMany uses this, to join a whereClause to the object's own table; null means
            // the clause cannot be applied there.
            object[] attributes = type.GetCustomAttributes(typeof(UniqueKeyIdAttribute), true);
            if (attributes.Length > 0 && !string.IsNullOrEmpty(((UniqueKeyIdAttribute)attributes[0]).TableName))
                return ((UniqueKeyIdAttribute)attributes[0]).TableName;
            // Without an attribute table name, documents map to DocumentsHeaders and document
            // lines to DocumentsBodys; IsAssignableFrom also covers their subclasses.
            if (typeof(ItemTransactionDocument).IsAssignableFrom(type))
                return "DocumentsHeaders";
            if (typeof(SalesDocumentDetail).IsAssignableFrom(type))
                return "DocumentsBodys";
            return null;
        }

        private static string GetKey(object obj, string[] keyFields)
        {
            // Null marks an object that cannot be identified; every caller skips such objects.
            if (obj == null || keyFields.Length == 0)
                return null;

            Type type = obj.GetType();
            // Values are joined in key-field order with '|': values "FT" and 12 give "FT|12". A
            // missing property or null value adds an empty segment, so "FT" and null give "FT|".
            // This is the form GetKeyExpression rebuilds in SQL with IFNULL(..., '').
            return string.Join("|", keyFields.Select(f =>
            {
                var prop = type.GetProperty(f);
                object value = prop == null ? null : prop.GetValue(obj, null);
                return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            }));
        }
        #endregion

        #region Extra table structure
        private string GetSqlType(EntityExtraField field)
        {
            // A field without a FieldType is treated as a string.
            Type type = field.FieldType ?? typeof(string);
            if (type == typeof(string))
                return "VARCHAR(" + (field.Length > 0 ? field.Length : 255) + ")";
            if (type == typeof(int) || type == typeof(short) || type == typeof(byte))
                return "INT";
            if (type == typeof(long))
                return "BIGINT";
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
                return "DECIMAL(18,6)";
            if (type == typeof(bool))
                return "TINYINT(1)";
            if (type == typeof(DateTime))
                return "DATETIME";
            // Any other type, including values ToDbValue stores as JSON, gets a large text column:
            // TEXT on SQLite, LONGTEXT otherwise.
            return _currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "TEXT" : "LONGTEXT";
        }

        /// <summary>
        /// Creates the extra table and the columns of its fields when they are missing.
        /// </summary>
        private void EnsureTable(ExtraFieldsTable table, List<EntityExtraField> fields)
        {
            string tableName = table.GetFullTableName();
            // The table is created only when absent; columns are checked one by one below, so
            // fields added to the definition later still get a column.
            if (!_currentDb.TableExists(tableName))
            {
                // Both dialects give an auto-increment integer Id, which Save reads back after an
                // insert and stores in "Name.Id".
                string idColumn = _currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "Id INTEGER PRIMARY KEY AUTOINCREMENT" : "Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY";
                _currentDb.ExecuteCommand("CREATE TABLE IF NOT EXISTS `" + tableName + "` (" + idColumn + ", `" + KeyColumn + "` VARCHAR(255) NULL)");
            }

            foreach (EntityExtraField field in fields)
            {
                // Only missing columns are added, each nullable; a column already present keeps
                // its SQL type even if the field's type now differs.
                if (!_currentDb.ColumnExists(tableName, field.Name))
                    _currentDb.ExecuteCommand("ALTER TABLE `" + tableName + "` ADD COLUMN `" + field.Name + "` " + GetSqlType(field) + " NULL");
            }
        }
        #endregion

        #region Value conversion
        private static object ToDbValue(object value, EntityExtraField field)
        {
            // Null is sent as DBNull.Value, giving a SQL NULL.
            if (value == null)
                return DBNull.Value;
            // Strings, booleans, dates, primitives and decimals are bound as they are, so
            // FromDbValue can read them back with Convert.ChangeType or DbUtil.GetBoolean.
            if (value is string || value is bool || value is DateTime || value.GetType().IsPrimitive || value is decimal)
                return value;
            // Guids and enums are stored as text; an enum defined member is stored by its name.
            if (value is Guid || value.GetType().IsEnum)
                return value.ToString();
            // Any other object is stored as JSON, which FromDbValue deserializes back into the
            // field's type.
            return JsonConvert.SerializeObject(value);
        }

        private static object FromDbValue(object value, EntityExtraField field)
        {
            Type type = field.FieldType ?? typeof(string);
            // A NULL column or a missing row yields a per-type default: an empty string for
            // string, LongText and Bitmap fields, the zero value for value types (0, false,
            // DateTime.MinValue), and null otherwise.
            if (value == null || value == DBNull.Value)
            {
                if (type == typeof(string) || type == typeof(LongText) || type == typeof(System.Drawing.Bitmap))
                    return string.Empty;
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                return null;
            }

            if (type == typeof(string) || type == typeof(LongText) || type == typeof(System.Drawing.Bitmap))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // bool is itself a primitive type, so this branch must come before the primitive
            // branch below, or booleans would go through Convert.ChangeType instead of
            // DbUtil.GetBoolean.
            if (type == typeof(bool))
                return DbUtil.GetBoolean(value);
            // Numbers, decimals and dates are converted with the invariant culture, so a stored 5
            // read for an int field becomes int 5. A value that cannot be converted throws.
            if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            // Other types are written as JSON by ToDbValue; text that does not parse as the
            // field's type is returned as the raw string instead of failing.
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            try
            {
                return JsonConvert.DeserializeObject(text, type);
            }
            catch (Exception)
            {
                return text;
            }
        }

        private static void SetValues(ExtendableObject obj, ExtraFieldsTable table, List<EntityExtraField> fields, DataRow row)
        {
            // For a table named "Extra" this sets "Extra.Id" to the record Id, or to 0 when there
            // is no row, so a value of 0 shows that the object has no record yet.
            obj[table.Name + ".Id"] = row == null || row.IsNull("Id") ? 0 : Convert.ToInt32(row["Id"]);
            foreach (EntityExtraField field in fields)
            {
                // A field whose column is absent from the row is read as null and gets its type's
                // default, as does every field when row is null.
                object value = row != null && row.Table.Columns.Contains(field.Name) ? row[field.Name] : null;
                obj[table.Name + "." + field.Name] = FromDbValue(value, field);
            }
        }
        #endregion

        #region Save / Fill / Delete
        /// <summary>
        /// Writes the object's values of every extra table of one record per object: the record is
        /// updated when the object has one, inserted otherwise ("Name.Id" then holds its Id), so
        /// isNew changes nothing.
        /// </summary>
        public bool Save(T entity, bool isNew)
        {
            if (entity == null)
                return false;

            // Key fields come from LookupType, not from T, so an equivalent type's key fields
            // define EntityKey.
            string[] keyFields = GetKeyFields(LookupType);
            string key = GetKey(entity, keyFields);
            if (key == null)
                return false;

            try
            {
                // GetTables(false) may include multi-record tables when LoadMultiplerRecordTables
                // is set; they are skipped here, because Save writes one record per object.
                foreach (ExtraFieldsTable table in GetTables(false))
                {
                    if (table.AllowMultipleRegistries)
                        continue;

                    List<EntityExtraField> fields = GetFields(table);
                    // Creating the table and any missing columns first lets the SELECT, INSERT and
                    // UPDATE below name every field column.
                    EnsureTable(table, fields);
                    string tableName = table.GetFullTableName();

                    // Parameter @p_i holds the value of fields[i]. The INSERT column list and the
                    // UPDATE SET list are built over the same indexes, so each value lands in its
                    // own column.
                    var parameters = new List<DbParameter>();
                    parameters.Add(_currentDb.CreateParameter("@p_key", key));
                    for (int i = 0; i < fields.Count; i++)
                    {
                        parameters.Add(_currentDb.CreateParameter("@p_" + i, ToDbValue(entity[table.Name + "." + fields[i].Name], fields[i])));
                    }

                    object existing = _currentDb.ExecuteScalarCommand("SELECT Id FROM `" + tableName + "` WHERE `" + KeyColumn + "` = @p_key", _currentDb.CreateParameter("@p_key", key));
                    // No record exists for this key yet, so one is inserted with the key and every
                    // field value, even the default ones.
                    if (existing == null || existing == DBNull.Value)
                    {
                        string columns = "`" + KeyColumn + "`" + string.Concat(fields.Select(f => ", `" + f.Name + "`"));
                        string values = "@p_key" + string.Concat(Enumerable.Range(0, fields.Count).Select(i => ", @p_" + i));
                        // The new Id is read in the same command: outside a transaction each
                        // command may run on another pooled connection.
                        object id = _currentDb.ExecuteScalarCommand("INSERT INTO `" + tableName + "` (" + columns + ") VALUES (" + values + ");" +
                            (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "SELECT last_insert_rowid();" : "SELECT LAST_INSERT_ID();"), parameters.ToArray());
                        entity[table.Name + ".Id"] = Convert.ToInt32(id);
                    }
                    else
                    {
                        // With no fields there is nothing to set, so only the existing Id is
                        // copied into "Name.Id".
                        if (fields.Count > 0)
                        {
                            string sets = string.Join(", ", Enumerable.Range(0, fields.Count).Select(i => "`" + fields[i].Name + "` = @p_" + i));
                            _currentDb.ExecuteCommand("UPDATE `" + tableName + "` SET " + sets + " WHERE `" + KeyColumn + "` = @p_key", parameters.ToArray());
                        }
                        entity[table.Name + ".Id"] = Convert.ToInt32(existing);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Failures are logged and rethrown; tables already written earlier in the loop are
                // not undone here.
                throw;
            }
        }

        /// <summary>
        /// Reads the object's values from every extra table of one record per object.
        /// </summary>
        public void Fill(ref T entity)
        {
            // Passing no base table means any record with the object's key counts.
            Fill(ref entity, null);
        }

        /// <summary>
        /// As Fill, counting only records whose object is in baseTableName (for example
        /// SuspendedDocumentsHeaders for a suspended document) instead of the type's own table.
        /// </summary>
        public void Fill(ref T entity, string baseTableName)
        {
            if (entity == null)
                return;

            string[] keyFields = GetKeyFields(LookupType);
            string key = GetKey(entity, keyFields);
            // Without a key nothing is read, and the object's custom values are left as they were.
            if (key == null)
                return;

            try
            {
                foreach (ExtraFieldsTable table in GetTables(false))
                {
                    if (table.AllowMultipleRegistries)
                        continue;

                    string tableName = table.GetFullTableName();
                    List<EntityExtraField> fields = GetFields(table);
                    DataRow row = null;
                    // When the table does not exist yet, row stays null and SetValues writes
                    // defaults, so each one-record table's "Name.Id" and fields are set either
                    // way.
                    if (_currentDb.TableExists(tableName))
                    {
                        string sql = "SELECT x.* FROM `" + tableName + "` x";
                        // The inner join yields no row when baseTableName has no row with the same
                        // key, and the object then gets default values. GetKeyExpression rebuilds
                        // the key from baseTableName's own columns.
                        if (!string.IsNullOrEmpty(baseTableName))
                            sql += " INNER JOIN " + baseTableName + " ON " + GetKeyExpression(baseTableName, keyFields) + " = x.`" + KeyColumn + "`";
                        sql += " WHERE x.`" + KeyColumn + "` = @p_key";
                        row = _currentDb.GetDataRow(sql, _currentDb.CreateParameter("@p_key", key));
                    }
                    SetValues(entity, table, fields, row);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills every object of the list from the extra tables, one query per table.
        /// </summary>
        public void FillAll(IEnumerable<T> list)
        {
            if (list == null)
                return;
            string[] keyFields = GetKeyFields(LookupType);
            // Each key comes from the object's properties named by LookupType's key fields;
            // objects whose key is null are dropped in FillMany.
            FillMany(list.Where(o => o != null).Select(o => new KeyValuePair<string, ExtendableObject>(GetKey(o, keyFields), o)), null, null);
        }

        /// <summary>
        /// Fills every object of the dictionary from the extra tables, one query per table.
        /// </summary>
        public void FillAll<TKey>(IDictionary<TKey, T> dictionary)
        {
            if (dictionary == null)
                return;
            string[] keyFields = GetKeyFields(LookupType);
            FillMany(dictionary.Values.Where(o => o != null).Select(o => new KeyValuePair<string, ExtendableObject>(GetKey(o, keyFields), o)), null, null);
        }

        /// <summary>
        /// Fills the rows of a list (report rows of T or of an equivalent type, matched by the key
        /// properties of T) with the values of the records whose object, in T's own table, meets
        /// whereClause (written against that table, for example DocumentsHeaders).
        /// </summary>
        public void FillAll<TItem>(IEnumerable<TItem> list, string whereClause, IDbDataParameter[] parameters) where TItem : ExtendableObject
        {
            if (list == null)
                return;
            string[] keyFields = GetKeyFields(LookupType);
            // TItem may differ from T. GetKey reads properties of the same names on each row's own
            // type, and a property missing there adds an empty segment to the key.
            FillMany(list.Where(o => o != null).Select(o => new KeyValuePair<string, ExtendableObject>(GetKey(o, keyFields), o)), whereClause, parameters);
        }

        /// <summary>
        /// As the list overload, matching the objects by the dictionary's key (the object's key as
        /// text, for example the Guid).
        /// </summary>
        public void FillAll<TKey, TItem>(IDictionary<TKey, TItem> dictionary, string whereClause, IDbDataParameter[] parameters) where TItem : ExtendableObject
        {
            if (dictionary == null)
                return;
            // The dictionary key, converted with the invariant culture, is used directly as
            // EntityKey, so its text must match what GetKey would give (letter case aside).
            FillMany(dictionary.Where(p => p.Value != null).Select(p => new KeyValuePair<string, ExtendableObject>(Convert.ToString(p.Key, CultureInfo.InvariantCulture), p.Value)), whereClause, parameters);
        }

        private void FillMany(IEnumerable<KeyValuePair<string, ExtendableObject>> objects, string whereClause, IDbDataParameter[] parameters)
        {
            // Objects are grouped by key ignoring case, so several objects sharing one key, such
            // as two report rows of the same document, are all filled from the same record.
            var byKey = new Dictionary<string, List<ExtendableObject>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var pair in objects)
            {
                if (pair.Key == null)
                    continue;
                List<ExtendableObject> entries;
                if (!byKey.TryGetValue(pair.Key, out entries))
                    byKey.Add(pair.Key, entries = new List<ExtendableObject>());
                entries.Add(pair.Value);
            }
            // No object has a key, so no query is run.
            if (byKey.Count == 0)
                return;

            Type lookupType = LookupType;
            string[] keyFields = GetKeyFields(lookupType);
            string baseTable = GetBaseTable(lookupType);

            try
            {
                foreach (ExtraFieldsTable table in GetTables(false))
                {
                    if (table.AllowMultipleRegistries)
                        continue;

                    string tableName = table.GetFullTableName();
                    List<EntityExtraField> fields = GetFields(table);
                    // Extra-table rows indexed by EntityKey, ignoring case as byKey does; the
                    // index is rebuilt for each table.
                    var rows = new Dictionary<string, DataRow>(StringComparer.InvariantCultureIgnoreCase);
                    if (_currentDb.TableExists(tableName))
                    {
                        string sql = "SELECT x.* FROM `" + tableName + "` x";
                        DataTable dt;
                        // The whereClause applies only when the type has a base table to join.
                        // Otherwise the clause and its parameters are ignored, and the whole extra
                        // table is read.
                        if (!string.IsNullOrWhiteSpace(whereClause) && baseTable != null)
                        {
                            // Surrounding spaces and trailing semicolons are trimmed from the
                            // clause, so it can end the generated statement.
                            sql += " INNER JOIN " + baseTable + " ON " + GetKeyExpression(baseTable, keyFields) + " = x.`" + KeyColumn + "`" +
                                   " WHERE " + whereClause.Trim().TrimEnd(';');
                            dt = _currentDb.GetDataTable(sql, parameters ?? new IDbDataParameter[0]);
                        }
                        else
                        {
                            dt = _currentDb.GetDataTable(sql);
                        }

                        foreach (DataRow row in dt.Rows)
                        {
                            string rowKey = row.IsNull(KeyColumn) ? null : row[KeyColumn].ToString();
                            // Rows with a NULL key are skipped, and when a key repeats, the first
                            // row read is kept.
                            if (rowKey != null && !rows.ContainsKey(rowKey))
                                rows.Add(rowKey, row);
                        }
                    }

                    // Every grouped object is written, even without a matching row, so objects
                    // outside the filter get defaults and a "Name.Id" of 0.
                    foreach (var pair in byKey)
                    {
                        DataRow row;
                        rows.TryGetValue(pair.Key, out row);
                        foreach (ExtendableObject obj in pair.Value)
                            SetValues(obj, table, fields, row);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        private string GetKeyExpression(string baseTable, string[] keyFields)
        {
            // A single key field compares the column itself, e.g. DocumentsHeaders.Guid. Several
            // fields are joined with '|', with NULLs as empty text, to match GetKey: columns
            // holding 'FT' and 12 give 'FT|12'.
            if (keyFields.Length == 1)
                return baseTable + "." + keyFields[0];
            if (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                return string.Join(" || '|' || ", keyFields.Select(f => "IFNULL(" + baseTable + "." + f + ", '')"));
            return "CONCAT_WS('|', " + string.Join(", ", keyFields.Select(f => "IFNULL(" + baseTable + "." + f + ", '')")) + ")";
        }

        /// <summary>
        /// Removes the object's records from all its extra tables, and the extra table references
        /// of a document or document line.
        /// </summary>
        public bool Delete(T entity)
        {
            if (entity == null)
                return false;

            string key = GetKey(entity, GetKeyFields(LookupType));
            if (key == null)
                return false;

            try
            {
                // GetTables(true) includes multi-record tables, and the DELETE removes every row
                // with the key, so all of the object's records go.
                foreach (ExtraFieldsTable table in GetTables(true))
                {
                    string tableName = table.GetFullTableName();
                    // Tables never created are skipped, so an object without extra data runs no
                    // DELETE on them.
                    if (_currentDb.TableExists(tableName))
                        _currentDb.ExecuteCommand("DELETE FROM `" + tableName + "` WHERE `" + KeyColumn + "` = @p_key", _currentDb.CreateParameter("@p_key", key));
                }

                Guid docGuid;
                string detailGuid;
                if (GetReferenceOwner(entity, out docGuid, out detailGuid))
                {
                    // For a document, every reference row with its Guid is removed, header and
                    // lines alike; for a line, only that line's rows.
                    if (detailGuid == null)
                        _currentDb.ExecuteCommand("DELETE FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid", _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()));
                    else
                        _currentDb.ExecuteCommand("DELETE FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid = @p_detailGuid",
                            _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()), _currentDb.CreateParameter("@p_detailGuid", detailGuid));
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Unlike Save and Fill, a failure here is logged and reported as false rather than
                // rethrown; records deleted before the failure stay deleted.
                return false;
            }
        }
        #endregion

        #region Extra table references (documents)
        /// <summary>
        /// The document Guid and, for a line, the line Guid under which the references are kept.
        /// </summary>
        private static bool GetReferenceOwner(ExtendableObject entity, out Guid docGuid, out string detailGuid)
        {
            // A line is tested before a document, so an object that is both is treated as a line.
            var detail = entity as SalesDocumentDetail;
            if (detail != null)
            {
                docGuid = detail.DocumentGuid;
                detailGuid = detail.Guid.ToString();
                return true;
            }

            var document = entity as ItemTransactionDocument;
            if (document != null)
            {
                docGuid = document.Guid;
                detailGuid = null;
                return true;
            }

            // Other types keep no references; Delete and SaveExtraTableReference then leave the
            // reference table alone.
            docGuid = Guid.Empty;
            detailGuid = null;
            return false;
        }

        /// <summary>
        /// Removes the extra table references of all lines of a document (before its lines are
        /// saved again).
        /// </summary>
        public void DeleteAllDetails(Guid documentGuid)
        {
            try
            {
                // Header references (DetailGuid NULL) are kept; only the lines' rows go.
                _currentDb.ExecuteCommand("DELETE FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid IS NOT NULL",
                    _currentDb.CreateParameter("@p_docGuid", documentGuid.ToString()));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Stores the references of a document or line ("ExtraTableReferences.Name.Id" other than 0)
        /// in DocumentExtraFieldReference, replacing the ones it had.
        /// </summary>
        public void SaveExtraTableReference(T entity, bool isNew)
        {
            Guid docGuid;
            string detailGuid;
            if (entity == null || !GetReferenceOwner(entity, out docGuid, out detailGuid))
                return;

            try
            {
                // A new document or line has no rows yet, so old rows are deleted only on update.
                // A header update removes only the header's own rows, leaving line rows to
                // DeleteAllDetails or to each line's save.
                if (!isNew)
                {
                    if (detailGuid == null)
                        _currentDb.ExecuteCommand("DELETE FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid IS NULL", _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()));
                    else
                        _currentDb.ExecuteCommand("DELETE FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid = @p_detailGuid",
                            _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()), _currentDb.CreateParameter("@p_detailGuid", detailGuid));
                }

                foreach (var pair in entity.CustomValues.ToList())
                {
                    // Only keys of the form ExtraTableReferences.<table>.Id, in any letter case,
                    // are references; other custom values are ignored.
                    if (pair.Key == null || !pair.Key.StartsWith(ReferencesPrefix, StringComparison.InvariantCultureIgnoreCase) || !pair.Key.EndsWith(".Id", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    // A null or 0 Id means no record is referenced, and no row is written. A value
                    // that is not a number throws, and the exception is logged and rethrown.
                    int registryId = pair.Value == null ? 0 : Convert.ToInt32(pair.Value, CultureInfo.InvariantCulture);
                    if (registryId == 0)
                        continue;

                    // The prefix and the ".Id" suffix are cut off:
                    // "ExtraTableReferences.Extra1.Id" gives "Extra1".
                    string tableName = pair.Key.Substring(ReferencesPrefix.Length, pair.Key.Length - ReferencesPrefix.Length - ".Id".Length);
                    // A header row gets DetailGuid NULL, which is what FillExtraTableReference and
                    // DeleteAllDetails test for.
                    _currentDb.ExecuteCommand("INSERT INTO " + ReferencesTable + " (BaseTypeName, DetailGuid, DocGuid, ExtraFieldRegistryId) VALUES (@p_baseTypeName, @p_detailGuid, @p_docGuid, @p_registryId)",
                        _currentDb.CreateParameter("@p_baseTypeName", tableName),
                        _currentDb.CreateParameter("@p_detailGuid", (object)detailGuid ?? DBNull.Value),
                        _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()),
                        _currentDb.CreateParameter("@p_registryId", registryId));
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the references of a document (detailGuid null) or of one of its lines into
        /// "ExtraTableReferences.Name.Id".
        /// </summary>
        public void FillExtraTableReference(ref T entity, Guid documentGuid, string detailGuid)
        {
            if (entity == null)
                return;

            try
            {
                DataTable dt;
                // A null detailGuid reads the header's references; otherwise the references of
                // that line are read.
                if (detailGuid == null)
                    dt = _currentDb.GetDataTable("SELECT BaseTypeName, ExtraFieldRegistryId FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid IS NULL",
                        _currentDb.CreateParameter("@p_docGuid", documentGuid.ToString()));
                else
                    dt = _currentDb.GetDataTable("SELECT BaseTypeName, ExtraFieldRegistryId FROM " + ReferencesTable + " WHERE DocGuid = @p_docGuid AND DetailGuid = @p_detailGuid",
                        _currentDb.CreateParameter("@p_docGuid", documentGuid.ToString()), _currentDb.CreateParameter("@p_detailGuid", detailGuid));

                foreach (DataRow row in dt.Rows)
                {
                    // Rows without a table name are skipped, and a NULL registry Id is stored as
                    // 0. Reference values already on the object but not found here are left
                    // unchanged.
                    if (row.IsNull("BaseTypeName"))
                        continue;
                    entity[ReferencesPrefix + row["BaseTypeName"] + ".Id"] = row.IsNull("ExtraFieldRegistryId") ? 0 : Convert.ToInt32(row["ExtraFieldRegistryId"]);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// As the Guid overload, from references already read for the whole document (rows of
        /// DocumentExtraFieldReference with BaseTypeName, DetailGuid and ExtraFieldRegistryId); only
        /// those of the given line (or of the header when detailGuid is null) are taken.
        /// </summary>
        public void FillExtraTableReference<TReference>(ref T entity, IEnumerable<TReference> references, string detailGuid)
        {
            if (entity == null || references == null)
                return;

            // Properties are looked up by name, so any reference class with BaseTypeName and
            // ExtraFieldRegistryId works; if either is missing, nothing is filled. Without a
            // DetailGuid property, every reference counts as a header reference.
            var baseTypeNameProperty = typeof(TReference).GetProperty("BaseTypeName");
            var detailGuidProperty = typeof(TReference).GetProperty("DetailGuid");
            var registryIdProperty = typeof(TReference).GetProperty("ExtraFieldRegistryId");
            if (baseTypeNameProperty == null || registryIdProperty == null)
                return;

            foreach (TReference reference in references)
            {
                if (reference == null)
                    continue;

                object referenceDetail = detailGuidProperty == null ? null : detailGuidProperty.GetValue(reference, null);
                string referenceDetailGuid = referenceDetail == null ? null : referenceDetail.ToString();
                // An empty DetailGuid is treated like null, so header references match a null
                // detailGuid. The comparison ignores case, so Guid text in either letter case
                // matches.
                if (string.IsNullOrEmpty(referenceDetailGuid))
                    referenceDetailGuid = null;
                if (!string.Equals(referenceDetailGuid, detailGuid, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                object baseTypeName = baseTypeNameProperty.GetValue(reference, null);
                if (baseTypeName == null)
                    continue;
                object registryId = registryIdProperty.GetValue(reference, null);
                // A null registry Id is stored as 0, as in the Guid overload.
                entity[ReferencesPrefix + baseTypeName + ".Id"] = registryId == null ? 0 : Convert.ToInt32(registryId, CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
