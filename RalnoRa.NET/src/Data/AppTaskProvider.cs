/*
 * Reads and writes rows of the AppTasks table and turns them into BaseAppTask subclasses and back.
 * Each method builds a SQL string with named parameters, creates those parameters through the held
 * DbUniversal, and runs the query with GetDataRow, GetDataTable or ExecuteCommand. The TaskType
 * column holds a short class name. Save writes it from TaskType.Name, and FillData rebuilds the
 * object by resolving that name in RalnoRa.Entities, so the two must agree. GetAll and GetFromType
 * log and skip rows that throw, while the two typed readers map columns by hand and rethrow the
 * first failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class AppTaskProvider
    {
        /// <summary>
        /// Database wrapper used by every query; it is set once in a constructor and never
        /// reassigned here.
        /// </summary>
        DbUniversal _currentDb;

        public AppTaskProvider()
        {
            // Db.CurrentDatabase is read once, so this instance keeps that database even if the
            // shared value changes later.
            this._currentDb = Db.CurrentDatabase;
        }

        public AppTaskProvider(DbUniversal context)
        {
            // The caller's database is stored as given, with no null check.
            this._currentDb = context;
        }

        /// <summary>
        /// The guid is passed as text, and the Guid column is compared with that text through the
        /// parameter.
        /// </summary>
        public AppTaskStatus GetStatus(string AppTaskGuid)
        {

            DbParameter[] dbParameters = new DbParameter[1];
            string query = "SELECT Status FROM AppTasks WHERE Guid = @p_guid ";
            dbParameters[0] = _currentDb.CreateParameter("@p_guid", AppTaskGuid);
            var dr = _currentDb.GetDataRow(query, dbParameters);
            // NotExecuted is the fallback, so an unknown guid and a row whose Status is NULL both
            // read as NotExecuted.
            var returnObject = AppTaskStatus.NotExecuted;
            if (dr != null && !dr.IsNull("Status"))
            {
                // The column value is unboxed straight to the enum, so the database must return it
                // as the enum's underlying integer type.
                returnObject = (AppTaskStatus)dr["Status"];
            }

            return returnObject;
        }

        /// <summary>
        /// Only the Status column changes; a guid that matches no row leaves the table unchanged.
        /// </summary>
        public void SetStatus(string AppTaskGuid, AppTaskStatus status)
        {
            DbParameter[] dbParameters = new DbParameter[2];
            string query = "UPDATE AppTasks SET Status = @p_status WHERE Guid = @p_guid ";
            dbParameters[0] = _currentDb.CreateParameter("@p_guid", AppTaskGuid);

            dbParameters[1] = _currentDb.CreateParameter("@p_status", status);
            _currentDb.ExecuteCommand(query, dbParameters);
        }

        /// <summary>
        /// Removes every row whose Guid equals the given text.
        /// </summary>
        public void Delete(string AppTaskGuid)
        {
            DbParameter[] dbParameters = new DbParameter[1];
            string query = "DELETE FROM AppTasks WHERE Guid =@p_guid";
            dbParameters[0] = _currentDb.CreateParameter("@p_guid", AppTaskGuid);
            _currentDb.ExecuteCommand(query, dbParameters);

        }

        /// <summary>
        /// isNew picks INSERT or UPDATE, so the caller must know whether the row already exists.
        /// Both branches write the same seven columns.
        /// </summary>
        public void Save(BaseAppTask appTask, bool isNew)
        {
            if (isNew)
            {
                DbParameter[] dbParameters = new DbParameter[7];
                string query = "INSERT INTO AppTasks (Guid, Description, TaskType, ExecutionDate, Data, Status, Notify) VALUES (@p_guid, @p_description, @p_taskType, @p_executionDate, @p_data, @p_status, @p_notify)";
                dbParameters[0] = _currentDb.CreateParameter("@p_guid", appTask.TaskGuid);
                dbParameters[1] = _currentDb.CreateParameter("@p_description", appTask.Description);
                // Only the short class name is stored, for example "UpdatePricesTask" for
                // RalnoRa.Entities.UpdatePricesTask. FillData and the typed readers expect that
                // form.
                dbParameters[2] = _currentDb.CreateParameter("@p_taskType", appTask.TaskType.Name);
                dbParameters[3] = _currentDb.CreateParameter("@p_executionDate", appTask.ExecutionDate);
                dbParameters[4] = _currentDb.CreateParameter("@p_data", appTask.TaskData);
                dbParameters[5] = _currentDb.CreateParameter("@p_status", appTask.Status);
                dbParameters[6] = _currentDb.CreateParameter("@p_notify", appTask.IsNotify);
                _currentDb.ExecuteCommand(query, dbParameters);
            }
            else
            {
                DbParameter[] dbParameters = new DbParameter[7];
                // The SET and WHERE clauses use the same guid, so Save can never change a task's
                // guid. A new task saved with isNew false matches no row.
                string query = "UPDATE AppTasks SET Guid = @p_guid, Description = @p_description, TaskType = @p_taskType, ExecutionDate = @p_executionDate, Data = @p_data, Status = @p_status, Notify = @p_notify WHERE Guid =@p_guid ";
                dbParameters[0] = _currentDb.CreateParameter("@p_guid", appTask.TaskGuid);
                dbParameters[1] = _currentDb.CreateParameter("@p_description", appTask.Description);
                dbParameters[2] = _currentDb.CreateParameter("@p_taskType", appTask.TaskType.Name);
                dbParameters[3] = _currentDb.CreateParameter("@p_executionDate", appTask.ExecutionDate);
                dbParameters[4] = _currentDb.CreateParameter("@p_data", appTask.TaskData);
                dbParameters[5] = _currentDb.CreateParameter("@p_status", appTask.Status);
                dbParameters[6] = _currentDb.CreateParameter("@p_notify", appTask.IsNotify);
                _currentDb.ExecuteCommand(query, dbParameters);
            }
        }

        /// <summary>
        /// Loads every task of every type through FillData. FillData returns null when TaskType is
        /// NULL or does not resolve to a class, and that null is still added, so the list can hold
        /// null entries.
        /// </summary>
        public List<BaseAppTask> GetAll()
        {
            List<BaseAppTask> returnList = new List<BaseAppTask>();
            string query = "SELECT * FROM AppTasks";
            var dt = _currentDb.GetDataTable(query);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        returnList.Add(FillData(dr));
                    }
                    catch (Exception ex)
                    {
                        // Only the message is logged, and the loop goes on to the next row.
                        Log.Write(ex.Message);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Unlike GetAll, this reader maps each column by hand with string conversions and no null
        /// checks except on Data, so one bad row fails the whole call.
        /// </summary>
        public List<UpdatePricesTask> GetUpdatePricesTasks()
        {
            List<UpdatePricesTask> returnList = new List<UpdatePricesTask>();
            string query = @"SELECT * FROM AppTasks where TaskType = 'UpdatePricesTask';";
            try
            {
                var dt = _currentDb.GetDataTable(query);
                UpdatePricesTask iObject = null;
                if (dt != null)
                {
                    // The Data column is read into TaskData when it is not null.
                    for (int a = 0; a < dt.Rows.Count; a++)
                    {
                        iObject = new UpdatePricesTask();
                        // Guid.Parse throws on text that is not a guid, which ends the call
                        // instead of skipping the row.
                        iObject.TaskGuid = Guid.Parse(dt.Rows[a]["Guid"].ToString());
                        iObject.Description = dt.Rows[a]["Description"].ToString();
                        if (!dt.Rows[a].IsNull("Data"))
                        {
                            iObject.TaskData = dt.Rows[a]["Data"].ToString();
                        }
                        // The date goes to text and back, and both the ToString and
                        // Convert.ToDateTime steps use the current culture.
                        iObject.ExecutionDate = Convert.ToDateTime(dt.Rows[a]["ExecutionDate"].ToString());
                        // The integer is cast with no range check, so a number outside the defined
                        // statuses still becomes an AppTaskStatus value.
                        iObject.Status = (AppTaskStatus)Convert.ToInt32(dt.Rows[a]["Status"].ToString());
                        // Convert.ToBoolean on a string accepts only true or false text, ignoring
                        // case, so the column's ToString must produce one of those.
                        iObject.IsNotify = Convert.ToBoolean(dt.Rows[a]["Notify"].ToString());
                        returnList.Add(iObject);
                    }

                }
                return returnList;
            }
            catch (Exception ex)
            {
                // The full exception is logged before it is rethrown, so callers still see the
                // failure.
                Log.Write(ex);
                throw ex;
            }
        }

        public List<UpdateItemsTaxesTask> GetUpdateItemsTaxesTasks()
        {
            List<UpdateItemsTaxesTask> returnList = new List<UpdateItemsTaxesTask>();
            // As in GetUpdatePricesTasks, the literal must match the stored class name, and
            // TaskData is read from the Data column.
            string query = @"SELECT * FROM AppTasks where TaskType = 'UpdateItemsTaxesTask';";
            try
            {
                var dt = _currentDb.GetDataTable(query);
                UpdateItemsTaxesTask iObject = null;
                if (dt != null)
                {
                    for (int a = 0; a < dt.Rows.Count; a++)
                    {
                        // Built the same way as in GetUpdatePricesTasks, with the same conversions
                        // and the same failure behaviour.
                        iObject = new UpdateItemsTaxesTask();
                        iObject.TaskGuid = Guid.Parse(dt.Rows[a]["Guid"].ToString());
                        iObject.Description = dt.Rows[a]["Description"].ToString();
                        if (!dt.Rows[a].IsNull("Data"))
                        {
                            iObject.TaskData = dt.Rows[a]["Data"].ToString();
                        }
                        iObject.ExecutionDate = Convert.ToDateTime(dt.Rows[a]["ExecutionDate"].ToString());
                        iObject.Status = (AppTaskStatus)Convert.ToInt32(dt.Rows[a]["Status"].ToString());
                        iObject.IsNotify = Convert.ToBoolean(dt.Rows[a]["Notify"].ToString());
                        returnList.Add(iObject);
                    }

                }
                return returnList;
            }
            catch (Exception ex)
            {
                // Logged and rethrown, as in GetUpdatePricesTasks.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Filters by the short class name. For example, typeof(UpdatePricesTask) selects the same
        /// rows as GetUpdatePricesTasks, but builds them with FillData's null checks, and failing
        /// rows are logged and skipped.
        /// </summary>
        public List<BaseAppTask> GetFromType(Type appTaskType)
        {
            List<BaseAppTask> returnList = new List<BaseAppTask>();
            DbParameter[] dbParameters = new DbParameter[1];
            string query = "SELECT * FROM AppTasks WHERE TaskType = @p_taskType";
            dbParameters[0] = _currentDb.CreateParameter("@p_taskType", appTaskType.Name);
            var dt = _currentDb.GetDataTable(query, dbParameters);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        returnList.Add(FillData(dr));
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex.Message);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Returns null when TaskType is NULL or names no class. Otherwise it creates the task and
        /// copies each non-null column, leaving defaults for NULL ones.
        /// </summary>
        private BaseAppTask FillData(DataRow dr)
        {
            if (!dr.IsNull("TaskType"))
            {
                var taskType = dr["TaskType"].ToString();
                // The class is looked up by name in the RalnoRa.Entities namespace. Without an
                // assembly qualifier, Type.GetType only searches the calling assembly and the core
                // library. For example, "UpdatePricesTask" resolves to
                // RalnoRa.Entities.UpdatePricesTask.
                var taskTypeObject = Type.GetType("RalnoRa.Entities." + taskType);
                if (taskTypeObject != null)
                {
                    // The class needs a public parameterless constructor and must derive from
                    // BaseAppTask, or this line throws, and the calling loop then logs and skips
                    // the row.
                    var iObject = (BaseAppTask)Activator.CreateInstance(taskTypeObject);

                    // A NULL or unparsable Guid column leaves the default from new Guid() instead
                    // of throwing.
                    Guid Guid = new Guid();
                    if (!dr.IsNull("Guid"))
                    {
                        Guid.TryParse(dr["Guid"].ToString(), out Guid);
                    }
                    if (!dr.IsNull("Description"))
                    {
                        iObject.Description = dr["Description"].ToString();
                    }
                    iObject.TaskGuid = Guid;
                    if (!dr.IsNull("ExecutionDate"))
                    {
                        // The column object is converted directly here, not through text as in the
                        // typed readers.
                        iObject.ExecutionDate = Convert.ToDateTime(dr["ExecutionDate"]);
                    }
                    if (!dr.IsNull("Data"))
                    {
                        iObject.TaskData = dr["Data"].ToString();
                    }
                    if (!dr.IsNull("Status"))
                    {
                        // This is the same direct unboxing as in GetStatus, so the same rule about
                        // the column's type applies.
                        iObject.Status =(AppTaskStatus) dr["Status"];
                    }
                    if (!dr.IsNull("Notify"))
                    {
                        // Convert.ToBoolean on an object accepts numbers as well, so 1 gives true
                        // and 0 gives false.
                        iObject.IsNotify = Convert.ToBoolean(dr["Notify"]);
                    }
                    return iObject;
                }
                return null;
            }
            return null;
        }
    }
}
