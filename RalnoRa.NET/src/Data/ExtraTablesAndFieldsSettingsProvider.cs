/*
 * Reads and writes rows of the ExtraTablesAndFieldsSettings table and their links in
 * AssetsGroupPermissions, through one DbUniversal chosen at construction. Read methods run a
 * parameterized query and copy each column into a settings entity, mostly skipping NULLs; one
 * GetAll overload also filters rows by a user's and group's permission, and GetAllInDocuments
 * builds on it. Save inserts or updates a row, and its update path clears the row's group links,
 * so SaveAssetsGroupPermissions must follow it for each group. Insert saves a whole list inside
 * one transaction. Every failure is logged, then either rethrown or turned into null or false,
 * depending on the method.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Data
{

    public class ExtraTablesAndFieldsSettingsProvider
    {
        /// <summary>
        /// The DbUniversal that every query and command in this class goes through; it is set once
        /// in a constructor and never reassigned.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Reads Db.CurrentDatabase once, here, so this instance keeps that database even if
        /// Db.CurrentDatabase later refers to another one.
        /// </summary>
        public ExtraTablesAndFieldsSettingsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given DbUniversal, which lets a caller share one database object, or an open
        /// transaction, with other providers, as GetGroups does when it hands _currentDb to
        /// UserGroupProvider.
        /// </summary>
        public ExtraTablesAndFieldsSettingsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Looks up one settings row by its key and returns null when GetDataRow yields no row;
        /// exceptions are logged and rethrown.
        /// </summary>
        public RalnoRa.Entities.ExtraTablesAndFieldsSettings Get(string guid)
        {
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;

            System.Data.DataRow dr;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            // The SELECT leaves out Guid, so the entity's Guid is filled from the argument further
            // down instead.
            string sql = "SELECT " +
                " Description, UserId, AssetsType, PermissionType, Data, TypeName, AllowInDocuments " +
                " FROM ExtraTablesAndFieldsSettings WHERE Guid = @p_guid";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);
                dr = _currentDb.GetDataRow(sql, parameters);
                if (dr != null)
                {
                    Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();
                    Entity.Guid = guid;

                    // Each column is copied only when it is not NULL, so a NULL leaves the entity
                    // property at the entity type's own default.
                    if (!dr.IsNull("Description"))
                    {
                        Entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("UserId"))
                    {
                        // The value goes through ToString before Convert.ToInt32, so it parses
                        // whatever numeric type the driver returns; for example 42 becomes "42"
                        // and then 42, while non-numeric text would throw FormatException.
                        Entity.UserId = Convert.ToInt32(dr["UserId"].ToString());
                    }

                    if (!dr.IsNull("AssetsType"))
                    {
                        // The cast accepts any integer, whether or not AssetsType defines a member
                        // with that value.
                        Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
                    }

                    if (!dr.IsNull("PermissionType"))
                    {
                        Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                    }

                    if (!dr.IsNull("Data"))
                    {
                        Entity.Data = dr["Data"].ToString();
                    }

                    if (!dr.IsNull("TypeName"))
                    {
                        Entity.TypeName = dr["TypeName"].ToString();
                    }

                    if (!dr.IsNull("AllowInDocuments"))
                    {
                        // Convert.ToBoolean accepts a bool and also a number, giving false for 0
                        // and true for any other value.
                        Entity.AllowInDocuments = Convert.ToBoolean(dr["AllowInDocuments"]);
                    }

                    return Entity;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Rethrown after logging, so callers see the failure; a missing row is not an
                // error and yields null instead.
                throw ex;
            }
        }

        /// <summary>
        /// Finds a setting by its Description (passed as fieldName), TypeName and AssetsType
        /// together. Only the single row that GetDataRow returns is mapped, and null means nothing
        /// matched.
        /// </summary>
        public RalnoRa.Entities.ExtraTablesAndFieldsSettings Get(string fieldName, string typeName, int assetsType)
        {
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;

            System.Data.DataRow dr;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[3];
            string sql = "SELECT " +
                " Guid, " +
                "Description, UserId, AssetsType, PermissionType, Data, TypeName, AllowInDocuments " +
                " FROM ExtraTablesAndFieldsSettings WHERE Description = @p_fieldName AND TypeName = @p_typeName AND AssetsType = @p_assetsType";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_fieldName", fieldName);
                parameters[1] = _currentDb.CreateParameter("@p_typeName", typeName);
                parameters[2] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                dr = _currentDb.GetDataRow(sql, parameters);
                if (dr != null)
                {
                    Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();

                    // Guid comes from the row here, because the caller did not supply it.
                    if (!dr.IsNull("Guid"))
                    {
                        Entity.Guid = dr["Guid"].ToString();
                    }

                    if (!dr.IsNull("Description"))
                    {
                        Entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("UserId"))
                    {
                        Entity.UserId = Convert.ToInt32(dr["UserId"].ToString());
                    }

                    if (!dr.IsNull("AssetsType"))
                    {
                        Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
                    }

                    if (!dr.IsNull("PermissionType"))
                    {
                        Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                    }

                    if (!dr.IsNull("Data"))
                    {
                        Entity.Data = dr["Data"].ToString();
                    }

                    if (!dr.IsNull("TypeName"))
                    {
                        Entity.TypeName = dr["TypeName"].ToString();
                    }

                    if (!dr.IsNull("AllowInDocuments"))
                    {
                        Entity.AllowInDocuments = Convert.ToBoolean(dr["AllowInDocuments"]);
                    }

                    return Entity;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads every row unfiltered. Unlike most lookups here it swallows errors: a failure is
        /// logged and returns null, while an empty table returns an empty list, so callers must
        /// handle both.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> GetAll()
        {
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;
            System.Data.DataRow dr;
            string sql = "SELECT * FROM ExtraTablesAndFieldsSettings";

            try
            {
                System.Data.DataTable dt = _currentDb.GetDataTable(sql);
                System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> result = new System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];

                    Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();

                    // Guid is read without a null check; a NULL would become an empty string,
                    // since DBNull gives "" from ToString.
                    Entity.Guid = dr["Guid"].ToString();

                    if (!dr.IsNull("Description"))
                    {
                        Entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("UserId"))
                    {
                        Entity.UserId = Convert.ToInt32(dr["UserId"].ToString());
                    }

                    if (!dr.IsNull("AssetsType"))
                    {
                        Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
                    }

                    if (!dr.IsNull("PermissionType"))
                    {
                        Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                    }

                    if (!dr.IsNull("Data"))
                    {
                        Entity.Data = dr["Data"].ToString();
                    }

                    if (!dr.IsNull("TypeName"))
                    {
                        Entity.TypeName = dr["TypeName"].ToString();
                    }

                    if (!dr.IsNull("AllowInDocuments"))
                    {
                        Entity.AllowInDocuments = Convert.ToBoolean(dr["AllowInDocuments"]);
                    }

                    result.Add(Entity);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Same mapping as GetAll() but limited to one asset type; errors are logged and rethrown
        /// rather than turned into null.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> GetAll(AssetsType assetsType)
        {
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;
            System.Data.DataRow dr;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string sql = "SELECT * FROM ExtraTablesAndFieldsSettings WHERE AssetsType = @p_assetsType";


            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                System.Data.DataTable dt = _currentDb.GetDataTable(sql, parameters);
                System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> result = new System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];

                    Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();

                    Entity.Guid = dr["Guid"].ToString();

                    if (!dr.IsNull("Description"))
                    {
                        Entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("UserId"))
                    {
                        Entity.UserId = Convert.ToInt32(dr["UserId"].ToString());
                    }

                    if (!dr.IsNull("AssetsType"))
                    {
                        Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
                    }

                    if (!dr.IsNull("PermissionType"))
                    {
                        Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                    }

                    if (!dr.IsNull("Data"))
                    {
                        Entity.Data = dr["Data"].ToString();
                    }

                    if (!dr.IsNull("TypeName"))
                    {
                        Entity.TypeName = dr["TypeName"].ToString();
                    }

                    if (!dr.IsNull("AllowInDocuments"))
                    {
                        Entity.AllowInDocuments = Convert.ToBoolean(dr["AllowInDocuments"]);
                    }

                    result.Add(Entity);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Filters on type name and on an asset type given as an int, with no permission check, so
        /// every matching row is returned whoever owns it.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> GetAll(string typeName, int assetsType)
        {
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;
            System.Data.DataRow dr;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[2];
            string sql = "SELECT * FROM ExtraTablesAndFieldsSettings WHERE TypeName = @p_typeName AND AssetsType = @p_assetsType";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_typeName", typeName);
                parameters[1] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                System.Data.DataTable dt = _currentDb.GetDataTable(sql, parameters);
                System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> result = new System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];
                    Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();

                    Entity.Guid = dr["Guid"].ToString();

                    if (!dr.IsNull("Description"))
                    {
                        Entity.Description = dr["Description"].ToString();
                    }

                    if (!dr.IsNull("UserId"))
                    {
                        Entity.UserId = Convert.ToInt32(dr["UserId"].ToString());
                    }

                    if (!dr.IsNull("AssetsType"))
                    {
                        Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
                    }

                    if (!dr.IsNull("PermissionType"))
                    {
                        Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
                    }

                    if (!dr.IsNull("Data"))
                    {
                        Entity.Data = dr["Data"].ToString();
                    }

                    if (!dr.IsNull("TypeName"))
                    {
                        Entity.TypeName = dr["TypeName"].ToString();
                    }

                    if (!dr.IsNull("AllowInDocuments"))
                    {
                        Entity.AllowInDocuments = Convert.ToBoolean(dr["AllowInDocuments"]);
                    }

                    result.Add(Entity);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Gathers the settings that may appear in documents, as seen by the given user and group.
        /// It first collects the distinct TypeName values of rows with AllowInDocuments = 1 across
        /// all asset types, then runs the permission-aware GetAll for each name with
        /// AssetsType.ExtraTable and onlyInDocuments true, appending results in the order the names
        /// were first met.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> GetAllInDocuments(int userId, int groupId)
        {
            try
            {
                // Only TypeName is selected here; full rows and the permission filtering come from
                // the per-type query below.
                System.Data.DataTable dt = _currentDb.GetDataTable("SELECT TypeName FROM ExtraTablesAndFieldsSettings WHERE AllowInDocuments = 1");
                System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> result = new System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings>();
                var typeNames = new System.Collections.Generic.List<string>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var dr = dt.Rows[i];
                    // Rows with a NULL TypeName are skipped, because the per-type query needs a
                    // name to match on; each name is queried once, as that query lists all its settings.
                    if (!dr.IsNull("TypeName") && !typeNames.Contains(dr["TypeName"].ToString()))
                    {
                        typeNames.Add(dr["TypeName"].ToString());
                    }
                }

                foreach (string typeName in typeNames)
                {
                    // A row allowed in documents but of another asset type still adds its name
                    // above, yet this query returns only ExtraTable rows, so such a name can
                    // contribute nothing.
                    var settings = GetAll(typeName, AssetsType.ExtraTable, userId, groupId, true);
                    result.AddRange(settings);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the settings of one type name and asset type that the given user may see.
        /// PermissionType 0 means visible to all, 1 only to the row's UserId, and 2 only to groups
        /// linked to that Guid in AssetsGroupPermissions. Example: user 5 in group 3 sees a type 2
        /// row linked to groups 3 and 7, but not a type 1 row owned by user 8.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> GetAll(string typeName, AssetsType assetsType, int userId, int groupId, bool onlyInDocuments = false)
        {
            var result = new System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings>();
            RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[4];
            string allowInDocumentCondition = "";
            if (onlyInDocuments)
            {
                // Appended after the join, so it filters the outer T1 rows rather than the inner
                // permission subquery.
                allowInDocumentCondition = " WHERE AllowInDocuments = 1 ";
            }
            // The inner subquery picks the visible Guids and the outer join on T1 fetches their
            // columns. Its LEFT JOIN keeps settings that have no group rows, so types 0 and 1
            // still match, and DISTINCT folds the one row per linked group back into one Guid: a
            // type 2 row linked to groups 3 and 7 gives two joined rows, only the group 3 row
            // passes for groupId 3, and one Guid results. AssetsType is not selected, so it stays
            // at its default on these entities.
            string sql = "SELECT T1.Guid, T1.Description, T1.Data, T1.UserId, T1.PermissionType, T1.AllowInDocuments, T1.TypeName " +
                "FROM" +
                "    ExtraTablesAndFieldsSettings AS T1" +
                "    INNER JOIN" +
                "    (SELECT distinct f.Guid" +
                "        FROM ExtraTablesAndFieldsSettings f LEFT JOIN assetsgrouppermissions a on f.Guid = a.Guid" +
                "        WHERE" +
                "            f.TypeName = @p_typeName AND" +
                "            f.AssetsType = @p_assetsType AND" +
                "            (PermissionType = 0 OR" +
                "            (PermissionType = 1 and f.UserId = @p_userId) OR" +
                "            (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid" + allowInDocumentCondition + ";";

            // Declared outside the using so the catch block can still reach the reader.
            System.Data.Common.DbDataReader dr = null;

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_typeName", typeName);
                parameters[1] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                parameters[2] = _currentDb.CreateParameter("@p_userId", userId);
                parameters[3] = _currentDb.CreateParameter("@p_groupId", groupId);

                using (dr = _currentDb.GetDataReader(sql, parameters))
                {
                    // A null reader, or one with no rows, leaves the list empty rather than
                    // failing.
                    if (dr != null && dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            Entity = new RalnoRa.Entities.ExtraTablesAndFieldsSettings();
                            // Guid is read without a DBNull check.
                            Entity.Guid = dr.GetString(dr.GetOrdinal("Guid"));
                            if (!dr.IsDBNull(dr.GetOrdinal("Description")))
                                Entity.Description = dr.GetString(dr.GetOrdinal("Description"));
                            if (!dr.IsDBNull(dr.GetOrdinal("UserId")))
                                Entity.UserId = dr.GetInt32(dr.GetOrdinal("UserId"));
                            // PermissionType, AllowInDocuments and TypeName are also read with no
                            // DBNull check, so a NULL in any of them makes the typed getter throw;
                            // the catch then logs and rethrows.
                            Entity.PermissionType = dr.GetInt32(dr.GetOrdinal("PermissionType"));
                            if (!dr.IsDBNull(dr.GetOrdinal("Data")))
                                Entity.Data = dr.GetString(dr.GetOrdinal("Data"));
                            Entity.AllowInDocuments = dr.GetBoolean(dr.GetOrdinal("AllowInDocuments"));
                            Entity.TypeName = dr.GetString(dr.GetOrdinal("TypeName"));
                            result.Add(Entity);
                        }

                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Closes the reader only if it was opened and is still open, before logging and
                // rethrowing.
                if ((dr != null) && !dr.IsClosed)
                {
                    dr.Close();
                    dr?.Dispose();
                }
                Log.Write(ex);
                throw ex;

            }
        }

        /// <summary>
        /// Returns just the Guid column for rows of one type name and asset type; a failure is
        /// logged and returns null, not an empty list.
        /// </summary>
        public System.Collections.Generic.List<string> GetAllGuids(string typeName, int assetsType)
        {
            try
            {
                System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_typeName", typeName);
                parameters[1] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                
                string sql = "SELECT guid FROM ExtraTablesAndFieldsSettings WHERE TypeName = @p_typeName AND AssetsType = @p_assetsType";
                System.Data.DataTable dt = _currentDb.GetDataTable(sql, parameters);
                System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The query selects guid in lower case; DataTable column lookup falls back to
                    // a case-insensitive match, so "Guid" still finds it.
                    string guid = dt.Rows[i]["Guid"].ToString();
                    result.Add(guid);
                }

                return result;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the settings row and its group links by the entity's Guid, in one command of two
        /// statements. It returns true whenever no exception occurs, even when no row had that
        /// Guid; a null entity throws inside the try and so yields false.
        /// </summary>
        public bool Delete(RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity)
        {
            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string sql = "DELETE from ExtraTablesAndFieldsSettings WHERE Guid = @p_guid;" +
                "DELETE from AssetsGroupPermissions WHERE Guid = @p_guid;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Same as the entity overload, but takes the key directly.
        /// </summary>
        public bool Delete(string guid)
        {
            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string sql = "DELETE from ExtraTablesAndFieldsSettings WHERE Guid = @p_guid;" +
                "DELETE from AssetsGroupPermissions WHERE Guid = @p_guid;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);
                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// isNew chooses between an insert-or-update and a plain update. Errors from either branch
        /// are logged and turned into false rather than propagated, which is why Insert checks the
        /// return value.
        /// </summary>
        public bool Save(RalnoRa.Entities.ExtraTablesAndFieldsSettings Entity, bool isNew)
        {
            try
            {
                System.Data.Common.DbParameter[] parameters;
                string sql;
                if (isNew)
                {
                    parameters = new System.Data.Common.DbParameter[8];
                    // ON DUPLICATE KEY UPDATE turns an insert with an existing key into an update
                    // of every column, so saving as new twice does not fail on the key; this
                    // branch leaves the row's AssetsGroupPermissions untouched.
                    sql = "INSERT INTO ExtraTablesAndFieldsSettings (Guid, Description, UserId, AssetsType, PermissionType, Data, TypeName, AllowInDocuments) " +
                        "VALUES(@p_guid, @p_description, @p_userId, @p_assetsType, @p_permissionType, @p_data, @p_typeName, @p_allowindocuments) " +
                        "ON DUPLICATE KEY UPDATE " +
                        "Guid = @p_guid, Description = @p_description, UserId = @p_userId, AssetsType = @p_assetsType, PermissionType = @p_permissionType, Data = @p_data, TypeName = @p_typeName, AllowInDocuments = @p_allowindocuments";

                    parameters[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                    parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    parameters[2] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                    parameters[3] = _currentDb.CreateParameter("@p_assetsType", Entity.AssetsType);
                    parameters[4] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                    parameters[5] = _currentDb.CreateParameter("@p_data", Entity.Data);
                    parameters[6] = _currentDb.CreateParameter("@p_typeName", Entity.TypeName);
                    parameters[7] = _currentDb.CreateParameter("@p_allowindocuments", Entity.AllowInDocuments);
                    _currentDb.ExecuteCommand(sql, parameters);


                }
                else
                {
                    parameters = new System.Data.Common.DbParameter[8];
                    // Besides updating the row, this command deletes all of its group links, so
                    // after Save with isNew false the caller must add the groups again with
                    // SaveAssetsGroupPermissions; links added before this call are lost. An
                    // unknown Guid updates nothing and still returns true.
                    sql = "UPDATE ExtraTablesAndFieldsSettings " +
                        "  SET        Description = @p_description, UserId = @p_userId, AssetsType = @p_assetsType, PermissionType = @p_permissionType, Data = @p_data, TypeName = @p_typeName, AllowInDocuments = @p_allowindocuments " +
                        "   WHERE         Guid = @p_guid;" +
                        "DELETE FROM AssetsGroupPermissions WHERE Guid = @p_guid;";

                    parameters[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                    parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    parameters[2] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                    parameters[3] = _currentDb.CreateParameter("@p_assetsType", Entity.AssetsType);
                    parameters[4] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                    parameters[5] = _currentDb.CreateParameter("@p_data", Entity.Data);
                    parameters[6] = _currentDb.CreateParameter("@p_typeName", Entity.TypeName);
                    parameters[7] = _currentDb.CreateParameter("@p_allowindocuments", Entity.AllowInDocuments);
                    _currentDb.ExecuteCommand(sql, parameters);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Adds one link row giving groupId access to the setting with this Guid, which the
        /// permission query in GetAll uses when PermissionType is 2. Each call inserts a new row;
        /// failures are logged and return false.
        /// </summary>
        public bool SaveAssetsGroupPermissions(string guid, int groupId, bool isNew)
        {
            try
            {
                System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[2];

                string sql = "INSERT into AssetsGroupPermissions (Guid, GroupId) VALUES(@p_guid, @p_groupId)";
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);
                parameters[1] = _currentDb.CreateParameter("@p_groupId", groupId);
                _currentDb.ExecuteCommand(sql, parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Lists the groups linked to a setting, loading each group through a UserGroupProvider on
        /// the same database; errors are logged and rethrown.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RalnoRa.Entities.UserGroupBE> GetGroups(string guid)
        {
            System.Collections.ObjectModel.ObservableCollection<RalnoRa.Entities.UserGroupBE> groups = new System.Collections.ObjectModel.ObservableCollection<RalnoRa.Entities.UserGroupBE>();
            System.Data.DataRow dr;

            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string sql = "SELECT * FROM assetsgrouppermissions WHERE Guid = @p_guid;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);
                System.Data.DataTable dt = _currentDb.GetDataTable(sql, parameters);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dt.Rows[i];
                    // A NULL GroupId leaves 0 here, and Get is still called with 0 and its result
                    // added.
                    int groupId = 0;
                    if (!dr.IsNull("GroupId"))
                    {
                        groupId = Convert.ToInt32(dr["GroupId"].ToString());
                    }

                    // A new provider is created for each row; all of them share _currentDb.
                    var groupProvider = new UserGroupProvider(_currentDb);
                    groups.Add(groupProvider.Get(groupId));
                }

                return groups;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Saves all items as new inside one transaction, committing only after the loop ends. An
        /// exception that reaches this method rolls everything back before it is rethrown. Save
        /// catches its own errors and returns false, so a failed row is raised here as such an
        /// exception and nothing of the list is kept.
        /// </summary>
        public void Insert(System.Collections.Generic.List<RalnoRa.Entities.ExtraTablesAndFieldsSettings> data)
        {
            // Started before the try, so a failure to start is not followed by the rollback in the
            // catch below.
            _currentDb.StartTransaction();
            try
            {
                foreach (var item in data)
                {
                    // Each Save runs through _currentDb, the same database the transaction was
                    // begun on. The first false ends the loop, so later items are never tried.
                    if (!Save(item, true))
                        throw new Exception("Extra table or field not saved: " + item.Description);
                }

                // An empty list reaches here at once and commits a transaction that did no work.
                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
