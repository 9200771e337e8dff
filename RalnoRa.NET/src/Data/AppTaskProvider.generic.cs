/*
 * Gives typed access to the AppTasks table for one BaseAppTask subclass T, using the same queries
 * and columns as the non-generic provider. GetAll selects rows whose TaskType equals
 * typeof(T).Name, which matches the short name Save writes from the entity's TaskType.Name. Get
 * looks a row up by guid alone. Rows are copied into new T instances by the static FillData, which
 * sets only non-null columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class AppTaskProvider<T> where T : BaseAppTask
    {
        /// <summary>
        /// Database wrapper taken from Db.CurrentDatabase or from the caller, and used by every
        /// query.
        /// </summary>
        DbUniversal _currentDb;

        public AppTaskProvider()
        {
            this._currentDb = Db.CurrentDatabase;
        }

        public AppTaskProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        /// <summary>
        /// Returns null when no row has the guid. The row's TaskType is not checked, so a guid
        /// stored for another task type still fills a T.
        /// </summary>
        public T Get(string guid)
        {
            DbParameter[] dbParameters = new DbParameter[1];
            string query = "SELECT * FROM AppTasks WHERE Guid = @p_guid ";
            dbParameters[0] = this._currentDb.CreateParameter("@p_guid", guid);
            DataRow dr = this._currentDb.GetDataRow(query, dbParameters);
            // Activator.CreateInstance<T> needs a public parameterless constructor on T. The
            // instance is discarded when no row is found.
            T returnObject = Activator.CreateInstance<T>();
            if (dr != null)
            {
                FillData(dr, returnObject);
                return returnObject;
            }
            return null;
        }

        /// <summary>
        /// Uses the short name of T, so AppTaskProvider&lt;UpdatePricesTask&gt; queries
        /// 'UpdatePricesTask'. Subclasses of T stored under their own names are not returned.
        /// </summary>
        public List<T> GetAll()
        {
            List<T> returnList = new List<T>();
            DbParameter[] dbParameters = new DbParameter[1];
            string query = "SELECT * FROM AppTasks WHERE TaskType = @p_taskType ";
            dbParameters[0] = this._currentDb.CreateParameter("@p_taskType", typeof(T).Name);
            DataTable dt = this._currentDb.GetDataTable(query, dbParameters);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        T iObject = Activator.CreateInstance<T>();
                        FillData(dr, iObject);
                        returnList.Add(iObject);
                    }
                    catch (Exception ex)
                    {
                        // A row that throws is logged by message only and left out of the list.
                        Log.Write(ex.Message);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// isNew picks INSERT or UPDATE, as in the non-generic Save.
        /// </summary>
        public void Save(T Entity, bool isNew)
        {
            if (isNew)
            {
                DbParameter[] dbParameters = new DbParameter[7];
                string query = "INSERT INTO AppTasks (Guid, Description, TaskType, ExecutionDate, Data, Status, Notify) VALUES (@p_guid, @p_description, @p_taskType, @p_executionDate, @p_data, @p_status, @p_notify)";
                dbParameters[0] = this._currentDb.CreateParameter("@p_guid", Entity.TaskGuid);
                dbParameters[1] = this._currentDb.CreateParameter("@p_description", Entity.Description);
                // The stored name comes from the entity's TaskType, not from typeof(T), so the two
                // must agree for GetAll to find the row later.
                dbParameters[2] = this._currentDb.CreateParameter("@p_taskType", Entity.TaskType.Name);
                dbParameters[3] = this._currentDb.CreateParameter("@p_executionDate", Entity.ExecutionDate);
                dbParameters[4] = this._currentDb.CreateParameter("@p_data", Entity.TaskData);
                dbParameters[5] = this._currentDb.CreateParameter("@p_status", Entity.Status);
                dbParameters[6] = this._currentDb.CreateParameter("@p_notify", Entity.IsNotify);
                this._currentDb.ExecuteCommand(query, dbParameters);
                // Returning here keeps the UPDATE below from also running for a new task.
                return;
            }

            DbParameter[] dbParameters1 = new DbParameter[7];
            // The guid is both set and matched, so it can never change, and an unsaved task
            // matches no row.
            string query1 = "UPDATE AppTasks SET Guid = @p_guid, Description = @p_description, TaskType = @p_taskType, ExecutionDate = @p_executionDate, Data = @p_data, Status = @p_status, Notify = @p_notify WHERE Guid =@p_guid ";
            dbParameters1[0] = this._currentDb.CreateParameter("@p_guid", Entity.TaskGuid);
            dbParameters1[1] = this._currentDb.CreateParameter("@p_description", Entity.Description);
            dbParameters1[2] = this._currentDb.CreateParameter("@p_taskType", Entity.TaskType.Name);
            dbParameters1[3] = this._currentDb.CreateParameter("@p_executionDate", Entity.ExecutionDate);
            dbParameters1[4] = this._currentDb.CreateParameter("@p_data", Entity.TaskData);
            dbParameters1[5] = this._currentDb.CreateParameter("@p_status", Entity.Status);
            dbParameters1[6] = this._currentDb.CreateParameter("@p_notify", Entity.IsNotify);
            this._currentDb.ExecuteCommand(query1, dbParameters1);
        }

        public void Delete(T Entity)
        {
            DbParameter[] dbParameters = new DbParameter[1];
            string query = "DELETE FROM AppTasks WHERE Guid =@p_guid";
            // Deletes by the entity's TaskGuid only; the entity's other fields are ignored.
            dbParameters[0] = this._currentDb.CreateParameter("@p_guid", Entity.TaskGuid);
            this._currentDb.ExecuteCommand(query, dbParameters);
        }

        /// <summary>
        /// Fills the given object in place instead of creating one, so Get and GetAll decide how
        /// the instance is made.
        /// </summary>
        private static void FillData(DataRow dr, T dataObject)
        {
            // A NULL or unparsable Guid column leaves the default value from new Guid().
            Guid Guid = new Guid();
            if (!dr.IsNull("Guid"))
            {
                Guid.TryParse(dr["Guid"].ToString(), out Guid);
            }
            if (!dr.IsNull("Description"))
            {
                dataObject.Description = dr["Description"].ToString();
            }
            dataObject.TaskGuid = Guid;
            if (!dr.IsNull("ExecutionDate"))
            {
                dataObject.ExecutionDate = Convert.ToDateTime(dr["ExecutionDate"]);
            }
            if (!dr.IsNull("Data"))
            {
                dataObject.TaskData = dr["Data"].ToString();
            }
            if (!dr.IsNull("Status"))
            {
                // The column value is unboxed straight to the enum, so it must come back as the
                // enum's underlying integer type.
                dataObject.Status = (AppTaskStatus)dr["Status"];
            }
            if (!dr.IsNull("Notify"))
            {
                // Numbers are accepted as well, so 1 gives true and 0 gives false.
                dataObject.IsNotify = Convert.ToBoolean(dr["Notify"]);
            }
        }
    }
}
