/*
 * Reads and writes dashboard records in the dynamicdashboard table and decides which of them a
 * user may see. DynamicDashboardBase holds a record's data. DynamicDashboardProvider fixes the
 * element type to that base and forwards every call. The generic DynamicDashboardProvider<T>
 * builds the SQL, runs it on a DbUniversal and copies each row into a new T field by field.
 * Visibility is worked out in SQL from PermissionType, the owner's UserId and the group rows in
 * assetsgrouppermissions. Read and delete methods catch and log failures and return an empty list,
 * default(T) or false, while Save lets exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.Common;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Gives concrete dashboard types a shared set of data properties. Identity, owner and
    /// permission are left for each subclass to implement.
    /// </summary>
    public abstract class DynamicDashboardBase : IDynamicDashboardProviderData
    {
        public abstract string Guid { get; set; }

        public abstract string Name { get; set; }

        public abstract string Description { get; set; }

        /// <summary>
        /// Not abstract, so the base stores it directly. It is loaded from the DashboardConfig
        /// column and written by both the insert and the update in Save.
        /// </summary>
        public string DashboardConfig { get; set; }

        /// <summary>
        /// Compared with the caller's userId only for rows whose PermissionType is 1. For types 0
        /// and 2, ownership plays no part in visibility.
        /// </summary>
        public abstract int UserId { get; set; }

        /// <summary>
        /// Permission types are 0 for everyone, 1 for the owner only and 2 for the groups listed in
        /// assetsgrouppermissions.
        /// </summary>
        public abstract int PermissionType { get; set; }

        /// <summary>
        /// Loaded through Convert.ToBoolean, so a numeric column value maps nonzero to true and
        /// zero to false.
        /// </summary>
        public bool AddToRibbon { get; set; }

        public string Thumbnail { get; set; }
    }

    /// <summary>
    /// Fixes the generic provider to DynamicDashboardBase and passes each call through to it with
    /// the default database.
    /// </summary>
    public class DynamicDashboardProvider
    {
        /// <summary>
        /// Each wrapper owns its own generic provider, built once in the constructor. That provider
        /// works on Db.CurrentDatabase, the shared instance, not a clone.
        /// </summary>
        DynamicDashboardProvider<DynamicDashboardBase> provider;
        public DynamicDashboardProvider()
        {
            provider = new DynamicDashboardProvider<DynamicDashboardBase>();
        }

        /// <summary>
        /// Returns null when no row has this Guid or the lookup fails, because the default of the
        /// class type DynamicDashboardBase is null.
        /// </summary>
        public DynamicDashboardBase Get(Guid guid)
        {
            return provider.Get(guid);
        }

        public List<DynamicDashboardBase> GetAll()
        {
            return provider.GetAll();
        }

        public List<DynamicDashboardBase> GetAll(int userId, int groupId)
        {
            return provider.GetAll(userId, groupId);
        }

        /// <summary>
        /// The generic method is internal, so this wrapper is the public way to reach it from
        /// outside the assembly.
        /// </summary>
        public List<String> GetAllGuids(int userId, int groupId)
        {
            return provider.GetAllGuids(userId, groupId);
        }

        /// <summary>
        /// Returns false only when the delete throws. A Guid that matches no row still gives true.
        /// </summary>
        public bool Delete(DynamicDashboardBase Entity)
        {
            return provider.Delete(Entity);
        }

        /// <summary>
        /// The generic Save has no catch, so database errors surface here as exceptions rather than
        /// as a false result.
        /// </summary>
        public bool Save(DynamicDashboardBase Entity, bool isNew)
        {
            return provider.Save(Entity, isNew);
        }

        public void Fill(DynamicDashboardBase Entity)
        {
            provider.Fill(Entity);
        }
    }

    // Data access for dynamic dashboards
    public class DynamicDashboardProvider<T> where T : IDynamicDashboardProviderData
    {
        /// <summary>
        /// Set once by a constructor and used by every query. Nothing here opens, closes or
        /// replaces it.
        /// </summary>
        private DbUniversal _currentDb;

        public DynamicDashboardProvider()
        {
            // Takes the shared Db.CurrentDatabase itself, so every provider built this way runs
            // its commands on that one instance.
            _currentDb = Db.CurrentDatabase;
        }

        public DynamicDashboardProvider(DbUniversal context)
        {
            // A null context is stored as is. Each later call then fails at its first database
            // access, which the catching methods log and Save passes on as an exception.
            _currentDb = context;
        }

        /// <summary>
        /// Gives the abstract properties plain auto storage. DynamicDashboardBase cannot be
        /// instantiated itself, so this lets it still get concrete objects for loaded rows.
        /// </summary>
        private class DashboardEntity : DynamicDashboardBase
        {
            public override string Guid { get; set; }
            public override string Name { get; set; }
            public override string Description { get; set; }
            public override int UserId { get; set; }
            public override int PermissionType { get; set; }
        }

        /// <summary>
        /// The type check is exact. A subclass of DynamicDashboardBase takes the Activator path and
        /// needs its own public parameterless constructor. An abstract T other than the base makes
        /// CreateInstance throw, so in the list reads each row is logged and skipped.
        /// </summary>
        private static T CreateEntity()
        {
            if (typeof(T) == typeof(DynamicDashboardBase))
                return (T)(object)new DashboardEntity();
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// These names are pasted straight into SQL text, so they must stay fixed identifiers and
        /// never hold input values.
        /// </summary>
        private static string _tableName = "dynamicdashboard";
        /// <summary>
        /// Delete and the join conditions in the permission queries spell Guid literally (WHERE
        /// Guid, T1.Guid, a.Guid). Changing this constant alone leaves those clauses naming the old
        /// column.
        /// </summary>
        private static string _guid = "Guid";
        private static string _name = "Name";
        private static string _description = "Description";
        private static string _userId = "UserId";
        private static string _permissionType = "PermissionType";
        private static string _addToRibbon = "AddToRibbon";
        private static string _dashboardConfig = "DashboardConfig";

        /// <summary>
        /// Never returns null and never throws. A row that fails to convert is logged and left out,
        /// and if the query itself fails the result is an empty list.
        /// </summary>
        public List<T> GetAll()
        {
            // Created before the try, so the caller still receives it, possibly partly filled,
            // after a failure at any later step.
            List<T> lstData = new List<T>();
            try
            {
                // There is no WHERE clause, so every dashboard comes back regardless of owner or
                // permission type. GetAll(userId, groupId) gives the filtered list.
                string sql = "SELECT * FROM " + _tableName + " ";
                var dtDashboardData = _currentDb.GetDataTable(sql);
                // A null table from GetDataTable is treated as no rows, and the empty list is
                // returned.
                if (dtDashboardData != null)
                {
                    foreach (DataRow dr in dtDashboardData.Rows)
                    {
                        try
                        {
                            // T needs a public parameterless constructor; DynamicDashboardBase is
                            // created through a private concrete subclass.
                            T Entity = CreateEntity();
                            if (dr != null)
                            {
                                if (!dr.IsNull(_guid))
                                    Entity.Guid = dr[_guid].ToString();
                                if (!dr.IsNull(_name))
                                    Entity.Name = dr[_name].ToString();
                                if (!dr.IsNull(_description))
                                    Entity.Description = dr[_description].ToString();
                                if (!dr.IsNull(_dashboardConfig))
                                    Entity.DashboardConfig = dr[_dashboardConfig].ToString();
                                if (!dr.IsNull(_userId))
                                    Entity.UserId = Convert.ToInt32(dr[_userId]);
                                if (!dr.IsNull(_permissionType))
                                    Entity.PermissionType = Convert.ToInt32(dr[_permissionType]);
                                if (!dr.IsNull(_addToRibbon))
                                    Entity.AddToRibbon = Convert.ToBoolean(dr[_addToRibbon]);
                                // Reached only after every conversion above succeeds. An exception
                                // in any of them jumps past this Add, so a row is either fully
                                // mapped and kept or dropped entirely.
                                lstData.Add(Entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            return lstData;
        }

        /// <summary>
        /// Unlike the other methods, nothing here is caught. An error from CreateParameter or
        /// ExecuteCommand propagates to the caller instead of producing false.
        /// </summary>
        public bool Save(T Entity, bool isNew)
        {
            if (isNew)
            {
                // Even on the new path, the ON DUPLICATE KEY UPDATE clause means a key that
                // already exists overwrites that row, so inserting the same Guid twice leaves one
                // row.
                string sqlInsert = @"INSERT INTO " + _tableName + "(" +
                                         _guid + ", " +
                                         _name + ", " +
                                         _description + ", " +
                                         _dashboardConfig + ", " +
                                         _userId + ", " +
                                         _permissionType + ", " +
                                         _addToRibbon + " " +
                                        ") " +
                                        "VALUES (" +
                                         "@p_guid" + ", " +
                                         "@p_name" + ", " +
                                         "@p_description" + ", " +
                                         "@p_dashboardConfig" + ", " +
                                         "@p_userId" + ", " +
                                         "@p_permissionType" + ", " +
                                         "@p_addToRibbon )" +
                                        " ON DUPLICATE KEY UPDATE " +
                                        _guid + " = @p_guid, " +
                                         _name + " = @p_name, " +
                                         _description + " = @p_description, " +
                                         _dashboardConfig + " = @p_dashboardConfig, " +
                                         _userId + " = @p_userId, " +
                                         _permissionType + " = @p_permissionType, " +
                                         _addToRibbon + " = @p_addToRibbon";

                // Seven parameters, one for each placeholder in sqlInsert. The same values feed
                // both the VALUES list and the ON DUPLICATE KEY UPDATE assignments.
                DbParameter[] paramInsert = new DbParameter[7];
                paramInsert[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                paramInsert[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                paramInsert[2] = _currentDb.CreateParameter("@p_description", Entity.Description);
                paramInsert[3] = _currentDb.CreateParameter("@p_dashboardConfig", Entity.DashboardConfig);
                paramInsert[4] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                paramInsert[5] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                paramInsert[6] = _currentDb.CreateParameter("@p_addToRibbon", Entity.AddToRibbon);
                // The command's return value is discarded, so the method cannot tell an insert
                // from an overwrite.
                _currentDb.ExecuteCommand(sqlInsert, paramInsert);
            }
            else
            {
                // The update matches by Guid and cannot change it. If no row has that Guid,
                // nothing happens and the method still returns true.
                string sqlUpdate = @"UPDATE " + _tableName + " SET " +
                                        _name + "=@p_name, " +
                                        _description + "=@p_description, " +
                                        _dashboardConfig + "=@p_dashboardConfig, " +
                                        _userId + "=@p_userId, " +
                                        _permissionType + "=@p_permissionType, " +
                                        _addToRibbon + "=@p_addToRibbon " +
                                        "WHERE " + _guid + "=@p_guid ";
                // Also seven parameters. @p_guid feeds only the WHERE clause, and the rest are the
                // new column values.
                DbParameter[] paramUpdate = new DbParameter[7];              
                paramUpdate[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid);
                paramUpdate[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                paramUpdate[2] = _currentDb.CreateParameter("@p_description", Entity.Description);
                paramUpdate[3] = _currentDb.CreateParameter("@p_dashboardConfig", Entity.DashboardConfig);
                paramUpdate[4] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                paramUpdate[5] = _currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                paramUpdate[6] = _currentDb.CreateParameter("@p_addToRibbon", Entity.AddToRibbon);

                // The affected-row count is ignored here as well.
                _currentDb.ExecuteCommand(sqlUpdate, paramUpdate);
            }
            // True is returned whenever no exception escapes, whether or not any row changed.
            return true;
        }

        /// <summary>
        /// Returns default(T) both when the Guid is not found and when the query throws, so the
        /// caller cannot tell the two cases apart.
        /// </summary>
        public T Get(Guid guid)
        {
            DbParameter[] param = new DbParameter[1];
            string sql = "SELECT * FROM " + _tableName + " WHERE " + _guid + "=@p_guid ";
            try
            {
                // The System.Guid struct itself is bound, not a string, while Save and Delete bind
                // the string from Entity.Guid.
                param[0] = _currentDb.CreateParameter("@p_guid", guid);
                DataRow dr = _currentDb.GetDataRow(sql, param);
                // The entity is built before the row is checked. A failure in CreateEntity
                // therefore also lands in the catch and yields default(T).
                T obj = CreateEntity();
                if (dr != null)
                {
                    if (!dr.IsNull(_guid))
                        obj.Guid = dr[_guid].ToString();
                    if (!dr.IsNull(_name))
                        obj.Name = dr[_name].ToString();
                    if (!dr.IsNull(_description))
                        obj.Description = dr[_description].ToString();
                    if (!dr.IsNull(_dashboardConfig))
                        obj.DashboardConfig = dr[_dashboardConfig].ToString();
                    if (!dr.IsNull(_userId))
                        obj.UserId = Convert.ToInt32(dr[_userId]);
                    if (!dr.IsNull(_permissionType))
                        obj.PermissionType = Convert.ToInt32(dr[_permissionType]);
                    if (!dr.IsNull(_addToRibbon))
                        obj.AddToRibbon = Convert.ToBoolean(dr[_addToRibbon]);
                    return obj;
                }
                else
                {
                    // For a reference type T this is null.
                    return default(T);
                }
            }
            catch (Exception ex)
            {
                // Here the whole exception is logged, whereas the list methods log only its
                // message.
                Log.Write(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Returns false only when the command throws. Deleting a Guid that does not exist still
        /// returns true.
        /// </summary>
        public bool Delete(T value)
        {
            DbParameter[] param = new DbParameter[1];
            string sql = "DELETE FROM " + _tableName + " WHERE Guid = @p_guid;";
            try
            {
                // A null value makes the Guid read throw inside the try, so the method logs it and
                // returns false.
                param[0] = _currentDb.CreateParameter("@p_guid", value.Guid);
                // The affected-row count is discarded, which is why a missing Guid still counts as
                // success.
                _currentDb.ExecuteCommand(sql, param);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        public void DeleteReportReference(string p)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns every dashboard this user may see. That covers public ones, ones the user owns,
        /// and group ones shared with groupId. The inner DISTINCT collapses the permission join to
        /// one row per Guid, so a dashboard shared with several groups appears once.
        /// </summary>
        public List<T> GetAll(int userId, int groupId)
        {
            List<T> lstData = new List<T>();
            try
            {
                // For example, a dashboard with PermissionType 2 shared with groups 3 and 5 has
                // two permission rows. With groupId 5, one joined row passes the WHERE, DISTINCT
                // keeps its Guid once, and the join back to T1 yields one result. A PermissionType
                // 0 dashboard with no permission rows survives the left join with a NULL GroupId
                // and passes on type 0 alone. A type 1 dashboard owned by user 7 appears for
                // userId 7 but not for 8.
                DbParameter[] param = new DbParameter[2];
                // With SELECT * over the join, the Guid column appears twice. Reading it by name
                // takes whichever column the table resolves, and both hold the same value.
                string sql = "SELECT * " +
                             "FROM " + _tableName + " AS T1 " +
                             "   INNER JOIN " +
                             "   (Select distinct f." + _guid + "    " +
                             "   From " + _tableName + " f left join assetsgrouppermissions a on f." + _guid + " = a.Guid     " +
                             "   Where " +
                             "           (PermissionType = 0 or " +
                             "           (PermissionType = 1 and f." + _userId + " = @p_userId) or " +
                             "           (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid;";

                // Only one group id is tested, so type 2 dashboards shared solely with other
                // groups are left out.
                param[0] = _currentDb.CreateParameter("@p_userId", userId);
                param[1] = _currentDb.CreateParameter("@p_groupId", groupId);
                var dtDashboardData = _currentDb.GetDataTable(sql, param);
                if (dtDashboardData != null)
                {
                    foreach (DataRow dr in dtDashboardData.Rows)
                    {
                        try
                        {
                            // Each row is mapped exactly as in the unfiltered GetAll, and a row
                            // whose conversion throws is logged and skipped.
                            T Entity = CreateEntity();
                            if (!dr.IsNull(_guid))
                                Entity.Guid = dr[_guid].ToString();
                            if (!dr.IsNull(_name))
                                Entity.Name = dr[_name].ToString();
                            if (!dr.IsNull(_description))
                                Entity.Description = dr[_description].ToString();
                            if (!dr.IsNull(_dashboardConfig))
                                Entity.DashboardConfig = dr[_dashboardConfig].ToString();
                            if (!dr.IsNull(_userId))
                                Entity.UserId = Convert.ToInt32(dr[_userId]);
                            if (!dr.IsNull(_permissionType))
                                Entity.PermissionType = Convert.ToInt32(dr[_permissionType]);
                            if (!dr.IsNull(_addToRibbon))
                                Entity.AddToRibbon = Convert.ToBoolean(dr[_addToRibbon]);
                            lstData.Add(Entity);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            return lstData;
        }

        //permission types
        //0 - everyone
        //1 - owner
        //2 - group
        internal List<string> GetAllGuids(int userId, int groupId)
        {
            List<string> lstData = new List<string>();
            try
            {
                DbParameter[] param = new DbParameter[2];
                // Same query text as in GetAll(userId, groupId). A change to the permission rules
                // must be made in both, or the Guid list and the dashboard list stop matching.
                string sql = "SELECT * " +
                             "FROM " + _tableName + " AS T1 " +
                             "   INNER JOIN " +
                             "   (Select distinct f." + _guid + "     " +
                             "  From " + _tableName + " f left join assetsgrouppermissions a on f." + _guid + " = a.Guid  " +
                             "      Where " +
                             "           (PermissionType = 0 or " +
                             "           (PermissionType = 1 and f." + _userId + " = @p_userId) or " +
                             "           (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid;";
                param[0] = _currentDb.CreateParameter("@p_userId", userId);
                param[1] = _currentDb.CreateParameter("@p_groupId", groupId);
                var dtDashboardData = _currentDb.GetDataTable(sql, param);
                if (dtDashboardData != null)
                {
                    foreach (DataRow dr in dtDashboardData.Rows)
                    {
                        try
                        {
                            // Only the Guid column is read, and a row whose Guid is NULL adds
                            // nothing.
                            if (!dr.IsNull(_guid))
                                lstData.Add(dr[_guid].ToString());
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            return lstData;
        }

        internal void Fill(T Entity)
        {
 
        }

        /// <summary>
        /// Maps Guid to Name for dashboards with PermissionType 0 only. Rows missing either value
        /// are skipped.
        /// </summary>
        public Dictionary<string, string> GetUniversalDashboard()
        {
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            // Only Guid and Name are selected. Since the only test is PermissionType = 0, group
            // rows do not decide which dashboards pass, and DISTINCT collapses the joined rows to
            // one per Guid.
            string sql = "SELECT T1." + _guid + ", T1." + _name + " " +
                            "FROM " + _tableName + " AS T1 " +
                            "   INNER JOIN " +
                            "   (Select distinct f." + _guid + "    " +
                            "   From " + _tableName + " f left join assetsgrouppermissions a on f." + _guid + " = a.Guid     " +
                            "   Where " +
                            "           (PermissionType = 0 )) AS GUIDS ON T1.Guid = Guids.Guid;";
            try
            {
                var _data = _currentDb.GetDataTable(sql);
                if (_data!=null)
                {
                    foreach (DataRow dr in _data.Rows)
                    {
                        try
                        {
                            string _guidValue = string.Empty;
                            string _nameValue = string.Empty;
                            // A row needs both Guid and Name. If either is NULL, the row is
                            // skipped without logging.
                            if (!dr.IsNull(_guid) && !dr.IsNull(_name))
                            {
                                _guidValue = dr[_guid].ToString();
                                _nameValue = dr[_name].ToString();
                                // A repeated Guid makes Add throw. The per-row catch logs it, so
                                // the first name seen for that Guid is the one kept.
                                _dic.Add(_guidValue, _nameValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
            // Empty when the query fails or finds no dashboards with PermissionType 0.
            return _dic;
        }
    }
}
