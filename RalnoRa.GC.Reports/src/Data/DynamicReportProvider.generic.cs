/*
 * Reads and writes rows of the dynamicreport table for any type derived from DynamicReportBase,
 * along with the dynamicreportreference links between reports. Each instance is bound at
 * construction to one DbUniversal, either the current database or a context supplied by the
 * caller, and every query runs through it. Reading maps each DataRow onto a new T field by field
 * and, for group-restricted rows, loads their groups from AssetsGroupsPermissionsProvider. Saving
 * writes the row and then rebuilds those group permissions. Get, the GetAll overloads,
 * GetAllGuids, GetReportReferences and both delete methods log exceptions and return null, false
 * or what was gathered; Save, Insert, SaveReportReference and GetAllReferences let exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Data
{
    public class DynamicReportProvider<T> where T : DynamicReportBase
    {

        /// <summary>
        /// Table and column names that are concatenated into most of the SQL text, while values
        /// always go in as parameters. The same names index DataRow columns on read, so they must
        /// match the column names the SELECT returns.
        /// </summary>
        static string _tableName = "dynamicreport";
        static string _guid = "Guid";
        static string _name = "Name";
        static string _userId = "UserId";
        static string _description = "Description";
        static string _reportType = "ReportType";
        static string _reportData = "ReportData";
        static string _permissionType = "PermissionType";

        
        /// <summary>
        /// The database every query of this instance runs on. It is set once by a constructor and
        /// never reassigned.
        /// </summary>
        private DbUniversal _currentDb;


        /// <summary>
        /// Captures Db.CurrentDatabase once, so a later change of the current database does not
        /// affect this instance.
        /// </summary>
        public DynamicReportProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }


        /// <summary>
        /// Used by the import methods in DynamicReportDelegateProvider to write into a database
        /// other than the current one.
        /// </summary>
        public DynamicReportProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns a new T filled from the row with the given Guid. It returns null when no row
        /// matches or when anything throws, and the exception is logged. A NULL column leaves the
        /// matching property at whatever value the constructor of T gives it.
        /// </summary>
        public T Get(string guid)
        {
            DbParameter[] dbParamArray = new DbParameter[1];
            string sql =
                "SELECT * FROM " + _tableName + " WHERE " + _guid + "=@p_guid ";
            try
            {
                dbParamArray[0] = this._currentDb.CreateParameter("@p_guid", guid);
                DataRow dataRow = this._currentDb.GetDataRow(sql, dbParamArray);
                // T carries no new() constraint, so Activator.CreateInstance fails at run time if
                // T lacks a public parameterless constructor; here that failure lands in the catch
                // and yields null.
                T entity = Activator.CreateInstance<T>();
                if (dataRow != null)
                {
                    if (!dataRow.IsNull(_guid))
                        entity.Guid = dataRow[_guid].ToString();
                    if (!dataRow.IsNull(_name))
                        entity.Name = dataRow[_name].ToString();
                    if (!dataRow.IsNull(_description))
                        entity.Description = dataRow[_description].ToString();
                    if (!dataRow.IsNull(_reportData))
                        entity.ReportData = dataRow[_reportData].ToString();
                    if (!dataRow.IsNull(_userId))
                        entity.UserId = Convert.ToInt32(dataRow[_userId]);
                    if (!dataRow.IsNull(_permissionType))
                        entity.PermissionType = Convert.ToInt32(dataRow[_permissionType]);

                    // Only PermissionType 2 uses group rows, and for those the groups are fetched
                    // with one extra call per entity.
                    if (entity.PermissionType == 2)
                        entity.PermissionGroups = AssetsGroupsPermissionsProvider.GetGroups(entity.Guid);

                    return entity;
                }
                // A missing row gives null, not an empty T.
                return default(T);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Returns the rows of the given type that are visible to a caller with this user id and
        /// group id. The inner query picks distinct Guids whose PermissionType is 0, or is 1 with
        /// UserId equal to userId, or is 2 with an assetsgrouppermissions row for groupId; the
        /// outer join then returns the full rows. Example: a type-1 report owned by user 7 is
        /// returned for userId 7 and left out for userId 8, whatever groupId is.
        /// </summary>
        public List<T> GetAll(int reportType, int userId, int groupId)
        {
            List<T> entities = new List<T>();
            try
            {
                DbParameter[] dbParamArray = new DbParameter[3];

                // DISTINCT is needed because the left join yields one row per group permission, so
                // without it a report shared with several groups would match once per group.
                string sql = "SELECT * FROM " + _tableName + " AS T1    INNER JOIN    (Select distinct f." + _guid + "       From " + _tableName + " f left join assetsgrouppermissions a on f." + _guid + " = a.Guid        Where            f." + _reportType + " = @p_reportType and            (PermissionType = 0 or            (PermissionType = 1 and f." + _userId + " = @p_userId) or            (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = GUIDS.Guid;";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_reportType", reportType);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_userId", userId);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_groupId", groupId);

                DataTable dataTable = this._currentDb.GetDataTable(sql, dbParamArray);
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // A row that fails to map is logged and skipped, so the list can be
                        // shorter than the result set.
                        try
                        {
                            T entity = Activator.CreateInstance<T>();
                            if (!dataRow.IsNull(_guid))
                                entity.Guid = dataRow[_guid].ToString();
                            if (!dataRow.IsNull(_name))
                                entity.Name = dataRow[_name].ToString();
                            if (!dataRow.IsNull(_description))
                                entity.Description = dataRow[_description].ToString();
                            if (!dataRow.IsNull(_reportData))
                                entity.ReportData = dataRow[_reportData].ToString();
                            if (!dataRow.IsNull(_userId))
                                entity.UserId = Convert.ToInt32(dataRow[_userId]);
                            if (!dataRow.IsNull(_permissionType))
                                entity.PermissionType = Convert.ToInt32(dataRow[_permissionType]);

                            if (entity.PermissionType == 2)
                                entity.PermissionGroups = AssetsGroupsPermissionsProvider.GetGroups(entity.Guid);

                            entities.Add(entity);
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
            return entities;
        }

        /// <summary>
        /// Applies the same visibility rule as the three-argument GetAll but keeps only the Guid
        /// column, without creating entities or loading groups.
        /// </summary>
        public List<string> GetAllGuids(int reportType, int userId, int groupId)
        {
            List<string> guids = new List<string>();
            try
            {
                DbParameter[] dbParamArray = new DbParameter[3];
                string sql = "SELECT * FROM " + _tableName + " AS T1    INNER JOIN    (Select distinct f." + _guid + "       From " + _tableName + " f left join assetsgrouppermissions a on f." + _guid + " = a.Guid        Where            f." + _reportType + " = @p_reportType and            (PermissionType = 0 or            (PermissionType = 1 and f." + _userId + " = @p_userId) or            (PermissionType = 2 and a.GroupId = @p_groupId))) AS GUIDS ON T1.Guid = Guids.Guid;";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_reportType", reportType);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_userId", userId);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_groupId", groupId);
                
                DataTable dataTable = this._currentDb.GetDataTable(sql, dbParamArray);
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        try
                        {
                            // Rows with a NULL Guid are skipped without logging.
                            if (!dataRow.IsNull(_guid))
                                guids.Add(dataRow[_guid].ToString());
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
            return guids;
        }



        /// <summary>
        /// Returns every row of the given type with no permission filter; GetDynamicReports and
        /// GetDyamicCharts read through this overload. Row mapping and error handling match the
        /// three-argument overload.
        /// </summary>
        public List<T> GetAll(int reportType)
        {
            List<T> entities = new List<T>();
            try
            {
                DbParameter[] dbParamArray = new DbParameter[1];

                string sql =
                    "SELECT * FROM " + _tableName + " WHERE " + _reportType + "=@p_reportType ";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_reportType", (object)reportType);

                DataTable dataTable = this._currentDb.GetDataTable(sql, dbParamArray);
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        try
                        {
                            T entity = Activator.CreateInstance<T>();
                            if (!dataRow.IsNull(_guid))
                                entity.Guid = dataRow[_guid].ToString();
                            if (!dataRow.IsNull(_name))
                                entity.Name = dataRow[_name].ToString();
                            if (!dataRow.IsNull(_description))
                                entity.Description = dataRow[_description].ToString();
                            if (!dataRow.IsNull(_reportData))
                                entity.ReportData = dataRow[_reportData].ToString();
                            if (!dataRow.IsNull(_userId))
                                entity.UserId = Convert.ToInt32(dataRow[_userId]);
                            if (!dataRow.IsNull(_permissionType))
                                entity.PermissionType = Convert.ToInt32(dataRow[_permissionType]);

                            if (entity.PermissionType == 2)
                                entity.PermissionGroups = AssetsGroupsPermissionsProvider.GetGroups(entity.Guid);

                            entities.Add(entity);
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
            return entities;
        }

        /// <summary>
        /// Removes the report row and its extratablereportconfig rows in one command, then removes
        /// its group permissions. Only Entity.Guid is read. The group deletion runs only if the SQL
        /// succeeded, and any exception is logged and turns into false.
        /// </summary>
        public bool Delete(T Entity)
        {
            DbParameter[] dbParamArray = new DbParameter[1];
            string sql =
                "DELETE FROM dynamicreport WHERE Guid = @p_guid; DELETE FROM extratablereportconfig WHERE DynamicReportGuid = @p_guid;";
            try
            {
                dbParamArray[0] = this._currentDb.CreateParameter("@p_guid", Entity.Guid);
                this._currentDb.ExecuteCommand(sql, dbParamArray);

                AssetsGroupsPermissionsProvider.Delete(Entity.Guid);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the row, then rebuilds its group permissions. All existing group rows for the
        /// Guid are deleted, and new ones are added only when PermissionType is 2 and
        /// PermissionGroups is set. Saving with PermissionType 0 or 1, or with null groups,
        /// therefore leaves the report with no group rows. Nothing is caught here, so the method
        /// returns true whenever it returns at all.
        /// </summary>
        public bool Save(T Entity, bool isNew)
        {
            if (isNew)
            {
                DbParameter[] dbParamArray = new DbParameter[7];
                // When isNew is set, an insert on a duplicate key becomes an update, so saving an
                // existing Guid as new overwrites that row instead of failing.
                string sql =
                    "INSERT INTO " + _tableName +
                    "(" + _guid +
                    ", " + _name +
                    ", " + _description +
                    ", " + _reportType +
                    ", " + _reportData +
                    ", " + _userId +
                    ", " + _permissionType +
                    ") VALUES (@p_guid, @p_name, @p_description, @p_reportType, @p_reportData, @p_userId, @p_permissionType ) " +
                    "ON DUPLICATE KEY UPDATE Guid = @p_guid, Name = @p_name, Description = @p_description, ReportType = @p_reportType, ReportData = @p_reportData, UserId = @p_userId, PermissionType = @p_permissionType";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_guid", Entity.Guid);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_name", Entity.Name);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_description", Entity.Description);
                dbParamArray[3] = this._currentDb.CreateParameter("@p_reportType", Entity.ReportType);
                dbParamArray[4] = this._currentDb.CreateParameter("@p_reportData", Entity.ReportData);
                dbParamArray[5] = this._currentDb.CreateParameter("@p_userId", Entity.UserId);
                dbParamArray[6] = this._currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                this._currentDb.ExecuteCommand(sql, dbParamArray);
            }
            else
            {
                DbParameter[] dbParamArray = new DbParameter[7];
                // The update path matches on Guid. If no row has that Guid nothing is written, yet
                // the permission steps below still run.
                string sql =
                    "UPDATE " + _tableName + " SET " +
                    _name + "=@p_name, " +
                    _description + "=@p_description, " +
                    _reportType + "=@p_reportType, " +
                    _reportData + "=@p_reportData, " +
                    _userId + "=@p_userId, " +
                    _permissionType + "=@p_permissionType " +
                    "WHERE " + _guid + "=@p_guid ";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_guid", Entity.Guid);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_name", Entity.Name);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_description", Entity.Description);
                dbParamArray[3] = this._currentDb.CreateParameter("@p_reportType", Entity.ReportType);
                dbParamArray[4] = this._currentDb.CreateParameter("@p_reportData", Entity.ReportData);
                dbParamArray[5] = this._currentDb.CreateParameter("@p_userId", Entity.UserId);
                dbParamArray[6] = this._currentDb.CreateParameter("@p_permissionType", Entity.PermissionType);
                this._currentDb.ExecuteCommand(sql, dbParamArray);
            }

            // The delete runs on every save so that groups removed from PermissionGroups, or a
            // switch away from type 2, do not leave stale permission rows.
            AssetsGroupsPermissionsProvider.Delete(Entity.Guid);

            if (Entity.PermissionGroups != null)
            {
                if (Entity.PermissionType == 2)
                {
                    foreach (UserGroupBE group in Entity.PermissionGroups)
                    {
                        AssetsGroupsPermissionsProvider.Save(Entity.Guid, group.Id);
                    }
                }
            }
            return true;
        }

        public void Fill(T Entity)
        {
        }

        /// <summary>
        /// Removes every link whose ReferenceGuid matches, whichever report refers to it. Returns
        /// false after logging on error.
        /// </summary>
        public bool DeleteReportReference(string referenceGuid)
        {
            DbParameter[] dbParamArray = new DbParameter[1];
            string sql =
                "DELETE FROM dynamicreportreference  WHERE ReferenceGuid=@p_referenceGuid ";
            try
            {
                dbParamArray[0] = this._currentDb.CreateParameter("@p_referenceGuid", referenceGuid);
                this._currentDb.ExecuteCommand(sql, dbParamArray);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Links a report to a referenced report and lets exceptions propagate. The new path
        /// inserts, or updates on a duplicate key. The other path rewrites every row whose
        /// ReferenceGuid equals referenceGuid, so a reference found under several reports is
        /// repointed to reportGuid in all of them.
        /// </summary>
        public void SaveReportReference(string reportGuid, string referenceGuid, int reportType, bool isNew)
        {
            if (isNew)
            {
                DbParameter[] dbParamArray = new DbParameter[3];
                string sql =
                    "INSERT INTO DynamicReportReference (DynamicReportGuid, ReferenceGuid, ReportType) VALUES (@p_dynamicReportGuid, @p_referenceGuid, @p_reportType) " +
                    "ON DUPLICATE KEY UPDATE DynamicReportGuid = @p_dynamicReportGuid, ReferenceGuid = @p_referenceGuid, ReportType = @p_reportType";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_dynamicReportGuid", reportGuid);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_referenceGuid", referenceGuid);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_reportType", reportType);
                this._currentDb.ExecuteCommand(sql, dbParamArray);
            }
            else
            {
                DbParameter[] dbParamArray = new DbParameter[3];
                string sql =
                    "UPDATE DynamicReportReference  SET DynamicReportGuid=@p_dynamicReportGuid, ReferenceGuid=@p_referenceGuid, ReportType=@p_reportType WHERE ReferenceGuid=@p_referenceGuid ";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_dynamicReportGuid", reportGuid);
                dbParamArray[1] = this._currentDb.CreateParameter("@p_referenceGuid", referenceGuid);
                dbParamArray[2] = this._currentDb.CreateParameter("@p_reportType", reportType);
                this._currentDb.ExecuteCommand(sql, dbParamArray);
            }
        }


        /// <summary>
        /// Lists the links of one report type without any exception handling. A malformed Guid
        /// string throws FormatException. The ReportType value is unboxed straight into the enum,
        /// so the column must come back boxed as the enum's underlying type.
        /// </summary>
        public List<DynamicReportReference> GetAllReferences(int reportType)
        {
            List<DynamicReportReference> list = new System.Collections.Generic.List<DynamicReportReference>();
            string sql = "SELECT * FROM dynamicreportreference WHERE ReportType = @p_reportType";
            DbParameter[] dbParamArray = new DbParameter[1];
            dbParamArray[0] = this._currentDb.CreateParameter("@p_reportType", reportType);
            DataTable dataTable = this._currentDb.GetDataTable(sql, dbParamArray);
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    DynamicReportReference reference = new DynamicReportReference();
                    if (!dataRow.IsNull("DynamicReportGuid"))
                        reference.DynamicReportGuid = new Guid(dataRow["DynamicReportGuid"].ToString());
                    if (!dataRow.IsNull("ReferenceGuid"))
                        reference.ReferenceGuid = new Guid(dataRow["ReferenceGuid"].ToString());
                    if (!dataRow.IsNull("ReportType"))
                        reference.ReportType = (GCReportType)dataRow["ReportType"];
                    list.Add(reference);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists the reports that a given report refers to, each as the referenced report's Name
        /// paired with the link's ReportType. Because of the inner join, only links whose
        /// ReferenceGuid matches a dynamicreport row are returned. The key is the name rather than
        /// a Guid, so two referenced reports with the same name give equal keys.
        /// </summary>
        public List<KeyValuePair<string, GCReportType>> GetReportReferences(string reportGuid)
        {
            List<KeyValuePair<string, GCReportType>> references = new List<KeyValuePair<string, GCReportType>>();
            try
            {
                DbParameter[] dbParamArray = new DbParameter[1];
                string sql = "SELECT dynamicreportreference.DynamicReportGuid, dynamicreportreference.ReferenceGuid, dynamicreportreference.ReportType, dynamicreport.Name FROM dynamicreportreference  INNER JOIN dynamicreport ON Guid = ReferenceGuid WHERE DynamicReportGuid = @p_dynamicReportGuid;";
                dbParamArray[0] = this._currentDb.CreateParameter("@p_dynamicReportGuid", (object)reportGuid);
                DataTable dataTable = this._currentDb.GetDataTable(sql, dbParamArray);
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        try
                        {
                            string name = string.Empty;
                            // Fallbacks used when a column is NULL: an empty name and the
                            // Undefined type.
                            GCReportType reportType = GCReportType.Undefined;
                            if (!dataRow.IsNull("Name"))
                                name = dataRow["Name"].ToString();
                            if (!dataRow.IsNull("ReportType"))
                                reportType = (GCReportType)Convert.ToInt32(dataRow["ReportType"].ToString());

                            KeyValuePair<string, GCReportType> pair = new KeyValuePair<string, GCReportType>(name, reportType);

                            references.Add(pair);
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
            return references;
        }

        /// <summary>
        /// Saves each item as new, so each item costs one upsert plus its permission rebuild. The
        /// loop has no transaction of its own, so an exception stops it with the earlier items
        /// already written.
        /// </summary>
        public void Insert(List<T> data)
        {
            foreach (T item in data)
            {
                Save(item, true);
            }
        }
    }
}
