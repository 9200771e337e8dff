/*
 * Maps EmailConfigurationUsage rows, which assign an email configuration, a layout and a recipient
 * list to a mailing function for a given scope, using SQL on a DbUniversal context. A row is
 * identified by the triple of entity type, entity id and function, and both save paths overwrite a
 * row by deleting that triple before inserting. Lookups resolve the most specific row for a user
 * and terminal, with an entity id of 0 acting as a wildcard within its type. Layout and Recipients
 * are stored as JSON and converted back in GetFromDataRow, which every read path uses. Errors are
 * logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class EmailConfigurationUsageProvider : IEntityProvider<EmailConfigurationUsage>, IEntityProvider<EmailConfigurationUsage, string>
    {
        /// <summary>
        /// Database context that every query runs against. The parameterless constructor uses
        /// Db.CurrentDatabase.
        /// </summary>
        private DbUniversal _currentDb;

        public EmailConfigurationUsageProvider() : this(Db.CurrentDatabase)
        {

        }

        public EmailConfigurationUsageProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public bool Delete(EmailConfigurationUsage entity)
        {
            // Removes only the row matching all three key parts. Rows for the same function in
            // other scopes stay.
            string sql =
                @"
                DELETE FROM emailconfigurationusage
                WHERE
                  EntityTypeId = @p_entitytypeId
                  AND EntityId = @p_entityId
                  AND FunctionId = @p_functionId;";

            DbParameter[] parameters = new DbParameter[] {
                _currentDb.CreateParameter("@p_entitytypeId", entity.EntityType),
                _currentDb.CreateParameter("@p_entityId", entity.EntityId),
                _currentDb.CreateParameter("@p_functionId", entity.Function)
            };

            try
            {
                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public EmailConfigurationUsage Get(string keyId)
        {
            int idFunctionInt;
            // Two key formats are accepted. A bare integer that is a defined FunctionsMailling
            // value resolves for the current user and IniFile.Terminal. Otherwise the key must
            // read "userId,terminalId,function", so "12,3,4" calls Get(12, 3,
            // (FunctionsMailling)4).
            if (int.TryParse(keyId, out idFunctionInt))
                if (Enum.IsDefined(typeof(FunctionsMailling), idFunctionInt))
                    return Get(SystemSettings.CurrentUser.Id, IniFile.Terminal, (FunctionsMailling)idFunctionInt);

            int functionInt;

            // A bare integer that is not a defined function, a key without commas, or a
            // non-numeric or undefined part ends in an Exception reporting an invalid format.
            if (keyId.Contains(",") && int.TryParse(keyId.Split(',')[2], out functionInt))
            {
                if (Enum.IsDefined(typeof(FunctionsMailling), functionInt))
                {
                    string[] keysArray = keyId.Split(',');
                    int userId, terminal;
                    if (int.TryParse(keysArray[0], out userId))
                    {
                        if (int.TryParse(keysArray[1], out terminal))
                        {
                            return Get(userId, terminal, (FunctionsMailling)functionInt);
                        }
                        else
                            throw new Exception("Erro on parameter \"keyId\", Invalid format");
                    }
                    else
                        throw new Exception("Erro on parameter \"keyId\", Invalid format");
                }
                else
                    throw new Exception("Erro on parameter \"keyId\", Invalid format");
            }
            else
                throw new Exception("Erro on parameter \"keyId\", Invalid format");


        }

        public EmailConfigurationUsage Get(FunctionsMailling function)
        {
            return Get(SystemSettings.CurrentUser.Id, IniFile.Terminal, function);
        }

        public EmailConfigurationUsage Get(int userId, int terminalId, FunctionsMailling function)
        {
            // User rows (EntityTypeId 2) outrank terminal rows (1), which outrank general rows
            // (0). Within a type, (EntityId = 0) sorts false before true, so the exact id beats
            // the wildcard 0. For user 7 with rows for user 7, user 0 and terminal 3, the user 7
            // row is returned.
            string sql =
                @"
                SELECT * FROM EmailConfigurationUsage
                WHERE
	                FunctionId = @p_functionId AND
	                (
		                (EntityTypeId = 2 AND (EntityId = @p_userId OR EntityId = 0)) OR -- User
		                (EntityTypeId = 1 AND (EntityId = @p_terminalId OR EntityId = 0)) OR -- Terminal
		                EntityTypeId = 0  -- Geral
	                )
                ORDER BY EntityTypeId DESC, (EntityId = 0) ASC
                LIMIT 1;";


            try
            {
                DbParameter[] parameters = new DbParameter[] {
                    _currentDb.CreateParameter("@p_userId", userId),
                    _currentDb.CreateParameter("@p_terminalId", terminalId),
                    _currentDb.CreateParameter("@p_functionId", function) };

                DataRow dr = _currentDb.GetDataRow(sql, parameters);

                // Returns null when no row applies at any scope.
                EmailConfigurationUsage emailConfigurationUsage = null;

                if (dr != null)
                    emailConfigurationUsage = GetFromDataRow(dr);

                return emailConfigurationUsage;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public List<EmailConfigurationUsage> GetAll()
        {
            string sql = "SELECT * FROM EmailConfigurationUsage;";

            try
            {
                List<EmailConfigurationUsage> list = new List<EmailConfigurationUsage>();

                DataTable dt = _currentDb.GetDataTable(sql);

                // A null table gives an empty list rather than null.
                if (dt == null) return list;

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(GetFromDataRow(dr));
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public List<EmailConfigurationUsage> GetAll(EmailEntityType entityType, string entityId)
        {
            // Rows with EntityId 0 are wildcard entries for the type. They are returned together
            // with the rows for the given id, in no set order.
            string sql = @"SELECT * FROM EmailConfigurationUsage
                            WHERE (EntityTypeId = @p_entityTypeId AND (EntityId = @p_entityId OR EntityId = 0))";
            try
            {
                List<EmailConfigurationUsage> list = new List<EmailConfigurationUsage>();

                DataTable dt = _currentDb.GetDataTable(sql, new DbParameter[] {
                    _currentDb.CreateParameter("@p_entityTypeId", (int)entityType),
                    _currentDb.CreateParameter("@p_entityId", entityId)
                });

                if (dt == null) return list;

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(GetFromDataRow(dr));
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public bool Save(EmailConfigurationUsage entity, bool isNew)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[] {
                    _currentDb.CreateParameter("@p_entityTypeId", entity.EntityType),
                    _currentDb.CreateParameter("@p_entityId", entity.EntityId),
                    _currentDb.CreateParameter("@p_functionId", entity.Function),
                    _currentDb.CreateParameter("@p_emailConfigurationId", entity.EmailConfigurationId),
                    _currentDb.CreateParameter("@p_layout", entity.Layout.ToJson()),
                    _currentDb.CreateParameter("@p_recipients", entity.Recipients.ToJson())};

                // Running delete then insert in one command works as an upsert on the key triple,
                // replacing any existing row for that scope and function.
                string sql = @"
                DELETE FROM EmailConfigurationUsage WHERE EntityTypeId = @p_entityTypeId AND EntityId = @p_entityId AND FunctionId = @p_functionId;
                INSERT INTO EmailConfigurationUsage ( EntityTypeId, EntityId, FunctionId, EmailConfigurationId, Layout, Recipients )
                VALUES ( @p_entityTypeId, @p_entityId, @p_functionId, @p_emailConfigurationId, @p_layout, @p_recipients );";

                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }

            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool Save(List<EmailConfigurationUsage> entities)
        {
            // A null or empty list is a successful no-op and runs no SQL.
            if (entities == null || entities.Count == 0) return true;

            List<DbParameter> dbParameters = new List<DbParameter>();

            // Each entity gets its own numbered copy of the statements and parameters, so the
            // whole batch goes to the database in one ExecuteCommand call. Index 0 uses
            // @p_entityId0, index 1 uses @p_entityId1, and so on.
            string sqlAux = "DELETE FROM emailconfigurationusage WHERE EntityTypeId = @p_entitytypeId{0} AND EntityId = @p_entityId{0} AND FunctionId = @p_functionId{0};\n";
            string baseSql = "INSERT INTO emailconfigurationusage(EntityTypeId, EntityId, FunctionId, EmailConfigurationId, Layout, Recipients ) VALUES (@p_entitytypeId{0}, @p_entityId{0}, @p_functionId{0}, @p_emailConfigurationId{0}, @p_layout{0}, @p_recipients{0});\n";
            string sql = string.Empty;

            try
            {
                int count = 0;
                foreach (EmailConfigurationUsage entity in entities)
                {
                    // Null entries are skipped without using up an index, so the parameter
                    // suffixes stay contiguous.
                    if (entity == null) continue;
                    // An empty EmailConfigurationId means the assignment is cleared: only the
                    // delete is emitted, so no row remains for that scope and function. Parameters
                    // are still added for every entity, including the ones only the insert would
                    // use.
                    if (entity.EmailConfigurationId == Guid.Empty)
                    {
                        sql += string.Format(sqlAux, count);
                    }
                    else
                    {
                        sql += string.Format(sqlAux + baseSql, count);
                    }

                    dbParameters.AddRange(new DbParameter[] {
                        _currentDb.CreateParameter(string.Format("@p_entitytypeId{0}", count), entity.EntityType),
                        _currentDb.CreateParameter(string.Format("@p_entityId{0}", count), entity.EntityId),
                        _currentDb.CreateParameter(string.Format("@p_functionId{0}", count), entity.Function),
                        _currentDb.CreateParameter(string.Format("@p_emailConfigurationId{0}", count), entity.EmailConfigurationId),
                        _currentDb.CreateParameter(string.Format("@p_layout{0}", count), entity.Layout.ToJson()),
                        _currentDb.CreateParameter(string.Format("@p_recipients{0}", count), entity.Recipients.ToJson())
                    });

                    count++;
                }

                // All queued statements for the batch run in this one call. Any exception is
                // logged and rethrown rather than turned into a false result.
                _currentDb.ExecuteCommand(sql, dbParameters.ToArray());
                return true;
            }

            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds an entity from a row, setting only the columns that exist and are not null, so
        /// missing ones keep the new object's defaults. A null row yields an empty entity rather
        /// than null.
        /// </summary>
        private static EmailConfigurationUsage GetFromDataRow(DataRow dr)
        {
            EmailConfigurationUsage emailconfigurationUsage = new EmailConfigurationUsage();

            if (dr != null)
            {
                if (!dr.IsNullOrNotExists("EntityTypeId"))
                    emailconfigurationUsage.EntityType = (EmailEntityType)Convert.ToInt32(dr["EntityTypeId"]);

                if (!dr.IsNullOrNotExists("EntityId"))
                    emailconfigurationUsage.EntityId = dr["EntityId"].ToString();

                if (!dr.IsNullOrNotExists("FunctionId"))
                    emailconfigurationUsage.Function = (FunctionsMailling)Convert.ToInt32(dr["FunctionId"]);

                // The id is read back through its string form. Layout and Recipients are parsed
                // from the JSON written by the Save methods.
                if (!dr.IsNullOrNotExists("EmailConfigurationId"))
                    emailconfigurationUsage.EmailConfigurationId = new Guid(dr["EmailConfigurationId"].ToString());

                if (!dr.IsNullOrNotExists("Layout"))
                    emailconfigurationUsage.Layout = dr["Layout"].ToString().ToObject<EngineLayout>();

                if (!dr.IsNullOrNotExists("Recipients"))
                    emailconfigurationUsage.Recipients = dr["Recipients"].ToString().ToObject<List<string>>();
            }

            return emailconfigurationUsage;
        }
    }
}
