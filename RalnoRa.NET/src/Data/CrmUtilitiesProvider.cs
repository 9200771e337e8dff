/*
 * Reads and edits three small lookup tables, CRM_Task, crm_priority and crm_state, each with an
 * integer Id and one text column. Each table has a list, single-get, save, delete and next-Id
 * method, all using the _currentDb handle chosen at construction. The single gets select by Id,
 * the saves insert or update depending on isNew, and the deletes match on the text column rather
 * than the Id. Error handling differs by table: the task methods log and rethrow, except
 * GetAllTasks, which returns null. The priority and state methods swallow or log errors and return
 * false, an empty list or a partly filled item, while all three next-Id methods rethrow.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Data;
using System.Data.Common;

namespace RalnoRa.Data
{
    public class CrmUtilitiesProvider
    {
        /// <summary>
        /// Database handle shared by every method, fixed by whichever constructor ran.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Captures Db.CurrentDatabase once, so later changes to that shared value don't affect
        /// this instance.
        /// </summary>
        public CrmUtilitiesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the supplied handle instead of Db.CurrentDatabase for every query.
        /// </summary>
        public CrmUtilitiesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns all tasks sorted by Name. After logging any failure it returns null instead,
        /// including when Id or Name is a database null, because GetInt32 and GetString throw on
        /// those. An empty list means the table has no tasks.
        /// </summary>
        public List<CRM_TaskBE> GetAllTasks()
        {
            DbDataReader reader = null;
            
            try
            {
                List<CRM_TaskBE> list = new List<CRM_TaskBE>();
                string sql = "Select Id, Name From CRM_Task ORDER BY Name; ";

                using (reader = _currentDb.GetDataReader(sql))
                {
                    while (reader.Read())
                    {
                        CRM_TaskBE item = new CRM_TaskBE();
                        // Columns are read by position, so the select list must keep Id first and
                        // Name second.
                        item.Id         = reader.GetInt32(0);
                        item.Name       = reader.GetString(1);
                        list.Add(item);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close(); reader.Dispose();
                }
                Log.Write(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the task with this Id, or null when no row is found. Exceptions are logged and
        /// rethrown.
        /// </summary>
        public CRM_TaskBE GetTask(int id)
        {
            CRM_TaskBE item;
            System.Data.DataRow rw;
            var         parameters = new DbParameter[1];
            string      sqlText    = "Select         Id, Name " +
                                     "   From CRM_Task " +
                                     "    Where        Id = @p_id;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", id);
                rw = _currentDb.GetDataRow(sqlText, parameters);
                
                if (rw != null)
                {
                    item       = new CRM_TaskBE();
                    // A null Id or Name column leaves that property at its default instead of
                    // throwing.
                    if (!rw.IsNull("Id"))
                    {
                        item.Id = Convert.ToInt32(rw["Id"].ToString());
                    }
                    if (!rw.IsNull("Name"))
                    {
                        item.Name = rw["Name"].ToString();
                    }
                    return item;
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
        /// Removes every CRM_Task row whose Name equals task.Name, whatever its Id, so tasks that
        /// share a name are deleted together. Returns true once the command runs; failures,
        /// including the one a null task causes, are logged and rethrown.
        /// </summary>
        public bool DeleteTask(CRM_TaskBE task)
        {
            var parameters = new DbParameter[1];
            string sql     = "Delete from CRM_Task " +
                             "   Where        Name = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", task.Name);
                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// isNew chooses between an insert and an update. The insert supplies only Name, so the
        /// stored Id is not taken from task.Id; the update sets the name on the row with task.Id.
        /// Both return true once the command runs, and both log and rethrow on failure.
        /// </summary>
        public bool SaveTask(CRM_TaskBE task, bool isNew)
        {
            var parameters = new DbParameter[2];
            string SqlText = "";

            if (isNew)
            {
                SqlText = "Insert into CRM_Task(" +
                          "    Name)values(" +
                          "    @p_name);";
                try
                {
                    parameters[0] = _currentDb.CreateParameter("@p_id",   task.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_name", task.Name);
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
            else
            {
                SqlText = "Update CRM_Task " +
                          "    Set         Name = @p_name" +
                          "    Where         Id = @p_id;";
                try
                {
                    parameters[0] = _currentDb.CreateParameter("@p_id",   task.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_name", task.Name);
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns Max(Id)+1, or 1 for an empty table; for example, Ids 1, 2 and 5 give 6. If the
        /// value can't be parsed, TryParse leaves 0. If GetDataRow returns null, indexing it
        /// throws, and that error, like a query error, is logged and rethrown.
        /// </summary>
        public int GetNextTaskFreeId()
        {
            try
            {
                int result;
                int.TryParse(_currentDb.GetDataRow("Select ifnull( Max(Id) + 1,1) as Counter From CRM_Task")[0].ToString(), out result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists all priorities in the order the database returns them. Any failure gives an empty
        /// list with nothing logged, which looks the same as an empty table.
        /// </summary>
        public List<CrmPriority> GetAllPriorities()
        {
            try
            {
                List<CrmPriority> list = new List<CrmPriority>();
                DataTable         rs;
                DataRow           rw;

                string sql      = "Select Id, Priority From crm_priority; ";
                rs  = _currentDb.GetDataTable(sql);
                
                // On success the list has exactly one item per row, even when both columns are
                // null, since those only leave defaults.
                for (int i = 0; i < rs.Rows.Count; i++)
                {
                    CrmPriority item = new CrmPriority();
                    rw = rs.Rows[i];
                    if (!rw.IsNull("Id"))
                    {
                        item.Id = Convert.ToInt32(rw["Id"].ToString());
                    }
                    if (!rw.IsNull("Priority"))
                    {
                        item.Priority = rw["Priority"].ToString();
                    }
                    list.Add(item);
                }
                return list;
            }
            catch (Exception)
            {
                return new List<CrmPriority>();
            }
        }

        /// <summary>
        /// Never returns null. If GetDataRow returns null because no row matches, rw[0] throws
        /// after item.Id is already set, so the logged fallback has the requested Id but a default
        /// Priority. Callers therefore can't tell a missing row from a found one by checking for
        /// null.
        /// </summary>
        public CrmPriority GetPriority(int id)
        {
            CrmPriority item = new CrmPriority();
            var parameters = new DbParameter[1];
            string sqlText = "select priority from crm_priority " +
                             "   Where           id = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", id);
                System.Data.DataRow rw = _currentDb.GetDataRow(sqlText, parameters);
                
                item.Id        = id;
                item.Priority  = rw[0].ToString();
                return item;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return item;
            }
        }

        /// <summary>
        /// isNew inserts only the priority text, so the stored Id is not taken from priority.Id;
        /// otherwise it updates the text on the row with priority.Id. Returns true whenever the
        /// command ran, even if no row had that Id, and false after logging a failure.
        /// </summary>
        public bool SavePriority(CrmPriority priority, bool isNew)
        {
            DbParameter[] parameters;
            string SqlText = "";

            if (isNew)
            {
                try
                {
                    parameters    = new DbParameter[1];
                    parameters[0] = _currentDb.CreateParameter("@p_priority", priority.Priority);
                    SqlText       = "insert into crm_priority (priority) values(@p_priority)";
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return false;
                }
            }
            else
            {
                parameters = new DbParameter[2];
                SqlText = "Update crm_priority " +
                          "    Set         Priority = @p_priority" +
                          "    Where         Id = @p_id;";
                try
                {
                    parameters[0] = _currentDb.CreateParameter("@p_id", priority.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_priority", priority.Priority);
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Matches on the Priority text rather than the Id, so every row with that text is removed.
        /// True means the command ran; false means it failed and was logged.
        /// </summary>
        public bool DeletePriority(CrmPriority priority)
        {
            var parameters = new DbParameter[1];
            string sql     = "Delete from crm_priority " +
                             "   Where          Priority = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", priority.Priority);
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
        /// Same pattern as GetNextTaskFreeId, for crm_priority: an empty table gives 1, an
        /// unparsable result gives 0, and errors are logged and rethrown rather than returned as 0.
        /// </summary>
        public int GetNextPriorityFreeId()
        {
            try
            {
                int result;
                int.TryParse(_currentDb.GetDataRow("Select ifnull( Max(Id) + 1,1) as Counter From crm_priority")[0].ToString(), out result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same as GetAllPriorities, for CRM_State: null columns leave defaults, and any failure
        /// gives an empty list without logging.
        /// </summary>
        public List<CrmState> GetAllStates()
        {
            try
            {
                List<CrmState> list = new List<CrmState>();
                DataTable rs;
                DataRow rw;

                string sql = "Select Id, State From CRM_State; ";
                rs = _currentDb.GetDataTable(sql);
                
                for (int i = 0; i < rs.Rows.Count; i++)
                {
                    CrmState item = new CrmState();
                    rw = rs.Rows[i];
                    if (!rw.IsNull("Id"))
                    {
                        item.Id = Convert.ToInt32(rw["Id"].ToString());
                    }
                    if (!rw.IsNull("State"))
                    {
                        item.State = rw["State"].ToString();
                    }
                    list.Add(item);
                }
                return list;
            }
            catch (Exception)
            {
                return new List<CrmState>();
            }
        }

        /// <summary>
        /// Mirrors GetPriority: the item is never null. When no row matches, the error is logged
        /// and the item comes back with Id set and State at its default.
        /// </summary>
        public CrmState GetState(int id)
        {
            CrmState item   = new CrmState();
            var parameters  = new DbParameter[1];
            string sqlText  = "select state from crm_state " +
                              "   Where           id = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", id);
                System.Data.DataRow rw = _currentDb.GetDataRow(sqlText, parameters);
                
                item.Id     = id;
                item.State  = rw[0].ToString();
                return item;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return item;
            }
        }

        /// <summary>
        /// Same split as SavePriority: it inserts only the state text, or updates the text on the
        /// row with state.Id. Failures are logged and give false.
        /// </summary>
        public bool SaveState(CrmState state, bool isNew)
        {
            DbParameter[] parameters;
            string SqlText = "";

            if (isNew)
            {
                try
                {
                    parameters    = new DbParameter[1];
                    parameters[0] = _currentDb.CreateParameter("@p_state", state.State);
                    SqlText       = "insert into crm_state (state) values(@p_state)";
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return false;
                }
            }
            else
            {
                parameters = new DbParameter[2];
                SqlText = "Update crm_state " +
                          "    Set         State = @p_state" +
                          "    Where         Id = @p_id;";
                try
                {
                    parameters[0] = _currentDb.CreateParameter("@p_id", state.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_state", state.State);
                    _currentDb.ExecuteCommand(SqlText, parameters);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes by State text, so rows that share that text are all removed, whatever their Id.
        /// </summary>
        public bool DeleteState(CrmState state)
        {
            var parameters = new DbParameter[1];
            string sql     = "Delete from crm_state " +
                             "   Where          State = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", state.State);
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
        /// crm_state version of the next-Id query: Max(Id)+1, 1 for an empty table, 0 if the result
        /// can't be parsed, and errors logged and rethrown.
        /// </summary>
        public int GetNextStateFreeId()
        {
            try
            {
                int result;
                int.TryParse(_currentDb.GetDataRow("Select ifnull( Max(Id) + 1,1) as Counter From crm_state")[0].ToString(), out result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
