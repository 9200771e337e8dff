/*
 * Reads and writes CRM history records in the CRM_History table through one DbUniversal object,
 * which is set at construction and shared by every method. Each history reader runs a query and
 * copies the non-null columns of every DataRow onto a fresh CRM_HistoryBE. It then passes the
 * single entity, or the whole list, to ExtendableObjectDataProvider to fill extension data. Writes
 * enter through Save, which dispatches to Insert or Update, while Delete removes a row by Id; on a
 * MySQL database these also save or delete the extension data, each at its own point relative to
 * the main statement. A separate reader lists a customer's receipts as ReceiptDocument objects,
 * resolving document type and salesman from global in-memory lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Linq;

namespace RalnoRa.Data
{
    /// <summary>
    /// Error handling differs by method. The readers log and then return an empty entity, an empty
    /// list or null, depending on the method. Delete, Save, Insert and Update rethrow, so write
    /// failures reach the caller.
    /// </summary>
    public class CrmProvider : IEntityProvider<CRM_HistoryBE>, IEntityProvider<CRM_HistoryBE, string>
    {
        /// <summary>
        /// Every query, parameter creation and DbType check goes through this object. It is also
        /// handed to each ExtendableObjectDataProvider, so extension data is read and written on
        /// the same database. Only the constructors assign it.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Binds to whatever Db.CurrentDatabase holds at construction time. The reference is stored
        /// in the field, so reassigning that property later does not reach an instance already
        /// built.
        /// </summary>
        public CrmProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given context for all later calls; a null context is not checked here.
        /// </summary>
        public CrmProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region Get
        /// <summary>
        /// Parses the key as an int and defers to Get(int); for example "42" looks up Id 42. A null
        /// key converts to 0 and queries Id 0. A non-numeric key such as "abc" throws
        /// FormatException, and a value beyond int range throws OverflowException. Both are logged
        /// and answered with a new empty entity rather than null. Get(int) catches its own
        /// failures, so this catch mostly serves the conversion.
        /// </summary>
        public CRM_HistoryBE Get(string KeyId)
        {
            try
            {
                return Get(Convert.ToInt32(KeyId));
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                return new CRM_HistoryBE();
            }

        }

        /// <summary>
        /// Loads one history row by primary key together with its extension data. It returns null
        /// when no row matches and a new empty entity when anything throws, so callers can tell
        /// not-found from failure only by that difference.
        /// </summary>
        public CRM_HistoryBE Get(int id)
        {
            try
            {
                var sql =
                    $"Select " +
                    $"        Id, CustomerKeyId, Date, Task_Id, User, Obs, incharge_user_id, state_id, priority_id, end_date,time,endtime " +
                    $"   From CRM_History " +
                    $"   Where " +
                    $"       Id = @p_id;";

                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_id", id)
                };

                // A null result is treated as no matching row and leads to the return null below.
                DataRow dataRow = _currentDb.GetDataRow(sql, parameter);

                if (dataRow != null)
                {
                    var entity =  new CRM_HistoryBE();

                    // Each column is copied only when it isn't DBNull, so a NULL in the database
                    // leaves the property at its default. Values pass through ToString and
                    // Convert. Text that won't parse throws, and the partly filled entity is
                    // discarded in the catch.
                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        // Dates round-trip through their string form. DateTime.ToString and
                        // Convert.ToDateTime both use the current culture, so the text written is
                        // the text read back.
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("incharge_user_id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["incharge_user_id"].ToString());
                    }

                    if (!dataRow.IsNull("state_id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["state_id"].ToString());
                    }

                    if (!dataRow.IsNull("priority_id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["priority_id"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["time"].ToString());
                    }

                    if (!dataRow.IsNull("endtime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["endtime"].ToString());
                    }


                    // Extension data is filled only for a found row, after every base column is
                    // set. Fill takes the entity by ref, so the method returns whatever instance
                    // Fill leaves in the variable.
                    new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).Fill(ref entity);
                    return entity;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure, whether in the query, a conversion or Fill, is logged and turned
                // into an empty entity.
                Log.Write(ex);
                return new CRM_HistoryBE();
            }
        }

        /// <summary>
        /// Returns the history row with the highest Id whose User column equals the argument; the
        /// parameter named KeyId holds that user value. When no row exists or an error occurs, the
        /// result is an empty entity.
        /// </summary>
        public CRM_HistoryBE GetLastCrmByUser(int KeyId)
        {
            
            // The entity is created before the try, so the no-row path and the catch path both
            // return this same object. It stays empty unless a row was found.
            CRM_HistoryBE entity = new CRM_HistoryBE();
            try
            {
               
                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_userId",KeyId)
                };

                // Ordering by Id descending with LIMIT 1 picks the row with the largest Id, not
                // the one with the latest Date or Time.
                string sql = $"SELECT * FROM crm_history where User = @p_userId order by Id DESC LIMIT 1;";

                DataRow dataRow = _currentDb.GetDataRow(sql, parameter);

                if (dataRow != null)
                {
                    
                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("incharge_user_id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["incharge_user_id"].ToString());
                    }

                    if (!dataRow.IsNull("state_id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["state_id"].ToString());
                    }

                    if (!dataRow.IsNull("priority_id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["priority_id"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["time"].ToString());
                    }

                    if (!dataRow.IsNull("endtime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["endtime"].ToString());
                    }

                }

                // Unlike Get(int), Fill runs even when no row was found, so an empty entity still
                // goes through the extension provider.
                new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).Fill(ref entity);

            }
            catch (Exception ex)
            {
                // The error is only logged. Execution falls through to return the entity in
                // whatever state it had reached.
                Log.Write(ex);
            }

            return entity;

        }

        /// <summary>
        /// Lists every history row across all customers, newest first. The names of the user,
        /// in-charge user, customer, task, state and priority are joined in, and extension data is
        /// filled for the whole list.
        /// </summary>
        public List<CRM_HistoryBE> GetAll()
        {
            try
            {
                var entityList = new List<CRM_HistoryBE>();

                // LEFT JOINs keep history rows whose lookup ids match nothing; those names come
                // back NULL, so their properties stay unset. ifnull turns missing state and
                // priority text into empty strings instead. users is joined twice: once for the
                // author in User, and once as icu for incharge_user_id. Sorting by Date and then
                // Time puts the latest entry of each day first.
                var sql = "SELECT CRMH.Id AS Id,\r\n\t\t\t\t\t\t\t\t       CRMH.CustomerKeyId,\r\n\t\t\t\t\t\t\t\t       CRMH.Date,\r\n                                       CRMH.Time,\r\n\t\t\t\t\t\t\t\t       CRMH.Task_Id,\r\n\t\t\t\t\t\t\t\t       CRMH.User,\r\n\t\t\t\t\t\t\t\t       CRMH.Obs,\r\n\t\t\t\t\t\t\t\t       CRMH.state_id,\r\n\t\t\t\t\t\t\t\t       CRMH.priority_id,\r\n\t\t\t\t\t\t\t\t       CRMH.end_date as end_date,\r\n                                       CRMH.EndTime,\r\n\t\t\t\t\t\t\t\t       CRMH.incharge_user_id,\r\n\t\t\t\t\t\t\t\t       users.name AS username,\r\n\t\t\t\t\t\t\t\t\t   icu.name AS incharge_user_name,\r\n\t\t\t\t\t\t\t\t       Entities.name AS customer_name,\r\n\t\t\t\t\t\t\t       \t   crm_task.name AS task_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_state.state,'') AS state_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_priority.priority,'') AS priority_description\r\n\t\t\t\t\t\t\t\tFROM crm_history AS CRMH\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_task ON CRM_task.Id = CRMH.Task_Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users ON CRMH.User = Users.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users as icu ON CRMH.incharge_user_id = icu.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN Entities ON CRMH.CustomerKeyId = Entities.KeyId\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_state ON CRMH.state_id = crm_state.id\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_priority ON CRMH.priority_id = crm_priority.id\r\n                                ORDER BY CRMH.Date DESC, CRMH.Time DESC;";

                DataTable dataTable = _currentDb.GetDataTable(sql);

                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var entity = new CRM_HistoryBE();

                    var dataRow = dataTable.Rows[i];

                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("Time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["Time"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("EndTime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["EndTime"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    // DataColumnCollection falls back to a case-insensitive name match when no
                    // exact match exists. That is how "UserName" finds the username alias and
                    // "State_Id" finds state_id.
                    if (!dataRow.IsNull("UserName"))
                    {
                        entity.UserName = dataRow["UserName"].ToString();
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("task_description"))
                    {
                        entity.TaskDescription = dataRow["task_description"].ToString();
                    }

                    if (!dataRow.IsNull("Customer_Name"))
                    {
                        entity.CustomerName = dataRow["Customer_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["State_Id"].ToString());
                    }

                    if (!dataRow.IsNull("Priority_Id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["Priority_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["InCharge_User_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Name"))
                    {
                        entity.InChargeUserName = dataRow["InCharge_User_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Description"))
                    {
                        entity.StateDescription = dataRow["State_Description"].ToString();
                    }

                    if (!dataRow.IsNull("Priority_Description"))
                    {
                        entity.PriorityDescription = dataRow["Priority_Description"].ToString();
                    }

                    entityList.Add(entity);
                }

                // FillAll runs once on the complete list after the loop, not once per row.
                new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).FillAll(entityList);

                return entityList;
            }
            catch (Exception ex)
            {
                // The exception is logged as text and an empty list is returned, so a failed query
                // looks to callers like an empty history.
                Log.Write(ex.ToString());
                return new List<CRM_HistoryBE>();
            }
        }

        /// <summary>
        /// Runs the same joined query as GetAll, limited to one customer key and ordered newest
        /// first. A call with only one argument binds to this overload rather than the one with the
        /// optional sqlFilter, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        public List<CRM_HistoryBE> GetAllCustomerHistoryTasks(string customerKeyId)
        {
            try
            {
                var entityList = new List<CRM_HistoryBE>();

                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_customerKeyId", customerKeyId)
                };

                // The customer key is passed as a parameter, not inserted into the text. The
                // select list adds time and endtime, which the loop reads near its end.
                var sql = "SELECT CRMH.Id AS Id,\r\n\t\t\t\t\t\t\t\t       CRMH.CustomerKeyId,\r\n\t\t\t\t\t\t\t\t       CRMH.Date,\r\n\t\t\t\t\t\t\t\t       CRMH.Task_Id,\r\n\t\t\t\t\t\t\t\t       CRMH.User,\r\n\t\t\t\t\t\t\t\t       CRMH.Obs,\r\n\t\t\t\t\t\t\t\t       CRMH.state_id,\r\n\t\t\t\t\t\t\t\t       CRMH.priority_id,\r\n\t\t\t\t\t\t\t\t       CRMH.end_date as end_date,\r\n\t\t\t\t\t\t\t\t       CRMH.incharge_user_id,\r\n                                        CRMH.time,\r\n                                        CRMH.endtime,\r\n\t\t\t\t\t\t\t\t       users.name AS username,\r\n\t\t\t\t\t\t\t\t\t   icu.name AS incharge_user_name,\r\n\t\t\t\t\t\t\t\t       Entities.name AS customer_name,\r\n\t\t\t\t\t\t\t       \t   crm_task.name AS task_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_state.state,'') AS state_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_priority.priority,'') AS priority_description\r\n\t\t\t\t\t\t\t\tFROM crm_history AS CRMH\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_task ON CRM_task.Id = CRMH.Task_Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users ON CRMH.User = Users.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users as icu ON CRMH.incharge_user_id = icu.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN Entities ON CRMH.CustomerKeyId = Entities.KeyId\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_state ON CRMH.state_id = crm_state.id\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_priority ON CRMH.priority_id = crm_priority.id\r\n\t\t\t\t\t\t\t\t WHERE CustomerKeyId = @p_customerKeyId" +
                              " ORDER BY Date DESC, Time DESC;";

                DataTable dataTable = _currentDb.GetDataTable(sql, parameter);

                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var entity = new CRM_HistoryBE();

                    var dataRow = dataTable.Rows[i];

                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    if (!dataRow.IsNull("UserName"))
                    {
                        entity.UserName = dataRow["UserName"].ToString();
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("task_description"))
                    {
                        entity.TaskDescription = dataRow["task_description"].ToString();
                    }

                    if (!dataRow.IsNull("Customer_Name"))
                    {
                        entity.CustomerName = dataRow["Customer_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["State_Id"].ToString());
                    }

                    if (!dataRow.IsNull("Priority_Id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["Priority_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["InCharge_User_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Name"))
                    {
                        entity.InChargeUserName = dataRow["InCharge_User_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Description"))
                    {
                        entity.StateDescription = dataRow["State_Description"].ToString();
                    }

                    if (!dataRow.IsNull("Priority_Description"))
                    {
                        entity.PriorityDescription = dataRow["Priority_Description"].ToString();
                    }

                    if (!dataRow.IsNull("time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["time"].ToString());
                    }

                    if (!dataRow.IsNull("endtime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["endtime"].ToString());
                    }

                    entityList.Add(entity);
                }

                // Extension data is filled for all rows in one call, after mapping.
                new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).FillAll(entityList);

                return entityList;
            }
            catch (Exception ex)
            {
                // On failure this overload logs and returns null, not an empty list, so callers
                // must null-check the result.
                Log.Write(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns one page of up to 10 rows of a customer's history, using the same joined query
        /// and ordering as GetAllCustomerHistoryTasks.
        /// </summary>
        public List<CRM_HistoryBE> GetPaginatedCustomerHistoryTasks(string customerKeyId, int page)
        {
            // page is zero-based with a fixed page size of 10. Page 0 gives offset 0 and rows 1 to
            // 10; page 2 gives offset 20 and rows 21 to 30. page should not be negative.
            var start = page * 10;

            try
            {
                var entityList = new List<CRM_HistoryBE>();

                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_customerKeyId", customerKeyId)
                };

                // The customer key stays a parameter; only start, an int, is concatenated into
                // LIMIT start,10. With page 2 the tail reads ORDER BY Date DESC, Time DESC LIMIT
                // 20,10. A page past the last row yields an empty list.
                var sql = "SELECT CRMH.Id AS Id,\r\n\t\t\t\t\t\t\t\t       CRMH.CustomerKeyId,\r\n\t\t\t\t\t\t\t\t       CRMH.Date,\r\n\t\t\t\t\t\t\t\t       CRMH.Task_Id,\r\n\t\t\t\t\t\t\t\t       CRMH.User,\r\n\t\t\t\t\t\t\t\t       CRMH.Obs,\r\n\t\t\t\t\t\t\t\t       CRMH.state_id,\r\n\t\t\t\t\t\t\t\t       CRMH.priority_id,\r\n\t\t\t\t\t\t\t\t       CRMH.end_date as end_date,\r\n\t\t\t\t\t\t\t\t       CRMH.incharge_user_id,\r\n                                        CRMH.time,\r\n                                        CRMH.endtime,\r\n\t\t\t\t\t\t\t\t       users.name AS username,\r\n\t\t\t\t\t\t\t\t\t   icu.name AS incharge_user_name,\r\n\t\t\t\t\t\t\t\t       Entities.name AS customer_name,\r\n\t\t\t\t\t\t\t       \t   crm_task.name AS task_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_state.state,'') AS state_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_priority.priority,'') AS priority_description\r\n\t\t\t\t\t\t\t\tFROM crm_history AS CRMH\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_task ON CRM_task.Id = CRMH.Task_Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users ON CRMH.User = Users.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users as icu ON CRMH.incharge_user_id = icu.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN Entities ON CRMH.CustomerKeyId = Entities.KeyId\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_state ON CRMH.state_id = crm_state.id\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_priority ON CRMH.priority_id = crm_priority.id\r\n\t\t\t\t\t\t\t\tWHERE CustomerKeyId = @p_customerKeyId" +
                              " ORDER BY Date DESC, Time DESC LIMIT " + start.ToString() + ",10;";

                DataTable dataTable = _currentDb.GetDataTable(sql, parameter);

                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var entity = new CRM_HistoryBE();

                    var dataRow = dataTable.Rows[i];

                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    if (!dataRow.IsNull("UserName"))
                    {
                        entity.UserName = dataRow["UserName"].ToString();
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("task_description"))
                    {
                        entity.TaskDescription = dataRow["task_description"].ToString();
                    }

                    if (!dataRow.IsNull("Customer_Name"))
                    {
                        entity.CustomerName = dataRow["Customer_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["State_Id"].ToString());
                    }

                    if (!dataRow.IsNull("Priority_Id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["Priority_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["InCharge_User_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Name"))
                    {
                        entity.InChargeUserName = dataRow["InCharge_User_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Description"))
                    {
                        entity.StateDescription = dataRow["State_Description"].ToString();
                    }

                    if (!dataRow.IsNull("Priority_Description"))
                    {
                        entity.PriorityDescription = dataRow["Priority_Description"].ToString();
                    }

                    if (!dataRow.IsNull("time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["time"].ToString());
                    }

                    if (!dataRow.IsNull("endtime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["endtime"].ToString());
                    }

                    entityList.Add(entity);
                }

                new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).FillAll(entityList);

                return entityList;
            }
            catch (Exception ex)
            {
                // Failure returns null, as in the unpaged per-customer reader.
                Log.Write(ex.ToString());
                return null;
            }
        }

        #endregion Get
        #region Save and Delete

        /// <summary>
        /// Removes a history row by Id. On MySQL it first removes the row's extension data through
        /// ExtendableObjectDataProvider. It returns true once the delete command has run, whether
        /// or not a row matched. Any failure is logged and rethrown.
        /// </summary>
        public bool Delete(CRM_HistoryBE Entity)
        {
            var sql = "Delete from CRM_History " +
                      "   Where " +
                      "       Id = @p_id;";

            try
            {
                // The extension delete comes before the base row's delete. On other database types
                // the extension data is not touched here.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).Delete(Entity);
                }

                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_id", Entity.Id)
                };

                // Only Entity.Id feeds the statement, so an entity that carries just its Id is
                // enough to delete the row.
                _currentDb.ExecuteCommand(sql, parameter);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// isNew picks the statement. True inserts the row and writes the generated Id back onto
        /// the entity; false updates the row whose Id the entity already holds. A true result means
        /// only that nothing threw. Insert and Update rethrow, and this method logs and rethrows
        /// again.
        /// </summary>
        public bool Save(CRM_HistoryBE Entity, bool isNew)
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
        /// Inserts a new row and sets cRM_Histor.Id from the database, then on MySQL saves the
        /// extension data. Exceptions pass up to Save, which logs them.
        /// </summary>
        private void Insert(CRM_HistoryBE cRM_Histor)
        {
            // The second statement, SELECT LAST_INSERT_ID(), runs in the same command and returns
            // the generated key as a one-row result named Id. That is why the insert is sent
            // through GetDataRow. Id itself is not in the inserted column list.
            var sql =
                $"Insert into CRM_History(" +
                $"    CustomerKeyId, Date, Task_Id, User, Obs, incharge_user_id, state_id, priority_id, end_date,time,endtime )" +
                $"values(" +
                $"    @p_customerKeyId, @p_date, @p_task_Id, @p_user, @p_obs, @p_incharge_user_id, @p_state_id, @p_priority_id, @p_end_date,@p_time,@p_endtime); SELECT LAST_INSERT_ID() AS Id;";

            try
            {
                // \p{Cs} is the Unicode surrogate category, so this removes both halves of every
                // surrogate pair, such as an emoji, from Obs; other characters are kept. The
                // cleaned text is written back onto the caller's entity. A null Obs makes
                // Regex.Replace throw ArgumentNullException, so Obs must be non-null to save.
                cRM_Histor.Obs = System.Text.RegularExpressions.Regex.Replace(cRM_Histor.Obs, @"\p{Cs}", "");

                // Each placeholder in the insert has a parameter here. Dates and times are passed
                // as the entity's values, not as text.
                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_id", cRM_Histor.Id),
                    _currentDb.CreateParameter("@p_customerKeyId", cRM_Histor.CustomerKeyId),
                    _currentDb.CreateParameter("@p_date", cRM_Histor.Date),
                    _currentDb.CreateParameter("@p_task_Id", cRM_Histor.Task_Id),
                    _currentDb.CreateParameter("@p_user", cRM_Histor.User),
                    _currentDb.CreateParameter("@p_obs", cRM_Histor.Obs),
                    _currentDb.CreateParameter("@p_incharge_user_id", cRM_Histor.InChargeUserId),
                    _currentDb.CreateParameter("@p_state_id", cRM_Histor.StateId),
                    _currentDb.CreateParameter("@p_priority_id", cRM_Histor.PriorityId),
                    _currentDb.CreateParameter("@p_end_date", cRM_Histor.EndDate),
                    _currentDb.CreateParameter("@p_time", cRM_Histor.Time),
                    _currentDb.CreateParameter("@p_endtime", cRM_Histor.EndTime),
                };

                DataRow dataRow = _currentDb.GetDataRow(sql, parameter);
                // When a row comes back, its Id becomes the entity's Id, so after Save with isNew
                // true the caller's object carries the new key.
                if ((dataRow != null) && (dataRow["Id"] != null))
                {
                    cRM_Histor.Id = Convert.ToInt32(dataRow["Id"]);
                }
                // The extension save runs after the Id has been copied, so
                // ExtendableObjectDataProvider.Save receives the entity with its generated Id. It
                // is skipped on other database types.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).Save(cRM_Histor, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites every listed column of the row matching cRM_Histor.Id with the entity's
        /// values. Properties left at their defaults therefore replace what is stored.
        /// </summary>
        private void Update(CRM_HistoryBE cRM_Histor)
        {
            var sql =
                $"Update CRM_History " +
                $"   Set " +
                $"        CustomerKeyId = @p_customerKeyId, Date = @p_date, Task_Id = @p_task_Id, User = @p_user, Obs = @p_obs, incharge_user_id = @p_incharge_user_id, state_id= @p_state_id, priority_id = @p_priority_id, end_date = @p_end_date, Time = @p_time, EndTime = @p_endtime " +
                $"   Where " +
                $"        Id = @p_id;";

            try
            {
                // Strips surrogates as Insert does, with the same requirement that Obs be
                // non-null.
                cRM_Histor.Obs = System.Text.RegularExpressions.Regex.Replace(cRM_Histor.Obs, @"\p{Cs}", "");

                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_id", cRM_Histor.Id),
                    _currentDb.CreateParameter("@p_customerKeyId", cRM_Histor.CustomerKeyId),
                    _currentDb.CreateParameter("@p_date", cRM_Histor.Date),
                    _currentDb.CreateParameter("@p_task_Id", cRM_Histor.Task_Id),
                    _currentDb.CreateParameter("@p_user", cRM_Histor.User),
                    _currentDb.CreateParameter("@p_obs", cRM_Histor.Obs),
                    _currentDb.CreateParameter("@p_incharge_user_id", cRM_Histor.InChargeUserId),
                    _currentDb.CreateParameter("@p_state_id", cRM_Histor.StateId),
                    _currentDb.CreateParameter("@p_priority_id", cRM_Histor.PriorityId),
                    _currentDb.CreateParameter("@p_end_date", cRM_Histor.EndDate),
                    _currentDb.CreateParameter("@p_time", cRM_Histor.Time),
                    _currentDb.CreateParameter("@p_endtime", cRM_Histor.EndTime),
                };

                // Here the extension save comes before the base update, the reverse of Insert; the
                // Id is already known at this point.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).Save(cRM_Histor, false);
                }

                // The affected row count is not checked, so an Id with no row changes nothing and
                // Save still returns true.
                _currentDb.ExecuteCommand(sql, parameter);
            }
            catch (Exception ex)
            {
                // Rethrows to Save, which logs the error.
                throw ex;
            }
        }

        public void Fill(CRM_HistoryBE Entity)
        {
        }
        #endregion

        /// <summary>
        /// Lists a customer's receipts that are not flagged deleted, newest creation date first, as
        /// ReceiptDocument objects. Unlike the history readers, it does no DBNull checks and no
        /// extension fill.
        /// </summary>
        public List<ReceiptDocument> GetAllPaymentsByCustomer(string customerId)
        {
            try
            {
                var parameter = new DbParameter[]
                {
                    _currentDb.CreateParameter("@p_customerKeyId",customerId)
                };

                // entitykeyid is compared with the parameter, and Deleted = 0 drops receipts
                // flagged as deleted. Columns are read back by name below, where spellings such as
                // creationdate and CreationDate match through the case-insensitive column lookup.
                string sql = "select " +
                                    "        receiptsheaders.Number, " +
                                    "        receiptsheaders.SerieId, " +
                                    "        receiptsheaders.DocumentTypeId, " +
                                    "        receiptsheaders.total," +
                                    "        receiptsheaders.OtherValues," +
                                    "        receiptsheaders.creationdate, " +
                                    "        receiptsheaders.obs, " +
                                    "        receiptsheaders.CreationUserId" +
                                    "    from " +
                                    "        receiptsheaders" +
                                    "    where " +
                                    "        entitykeyid = @p_customerKeyId and " +
                                    "        Deleted = 0 " +
                                    "    order by creationdate desc";
                DataTable dataTable = _currentDb.GetDataTable(sql, parameter);

                var entityList = new List<ReceiptDocument>();
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var entity = new ReceiptDocument();

                    // Number, SerieId, DocumentTypeId and CreationUserId are converted from text
                    // with no DBNull check. A NULL there becomes an empty string, Convert.ToInt32
                    // throws FormatException, and the whole call ends in the catch with an empty
                    // list.
                    entity.Number = Convert.ToInt32(dataTable.Rows[i]["Number"].ToString());
                    entity.Series = Convert.ToInt32(dataTable.Rows[i]["SerieId"].ToString());
                    entity.Type = Convert.ToInt32(dataTable.Rows[i]["DocumentTypeId"].ToString());
                    // TypeEntity is looked up by type id and stays null when no entry matches. If
                    // the global list itself is null, FirstOrDefault throws ArgumentNullException
                    // and the method returns an empty list.
                    entity.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == entity.Type);
                    entity.CreateDate = Convert.ToDateTime(dataTable.Rows[i]["CreationDate"].ToString());
                    entity.TotalAmount = StringUtils.StringToDecimal(dataTable.Rows[i]["Total"].ToString());
                    entity.OtherValues = StringUtils.StringToDecimal(dataTable.Rows[i]["OtherValues"].ToString());
                    var userId = Convert.ToInt32(dataTable.Rows[i]["CreationUserId"].ToString());
                    // The salesman is the employee whose Id equals CreationUserId. A creator not
                    // in the list gets a new empty UserBE, so Salesman is set on every returned
                    // receipt.
                    entity.Salesman = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == userId);
                    if (entity.Salesman == null)
                    {
                        entity.Salesman = new UserBE();
                    }
                    // A NULL Obs reads as an empty string, because DBNull.ToString returns an
                    // empty string.
                    entity.Observation = dataTable.Rows[i]["Obs"].ToString();
                    entityList.Add(entity);
                }

                return entityList;

            }
            catch (Exception ex)
            {
                // Any failure, including one bad receipt row, logs and returns an empty list
                // instead of the receipts read so far.
                Log.Write(ex);
                return new List<ReceiptDocument>();
            }
        }

        /// <summary>
        /// Returns history rows for one customer, or for all customers when customerKeyId is null,
        /// with extra SQL text from sqlFilter added to the query. In the all-customer case the
        /// filter is inserted as given, so it must start with WHERE if it filters. With a key, the
        /// filter becomes AND conditions on top of the customer match. Errors log and return an
        /// empty list.
        /// </summary>
        public List<CRM_HistoryBE> GetAllCustomerHistoryTasks(string customerKeyId,string sqlFilter = "")
        {
            try
            {
                var entityList = new List<CRM_HistoryBE>();

                // An empty parameter array serves the all-customer query, which has no
                // placeholders.
                var parameter = new DbParameter[0];

                var sql = "";
                // Only a null key selects the query over all customers.
                if (customerKeyId == null)
                {
                    // This query joins customers rather than Entities for customer_name. It reads
                    // state and priority text without ifnull, so a missing state or priority
                    // leaves those properties unset instead of empty. sqlFilter sits between the
                    // last join and ORDER BY; for example, "WHERE state_id = 2" produces "...
                    // crm_priority.id WHERE state_id = 2 ORDER BY Date desc, Time desc".
                    sql = "SELECT CRMH.Id AS Id,\r\n\t\t\t\t\t\t\t\t       CRMH.CustomerKeyId,\r\n\t\t\t\t\t\t\t\t       CRMH.Date,\r\n\t\t\t\t\t\t\t\t       CRMH.Task_Id,\r\n\t\t\t\t\t\t\t\t       CRMH.User,\r\n\t\t\t\t\t\t\t\t       CRMH.Obs,\r\n\t\t\t\t\t\t\t\t       CRMH.state_id,\r\n\t\t\t\t\t\t\t\t       CRMH.priority_id,\r\n\t\t\t\t\t\t\t\t       CRMH.end_date as end_date,\r\n\t\t\t\t\t\t\t\t       CRMH.incharge_user_id,\r\n                                        CRMH.time,\r\n                                        CRMH.endtime,\r\n\t\t\t\t\t\t\t\t       users.name AS username,\r\n\t\t\t\t\t\t\t\t\t   icu.name AS incharge_user_name,\r\n\t\t\t\t\t\t\t\t       customers.name AS customer_name,\r\n\t\t\t\t\t\t\t       \t   crm_task.name AS task_description,\r\n\t\t\t\t\t\t\t\t       crm_state.state AS state_description,\r\n\t\t\t\t\t\t\t\t       crm_priority.priority AS priority_description\r\n\t\t\t\t\t\t\t\tFROM crm_history AS CRMH\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_task ON CRM_task.Id = CRMH.Task_Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users ON CRMH.User = Users.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users as icu ON CRMH.incharge_user_id = icu.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN customers ON CRMH.CustomerKeyId = Customers.KeyId\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_state ON CRMH.state_id = crm_state.id\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_priority ON CRMH.priority_id = crm_priority.id " + sqlFilter + " ORDER BY Date desc, Time desc";
                }
                else
                {
                    // The filter is rewritten to follow the customer condition: every upper-case
                    // WHERE is removed and AND is prefixed, so "WHERE state_id = 2" becomes "AND
                    // state_id = 2". Replace is case-sensitive, so callers must write WHERE in
                    // upper case. A null sqlFilter throws here and ends in the catch with an empty
                    // list.
                    if (sqlFilter.Length > 0)
                    {
                        sqlFilter = "AND " + sqlFilter.Replace("WHERE", "");
                    }
                    // Unlike the all-customer branch, this query has a placeholder, so the key is
                    // bound here.
                    parameter = new DbParameter[]
                    {
                        _currentDb.CreateParameter("@p_customerKeyId", customerKeyId)
                    };
                    // The customer condition comes first, then the rewritten filter, then ORDER
                    // BY. Time and EndTime are aliased as time and endtime, the names the loop
                    // reads.
                    sql = "SELECT CRMH.Id AS Id,\r\n\t\t\t\t\t\t\t\t       CRMH.CustomerKeyId,\r\n\t\t\t\t\t\t\t\t       CRMH.Date,\r\n\t\t\t\t\t\t\t\t       CRMH.Task_Id,\r\n\t\t\t\t\t\t\t\t       CRMH.User,\r\n\t\t\t\t\t\t\t\t       CRMH.Obs,\r\n\t\t\t\t\t\t\t\t       CRMH.state_id,\r\n\t\t\t\t\t\t\t\t       CRMH.priority_id,\r\n\t\t\t\t\t\t\t\t       CRMH.end_date as end_date,\r\n                                       CRMH.Time as time,\r\n                                       CRMH.EndTime as endtime,\r\n\t\t\t\t\t\t\t\t       CRMH.incharge_user_id,\r\n\t\t\t\t\t\t\t\t       users.name AS username,\r\n\t\t\t\t\t\t\t\t\t   icu.name AS incharge_user_name,\r\n\t\t\t\t\t\t\t\t       customers.name AS customer_name,\r\n\t\t\t\t\t\t\t       \t   crm_task.name AS task_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_state.state,'') AS state_description,\r\n\t\t\t\t\t\t\t\t       ifnull(crm_priority.priority,'') AS priority_description\r\n\t\t\t\t\t\t\t\tFROM crm_history AS CRMH\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_task ON CRM_task.Id = CRMH.Task_Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users ON CRMH.User = Users.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN users as icu ON CRMH.incharge_user_id = icu.Id\r\n\t\t\t\t\t\t\t\tLEFT JOIN customers ON CRMH.CustomerKeyId = Customers.KeyId\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_state ON CRMH.state_id = crm_state.id\r\n\t\t\t\t\t\t\t\tLEFT JOIN crm_priority ON CRMH.priority_id = crm_priority.id\r\n\t\t\t\t\t\t\t\tWHERE CustomerKeyId = @p_customerKeyId" +
                              " " + sqlFilter + " ORDER BY Date DESC, Time desc;";
                }

                // Both branches share this call and the mapping loop below, which reads the same
                // column names from either query.
                DataTable dataTable = _currentDb.GetDataTable(sql, parameter);

                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var entity = new CRM_HistoryBE();

                    var dataRow = dataTable.Rows[i];

                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("CustomerKeyId"))
                    {
                        entity.CustomerKeyId = dataRow["CustomerKeyId"].ToString();
                    }

                    if (!dataRow.IsNull("Date"))
                    {
                        entity.Date = Convert.ToDateTime(dataRow["Date"].ToString());
                    }

                    if (!dataRow.IsNull("end_date"))
                    {
                        entity.EndDate = Convert.ToDateTime(dataRow["end_date"].ToString());
                    }

                    if (!dataRow.IsNull("Task_Id"))
                    {
                        entity.Task_Id = Convert.ToInt32(dataRow["Task_Id"].ToString());
                    }

                    if (!dataRow.IsNull("UserName"))
                    {
                        entity.UserName = dataRow["UserName"].ToString();
                    }

                    if (!dataRow.IsNull("User"))
                    {
                        entity.User = Convert.ToInt32(dataRow["User"].ToString());
                    }

                    if (!dataRow.IsNull("Obs"))
                    {
                        entity.Obs = dataRow["Obs"].ToString();
                    }

                    if (!dataRow.IsNull("task_description"))
                    {
                        entity.TaskDescription = dataRow["task_description"].ToString();
                    }

                    if (!dataRow.IsNull("Customer_Name"))
                    {
                        entity.CustomerName = dataRow["Customer_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Id"))
                    {
                        entity.StateId = Convert.ToInt32(dataRow["State_Id"].ToString());
                    }

                    if (!dataRow.IsNull("Priority_Id"))
                    {
                        entity.PriorityId = Convert.ToInt32(dataRow["Priority_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Id"))
                    {
                        entity.InChargeUserId = Convert.ToInt32(dataRow["InCharge_User_Id"].ToString());
                    }

                    if (!dataRow.IsNull("InCharge_User_Name"))
                    {
                        entity.InChargeUserName = dataRow["InCharge_User_Name"].ToString();
                    }

                    if (!dataRow.IsNull("State_Description"))
                    {
                        entity.StateDescription = dataRow["State_Description"].ToString();
                    }

                    if (!dataRow.IsNull("Priority_Description"))
                    {
                        entity.PriorityDescription = dataRow["Priority_Description"].ToString();
                    }

                    if (!dataRow.IsNull("time"))
                    {
                        entity.Time = Convert.ToDateTime(dataRow["time"].ToString());
                    }

                    if (!dataRow.IsNull("endtime"))
                    {
                        entity.EndTime = Convert.ToDateTime(dataRow["endtime"].ToString());
                    }

                    entityList.Add(entity);
                }

                // Extension data is filled once for the whole list, whichever branch built the
                // query.
                new ExtendableObjectDataProvider<CRM_HistoryBE>(_currentDb).FillAll(entityList);

                return entityList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return new List<CRM_HistoryBE>();
            }
        }
    }
}
