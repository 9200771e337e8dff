/*
 * Reads, writes and deletes saved filter-and-view settings rows, plus their group-permission
 * links, through a DbUniversal connection, and maps each result row into a FilterAndViewSettings
 * entity. Every query method builds parameterised SQL, runs it on the shared _currentDb, and
 * passes each returned DataRow through GetFromDataRow. Visibility queries join
 * FilterAndViewSettings to AssetsGroupPermissions on Guid and choose rows by PermissionType, user
 * id and group id. FilterRulesProvider stores and loads FilterRule objects through ConfigProvider
 * under a key built from a document type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class FilterAndViewSettingsProvider : IEntityProvider<FilterAndViewSettings>, IEntityProvider<FilterAndViewSettings, string>
    {
        /// <summary>
        /// Connection used by every query here; it is set once in a constructor, and Insert also
        /// drives its transaction.
        /// </summary>
        private DbUniversal _currentDb;

        public FilterAndViewSettingsProvider()
        {
            // Falls back to the process-wide current database when no connection is passed in.
            _currentDb = Db.CurrentDatabase;
        }

        public FilterAndViewSettingsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Looks up one settings row by its Guid and returns null when no row matches; a database
        /// error is logged and rethrown to the caller.
        /// </summary>
        public FilterAndViewSettings Get(string guid)
        {
            try
            {
                // Names the seven mapped columns, which are the same ones GetFromDataRow reads.
                string sql = "Select " +
         "    Guid, " +
         "    Description, " +
         "    UserId, " +
         "    AssetsType, " +
         "    PermissionType, " +
         "    FilterAndViewData, " +
         "    TypeName " +
         "    From FilterAndViewSettings " +
         "   Where " +
         "       Guid = @p_guid;";

                var parameters = new System.Data.Common.DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);

                var row = _currentDb.GetDataRow(sql, parameters);

                if (row != null)
                {
                    return this.GetFromDataRow(row);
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
        /// Loads every settings row regardless of user, type or permission. Unlike Get, a failure
        /// is logged and null is returned, so callers must handle null as well as an empty list.
        /// </summary>
        public List<FilterAndViewSettings> GetAll()
        {
            try
            {
                // The select * returns every column, which covers all seven that GetFromDataRow
                // reads by name.
                string sql = "select * " +
                "from FilterAndViewSettings ;";

                var retData = new List<FilterAndViewSettings>();

                var rtab = _currentDb.GetDataTable(sql);

                for (int i = 0; i < rtab.Rows.Count; i++)
                {
                    var dr = rtab.Rows[i];

                    var a = GetFromDataRow(dr);

                    retData.Add(a);
                }

                return retData;
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                return null;
            }
        }

        /// <summary>
        /// Returns every row for one asset type with no permission filtering, and returns null on
        /// failure, the same as the overload without parameters.
        /// </summary>
        public List<FilterAndViewSettings> GetAll(AssetsType assType)
        {
            try
            {
                string sql = "SELECT * FROM FilterAndViewSettings WHERE AssetsType = @p_assType;";

                DbParameter[] parameters = new DbParameter[1];
                // The enum is passed as the parameter value, so the comparison relies on the
                // provider turning it into the stored integer column.
                parameters[0] = _currentDb.CreateParameter("@p_assType", assType);

                var rtab = _currentDb.GetDataTable(sql, parameters);

                var retData = new List<FilterAndViewSettings>();

                for (int i = 0; i < rtab.Rows.Count; i++)
                {
                    var dr = rtab.Rows[i];

                    var a = GetFromDataRow(dr);

                    retData.Add(a);
                }

                return retData;
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                return null;
            }
        }

        /// <summary>
        /// Returns the settings of one type name and asset type that the given user can see: rows
        /// with PermissionType 0, rows with 1 owned by userId, and rows with 2 linked to groupId.
        /// Errors are rethrown, not turned into null.
        /// </summary>
        public List<FilterAndViewSettings> GetAllFiltersAndViews(string typeName, RalnoRa.Utils.AssetsType assetsType, int userId, int groupId)
        {
            List<FilterAndViewSettings> retData = new List<FilterAndViewSettings>();

            try
            {
                // The inner query finds the matching Guids and the outer join fetches each full
                // row once. The left join keeps rows that have no permission link, so types 0 and
                // 1 still match, and distinct collapses the duplicates the join makes when one
                // Guid is linked to several groups.
                string sql = "SELECT "
                + " T1.Guid, "
                + " T1.Description, "
                + " T1.FilterAndViewData, "
                + " T1.UserId, "
                + " T1.PermissionType, "
                + " T1.TypeName, T1.AssetsType "
                + " FROM "
                + "    filterandviewsettings AS T1 "
                + "    INNER JOIN "
                + "    (Select distinct f.Guid "
                + "        From filterandviewsettings f left join assetsgrouppermissions a on f.Guid = a.Guid "

                + "        Where "
                + "            f.TypeName = @p_typeName and "
                + "            f.AssetsType = @p_assetsType and "
                + "            (PermissionType = 0 or "
                + "            (PermissionType = 1 and f.UserId = @p_userId) or "
                + "            (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid;";

                DbParameter[] parameters = new DbParameter[4];
                parameters[0] = _currentDb.CreateParameter("@p_typeName", typeName);
                parameters[1] = _currentDb.CreateParameter("@p_assetsType", assetsType);
                parameters[2] = _currentDb.CreateParameter("@p_userId", userId);
                parameters[3] = _currentDb.CreateParameter("@p_groupId", groupId);

                var rtab = _currentDb.GetDataTable(sql, parameters);

                for (int i = 0; i < rtab.Rows.Count; i++)
                {
                    var dr = rtab.Rows[i];

                    FilterAndViewSettings a = GetFromDataRow(dr);

                    retData.Add(a);
                }

                return retData;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Applies the same visibility rules as the overload above, across all type names and asset
        /// types.
        /// </summary>
        public List<FilterAndViewSettings> GetAllFiltersAndViews(int userId, int groupId)
        {
            List<FilterAndViewSettings> retData = new List<FilterAndViewSettings>();

            try
            {
                string sql = "SELECT " +
                " T1.Guid," +
                " T1.Description," +
                " T1.FilterAndViewData," +
                " T1.UserId," +
                " T1.PermissionType," +
                " T1.TypeName, T1.AssetsType " +
                " FROM " +
                "    filterandviewsettings AS T1" +
                "    INNER JOIN " +
                "    (Select distinct f.Guid" +
                "        From filterandviewsettings f left join assetsgrouppermissions a on f.Guid = a.Guid" +

                "        Where" +
                "            (PermissionType = 0 or" +
                "            (PermissionType = 1 and f.UserId = @p_userId) or" +
                "            (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid;";

                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_userId", userId);
                parameters[1] = _currentDb.CreateParameter("@p_groupId", groupId);

                var rtab = _currentDb.GetDataTable(sql, parameters);

                for (int i = 0; i < rtab.Rows.Count; i++)
                {
                    var dr = rtab.Rows[i];

                    FilterAndViewSettings a = GetFromDataRow(dr);

                    retData.Add(a);
                }

                return retData;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public bool Delete(FilterAndViewSettings Entity)
        {
            var parameters = new System.Data.Common.DbParameter[1];

            string sql = "Delete from FilterAndViewSettings Where Guid = @p_guid;" +
                "Delete from AssetsGroupPermissions where Guid = @p_guid;";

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
        /// Deletes by exact TypeName match. Rows saved with a SaveId prefix have a different stored
        /// TypeName and are not removed, and AssetsGroupPermissions rows for the deleted Guids
        /// remain.
        /// </summary>
        public bool DeleteFromTypeName(string typeName)
        {
            var parameters = new System.Data.Common.DbParameter[1];

            string sql = "Delete from FilterAndViewSettings Where TypeName = @p_typeName ";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_typeName", typeName);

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
        /// Same two-statement delete as Delete(entity), keyed directly by the Guid string.
        /// </summary>
        public bool Delete(string guid)
        {
            var parameters = new System.Data.Common.DbParameter[1];

            string sql = "Delete from FilterAndViewSettings Where Guid = @p_guid;" +
                "Delete from AssetsGroupPermissions where Guid = @p_guid;";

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
        /// Inserts a new row or updates the row with the same Guid, depending on isNew; the caller
        /// must choose correctly. An insert with an existing Guid, or an update with an unknown
        /// Guid, still ends in true or false according to what the database reports.
        /// </summary>
        public bool Save(FilterAndViewSettings Entity, bool isNew)
        {
            try
            {
                var parameters = new System.Data.Common.DbParameter[7];

                string sql = null;

                if (isNew)
                {
                    sql = "insert into FilterAndViewSettings " +
                        "   (Guid, " +
                        "   Description, " +
                        "   UserId, " +
                        "   AssetsType, " +
                        "   PermissionType, " +
                        "   FilterAndViewData, " +
                        "   TypeName) values" +
                        "   (@p_guid, " +
                        "   @p_description, " +
                        "   @p_userId, " +
                        "   @p_assetsType, " +
                        "   @p_permissionType, " +
                        "   @p_filterAndViewData, " +
                        "   @p_typeName)";
                }
                else
                {
                    // The update leaves Guid unchanged and rewrites all six other columns, so
                    // properties left unset on the entity overwrite stored values.
                    sql = "update FilterAndViewSettings " +
                        "  set " +
                       "        Description = @p_description, " +
                       "        UserId = @p_userId, " +
                       "        AssetsType = @p_assetsType, " +
                       "        PermissionType = @p_permissionType, " +
                       "        FilterAndViewData = @p_filterAndViewData, " +
                       "        TypeName = @p_typeName " +
                       "   Where " +
                       "        Guid = @p_guid;";
                }

                // The same seven parameters serve both statements because both use the same
                // placeholder names.
                parameters[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                parameters[2] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                parameters[3] = _currentDb.CreateParameter("@p_assetsType", Entity.AssetsType);
                parameters[4] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                parameters[5] = _currentDb.CreateParameter("@p_filterAndViewData", Entity.FilterAndViewData);

                // When SaveId is set, it is prefixed to the stored TypeName. Example: SaveId "A1"
                // and TypeName "Grid" store "A1Grid", so later queries by type name must pass that
                // combined value.
                if (string.IsNullOrEmpty(Entity.SaveId))
                {
                    parameters[6] = _currentDb.CreateParameter("@p_typeName", Entity.TypeName);
                }
                else
                {
                    parameters[6] = _currentDb.CreateParameter("@p_typeName", Entity.SaveId + Entity.TypeName);
                }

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
        /// Not implemented for this entity; callers get NotSupportedException.
        /// </summary>
        public void Fill(FilterAndViewSettings Entity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns one UserGroupBE for each permission row linked to the Guid, in table order,
        /// looked up through UserGroupProvider on the same connection.
        /// </summary>
        public ObservableCollection<UserGroupBE> GetGroups(string guid)
        {
            var retData = new ObservableCollection<UserGroupBE>();

            try
            {
                string sql = "select * from assetsgrouppermissions where Guid = @p_guid;";

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);

                var rtab = _currentDb.GetDataTable(sql, parameters);

                for (int i = 0; i < rtab.Rows.Count; i++)
                {
                    var dr = rtab.Rows[i];
                    // A NULL GroupId becomes 0, and provider.Get(0) is still called and its result
                    // added, so the collection always has one entry per permission row.
                    int groupId = 0;

                    if (!dr.IsNull("GroupId"))
                    {
                        groupId = Convert.ToInt32(dr["GroupId"].ToString());
                    }

                    // A new provider is created for each row, but all of them share _currentDb, so
                    // no separate connection is opened here.
                    var provider = new UserGroupProvider(_currentDb);
                    retData.Add(provider.Get(groupId));
                }

                return retData;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Upserts the whole list inside one transaction on the shared connection: if any row
        /// fails, every row written in this call is rolled back and the exception rethrown. An
        /// empty list commits a transaction that does nothing.
        /// </summary>
        public void Insert(List<FilterAndViewSettings> data)
        {
            _currentDb.StartTransaction();

            try
            {
                foreach (var item in data)
                {
                    var parameters = new System.Data.Common.DbParameter[7];

                    // ON DUPLICATE KEY UPDATE makes each statement insert a new key or overwrite
                    // the existing row, so running this twice with the same data gives the same
                    // result.
                    var sql = "INSERT INTO FilterAndViewSettings " +
                        "(Guid, " +
                        "Description, " +
                        "UserId, " +
                        "AssetsType, " +
                        "PermissionType, " +
                        "FilterAndViewData, " +
                        "TypeName) " +
                        "VALUES" +
                        "(@p_guid, " +
                        "@p_description, " +
                        "@p_userId, " +
                        "@p_assetsType, " +
                        "@p_permissionType, " +
                        "@p_filterAndViewData, " +
                        "@p_typeName) " +
                        "ON DUPLICATE KEY UPDATE " +
                        "Guid = @p_guid, " +
                        "Description = @p_description, " +
                        "UserId = @p_userId, " +
                        "AssetsType = @p_assetsType, " +
                        "PermissionType = @p_permissionType, " +
                        "FilterAndViewData = @p_filterAndViewData, " +
                        "TypeName = @p_typeName";

                    parameters[0] = _currentDb.CreateParameter("@p_guid", item.Guid);
                    parameters[1] = _currentDb.CreateParameter("@p_description", item.Description);
                    parameters[2] = _currentDb.CreateParameter("@p_userId", item.UserId);
                    parameters[3] = _currentDb.CreateParameter("@p_assetsType", item.AssetsType);
                    parameters[4] = _currentDb.CreateParameter("@p_permissionType", item.PermissionType);
                    parameters[5] = _currentDb.CreateParameter("@p_filterAndViewData", item.FilterAndViewData);
                    // Unlike Save, TypeName is stored as is; SaveId is not prefixed here.
                    parameters[6] = _currentDb.CreateParameter("@p_typeName", item.TypeName);

                    _currentDb.ExecuteCommand(sql, parameters);
                }

                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rollback must run before the rethrow so the shared connection is not left with
                // an open transaction.
                _currentDb.RollbackTransaction();

                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds an entity from one row. Each nullable column is copied only when it is not
        /// DBNull, so NULL columns keep the entity's default values. Numeric columns go through
        /// ToString and Convert.ToInt32, which accepts any stored type whose text is an integer.
        /// </summary>
        private FilterAndViewSettings GetFromDataRow(DataRow dr)
        {
            FilterAndViewSettings Entity = new FilterAndViewSettings();
            // Guid is read without a null check; a DBNull value turns into an empty string through
            // ToString.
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
                // The stored integer is cast straight to the enum without checking that it is a
                // defined member.
                Entity.AssetsType = (AssetsType)Convert.ToInt32(dr["AssetsType"].ToString());
            }

            if (!dr.IsNull("PermissionType"))
            {
                Entity.PermissionType = Convert.ToInt32(dr["PermissionType"].ToString());
            }

            if (!dr.IsNull("FilterAndViewData"))
            {
                Entity.FilterAndViewData = dr["FilterAndViewData"].ToString();
            }

            if (!dr.IsNull("TypeName"))
            {
                Entity.TypeName = dr["TypeName"].ToString();
            }

            return Entity;
        }
    }

    /// <summary>
    /// Gives FilterRule the same provider interfaces, but keeps rules in configuration through
    /// ConfigProvider instead of a table of their own.
    /// </summary>
    public class FilterRulesProvider : IEntityProvider<RalnoRa.Entities.FilterRule>, IEntityProvider<RalnoRa.Entities.FilterRule, string>
    {
        private DbUniversal _currentDb;

        public FilterRulesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public FilterRulesProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }


        /// <summary>
        /// Single-rule lookup is not supported; rules are only loaded per document type.
        /// </summary>
        public RalnoRa.Entities.FilterRule Get(string Id)
        {
            throw new NotSupportedException();
        }

        public List<RalnoRa.Entities.FilterRule> GetAll()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loads all rules saved under one key built from the enum's integer value. Example: a
        /// docType whose value is 3 reads key "FilterRule_3".
        /// </summary>
        public List<RalnoRa.Entities.FilterRule> GetAll(RalnoRa.Entities.EDocumentType docType)
        {
            return new ConfigProvider().GetAll<FilterRule>("FilterRule_" + ((int)docType).ToString());
        }

        /// <summary>
        /// Deletion and saving are handed to a new ConfigProvider, which decides which stored entry
        /// the rule maps to.
        /// </summary>
        public bool Delete(FilterRule filterRule)
        {
            return new ConfigProvider().Delete(filterRule);
        }

        public bool Save(FilterRule filterRule, bool isNew)
        {
            return new ConfigProvider().Save(filterRule, isNew);
        }

        public void Fill(FilterRule filterRule)
        {
            throw new NotSupportedException();
        }
    }
}
