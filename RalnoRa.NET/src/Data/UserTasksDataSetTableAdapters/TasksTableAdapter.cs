/*
 * Loads and saves task rows between the UserTask table and a UserTasksDataSet.TasksDataTable
 * through a MySqlDataAdapter, limited by a join with usertaskpermission to tasks the current user
 * may see. The adapter, its insert, update and delete commands, and two select commands (all
 * visible tasks, and the user's own tasks with reminders) are built lazily on first access and
 * share one connection taken from Db.CurrentDatabase. Two MySqlParameter instances, for the
 * current user id and the current time, are shared by several commands. Each Fill and Update
 * therefore first refreshes them, then opens the connection and picks the online or offline
 * database, runs the adapter and closes the connection again.
 */
namespace RalnoRa.Data.UserTasksDataSetTableAdapters {
    using System;
    using System.Data;
    using System.ComponentModel;
    using MySqlConnector;
    using System.Data.Common;
    using RalnoRa.Utils;
    using RalnoRa.Framework;

    /// <summary>
    ///Represents the connection and commands used to retrieve and save data.
    ///</summary>
    public class TasksTableAdapter : Component {

        /// <summary>
        /// Built on first read of Adapter. It holds the table mapping and the insert, update and
        /// delete commands, while its SelectCommand is swapped in by each Fill method.
        /// </summary>
        private MySqlDataAdapter _adapter;

        /// <summary>
        /// Taken from Db.CurrentDatabase by InitConnection, unless a caller assigns one through
        /// Connection first.
        /// </summary>
        private MySqlConnection _connection;

        private MySqlTransaction _transaction;

        /// <summary>
        /// Index 0 is the general task query, which UpdateSelectQuery rewrites; index 1 is the
        /// reminder query. The array is built on first read of CommandCollection.
        /// </summary>
        private MySqlCommand[] _commandCollection;

        private bool _clearBeforeFill;

        public TasksTableAdapter() {
            // Field initializers run before this body, so _baseTasksQuery is already set here. The
            // reminder query narrows the base query to tasks assigned to the same user as the
            // permission check (both use @p_user) whose ReminderInfo is neither NULL nor empty.
            _baseTasksRemindersQuery = _baseTasksQuery + " AND UserTask.AssignTo = @p_user AND UserTask.ReminderInfo IS NOT NULL AND UserTask.ReminderInfo <> ''";
            // With this default, Fill and FillReminders replace the table's contents; set it to
            // false to append instead.
            ClearBeforeFill = true;
        }

        /// <summary>
        /// Reading this builds the adapter, and through InitAdapter also the connection, so the
        /// first access can reach Db.CurrentDatabase.
        /// </summary>
        public MySqlDataAdapter Adapter {
            get {
                if ((_adapter == null)) {
                    InitAdapter();
                }
                return _adapter;
            }
        }
        
        public MySqlConnection Connection {
            get {
                // Always goes through InitConnection, so this returns null only when
                // CurrentConnection() supplies none.
                InitConnection();
                return this._connection;
            }
            set {
                // The field is set before Adapter is touched. If the adapter is built here,
                // InitAdapter reads Connection and so wires the new value into its commands. The
                // checks below then cover an adapter built earlier.
                _connection = value;
                if ((Adapter.InsertCommand != null)) {
                    Adapter.InsertCommand.Connection = value;
                }
                if ((Adapter.DeleteCommand != null)) {
                    Adapter.DeleteCommand.Connection = value;
                }
                if ((Adapter.UpdateCommand != null)) {
                    Adapter.UpdateCommand.Connection = value;
                }
                // Reading CommandCollection creates both select commands if needed, so they follow
                // the new connection too.
                for (int i = 0; (i < CommandCollection.Length); i = (i + 1)) {
                    if ((CommandCollection[i] != null)) {
                        ((MySqlCommand)(CommandCollection[i])).Connection = value;
                    }
                }
            }
        }

        internal MySqlTransaction Transaction {
            get {
                return _transaction;
            }
            set {
                // Reading CommandCollection and Adapter creates them if they do not exist yet. The
                // transaction therefore reaches both select commands and the adapter's delete,
                // insert and update commands, whichever property was used first.
                _transaction = value;
                for (int i = 0; (i < this.CommandCollection.Length); i = (i + 1)) {
                    this.CommandCollection[i].Transaction = _transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.DeleteCommand != null))) {
                    this.Adapter.DeleteCommand.Transaction = this._transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.InsertCommand != null))) {
                    this.Adapter.InsertCommand.Transaction = this._transaction;
                }
                if (((this.Adapter != null) 
                            && (this.Adapter.UpdateCommand != null))) {
                    this.Adapter.UpdateCommand.Transaction = this._transaction;
                }
            }
        }
        
        protected MySqlCommand[] CommandCollection {
            get {
                if ((this._commandCollection == null)) {
                    this.InitCommandCollection();
                }
                return this._commandCollection;
            }
        }

        /// <summary>
        ///  Check the &quot;ClearBeforeFill&quot; property when calling one of the Fill methods.
        ///  This will automatically clear the table that is being filled.  Calling the Fill method multiple 
        /// times without checking the &quot;ClearBeforeFill&quot; property can result in additional rows of data 
        /// in the table.
        ///</summary>
        public bool ClearBeforeFill {
            get {
                return this._clearBeforeFill;
            }
            set {
                this._clearBeforeFill = value;
            }
        }

        /// <summary>
        /// Builds the adapter used by Fill and Update: a table mapping, then the three write
        /// commands. The SELECT returns TaskResourceId under the alias ResourceId, so the write
        /// commands map the ResourceId row column back onto the TaskResourceId table column.
        /// </summary>
        private void InitAdapter() {
            
            _adapter = new MySqlDataAdapter();
            System.Data.Common.DataTableMapping tableMapping = new System.Data.Common.DataTableMapping();
            // "Table" is the default source table name DbDataAdapter gives to the first result
            // set.
            tableMapping.SourceTable = "Table";
            tableMapping.DataSetTable = "UserTask";
            // Every column mapping is an identity mapping, so result columns must already carry
            // the DataTable's names.
            tableMapping.ColumnMappings.Add("Id", "Id");
            tableMapping.ColumnMappings.Add("ResourceId", "ResourceId");
            tableMapping.ColumnMappings.Add("Subject", "Subject");
            tableMapping.ColumnMappings.Add("Description", "Description");
            tableMapping.ColumnMappings.Add("StartTime", "StartTime");
            tableMapping.ColumnMappings.Add("EndTime", "EndTime");
            tableMapping.ColumnMappings.Add("AllDay", "AllDay");
            tableMapping.ColumnMappings.Add("Label", "Label");
            tableMapping.ColumnMappings.Add("Location", "Location");
            tableMapping.ColumnMappings.Add("PercentComplete", "PercentComplete");
            tableMapping.ColumnMappings.Add("RecurrenceInfo", "RecurrenceInfo");
            tableMapping.ColumnMappings.Add("ReminderInfo", "ReminderInfo");
            tableMapping.ColumnMappings.Add("EventType", "EventType");
            tableMapping.ColumnMappings.Add("AssignTo", "AssignTo");
            tableMapping.ColumnMappings.Add("FollowUp", "FollowUp");
            tableMapping.ColumnMappings.Add("Priority", "Priority");
            tableMapping.ColumnMappings.Add("CreateUser", "CreateUser");
            tableMapping.ColumnMappings.Add("CreateDate", "CreateDate");
            tableMapping.ColumnMappings.Add("ChangeUser", "ChangeUser");
            tableMapping.ColumnMappings.Add("SyncStamp", "SyncStamp");
            tableMapping.ColumnMappings.Add("HasFiles", "HasFiles");
            tableMapping.ColumnMappings.Add("EstimatedDays", "EstimatedDays");            
            this._adapter.TableMappings.Add(tableMapping);
            
            // Delete Command
            this._adapter.DeleteCommand = new MySqlCommand();
            // Reading Connection may call InitConnection, so building the adapter resolves the
            // connection as a side effect.
            this._adapter.DeleteCommand.Connection = this.Connection;
            this._adapter.DeleteCommand.CommandText = @"DELETE FROM UserTask 
                                                        WHERE Id = ?";
            this._adapter.DeleteCommand.CommandType = CommandType.Text;
            // Bound to the Original version of Id, so the delete targets the row as it was loaded
            // even if Id was edited in memory. The single ? placeholder takes this parameter by
            // position.
            this._adapter.DeleteCommand.Parameters.Add(new MySqlParameter("Original_Id", MySqlDbType.Int32, 0,
                        ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id",
                        DataRowVersion.Original, null));

            // Insert Command
            this._adapter.InsertCommand = new MySqlCommand();
            this._adapter.InsertCommand.Connection = this.Connection;
            // Named @p_ placeholders bind by name, so the order of the Parameters.Add calls below
            // does not matter here. Id and SyncStamp are not written. CreateDate comes from the
            // server's now(), and the single @p_user parameter fills both CreateUser and
            // ChangeUser.
            this._adapter.InsertCommand.CommandText = @"INSERT INTO UserTask 
                                                           (TaskResourceId, Subject,  Description, 
                                                            StartTime, EndTime, AllDay, 
                                                            Label, Location, PercentComplete, 
                                                            RecurrenceInfo, ReminderInfo, EventType,
                                                            AssignTo, FollowUp, Priority,
                                                            CreateUser, CreateDate, ChangeUser, 
                                                            HasFiles, EstimatedDays) 
                                                        VALUES 
                                                           (@p_resourceId, @p_subject, @p_description, 
                                                            @p_startTime, @p_endTime, @p_allDay, 
                                                            @p_label, @p_location, @p_percentComplete, 
                                                            @p_recurrenceInfo, @p_reminderInfo, @p_eventType, 
                                                            @p_assignTo, @p_followUp, @p_priority, 
                                                            @p_user, now(), @p_user, 
                                                            @p_hasFiles, @p_estimatedDays)";
            this._adapter.InsertCommand.CommandType = CommandType.Text;
            // Each parameter names a DataRow column and row version. For every added row the
            // adapter copies that column's Current value into the parameter.
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_resourceId", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ResourceId", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_subject", MySqlDbType.Blob,  0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Subject", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_description", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Description", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_startTime", MySqlDbType.DateTime, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "StartTime", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_endTime", MySqlDbType.DateTime, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EndTime", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_allDay", MySqlDbType.Bit,  0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "AllDay", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_label", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Label", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_location", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Location", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_percentComplete", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PercentComplete", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_recurrenceInfo", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "RecurrenceInfo", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_reminderInfo", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ReminderInfo", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_eventType", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EventType", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_assignTo", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "AssignTo", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_followUp", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "FollowUp", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_priority", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Priority", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_hasFiles", MySqlDbType.Bit, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "HasFiles", DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("@p_estimatedDays", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EstimatedDays", DataRowVersion.Current, null));
            // The shared current-user parameter. Its Value is whatever UpdateParameters last set,
            // which is why both Update overloads call UpdateParameters before running the adapter.
            this._adapter.InsertCommand.Parameters.Add(this._currentUserParameter);

            // Update Command
            this._adapter.UpdateCommand = new MySqlCommand();
            this._adapter.UpdateCommand.Connection = this.Connection;
            // Uses positional ? placeholders, so the Parameters.Add calls below must stay in
            // exactly the order of the ?s: 19 in all, from TaskResourceId through EstimatedDays,
            // then the WHERE Id. SyncStamp is set to NULL on every update, and CreateUser and
            // CreateDate are left untouched.
            this._adapter.UpdateCommand.CommandText = @"UPDATE UserTask 
                                                         SET TaskResourceId = ?, 
                                                             Subject = ?, 
                                                             Description = ?, 
                                                             StartTime = ?,
                                                             EndTime = ?,
                                                             AllDay = ?, 
                                                             Label = ?, 
                                                             Location = ?, 
                                                             PercentComplete = ?, 
                                                             RecurrenceInfo = ?, 
                                                             ReminderInfo = ?, 
                                                             EventType = ?,
                                                             AssignTo = ?,
                                                             FollowUp = ?,
                                                             Priority = ?,
                                                             ChangeUser = ?,
                                                             SyncStamp = null,
                                                             HasFiles = ?,
                                                             EstimatedDays = ?
                                                          WHERE Id = ?";
            this._adapter.UpdateCommand.CommandType = CommandType.Text;
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("ResourceId", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ResourceId", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Subject", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Subject", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Description", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Description", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("StartTime", MySqlDbType.DateTime, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "StartTime", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("EndTime", MySqlDbType.DateTime, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EndTime", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("AllDay", MySqlDbType.Bit, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "AllDay", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Label", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Label", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Location", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Location", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("PercentComplete", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "PercentComplete", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("RecurrenceInfo", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "RecurrenceInfo", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("ReminderInfo", MySqlDbType.Blob, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ReminderInfo", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("EventType", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EventType", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("AssignTo", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "AssignTo", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("FollowUp", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "FollowUp", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Priority", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Priority", DataRowVersion.Current, null));
            // Sixteenth parameter, so by its position it fills ChangeUser = ? with the current
            // user's id.
            this._adapter.UpdateCommand.Parameters.Add(this._currentUserParameter);
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("HasFiles", MySqlDbType.Bit, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "HasFiles", DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("EstimatedDays", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "EstimatedDays", DataRowVersion.Current, null));
            // Last positional value, for WHERE Id. The Original version keeps the update aimed at
            // the stored row when Id has been changed in the DataRow.
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Original_Id", MySqlDbType.Int32, 0, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id", DataRowVersion.Original, null));            
        }
        
        /// <summary>
        /// Pulls a connection only when none is set, so one assigned through the Connection setter
        /// is kept.
        /// </summary>
        private void InitConnection() {
            if ((this._connection == null)) {
                this._connection = (MySqlConnection)Db.CurrentDatabase.CurrentConnection();
            }
        }
        
        /// <summary>
        /// Opens the connection only from the Closed state, then makes sure the session uses the
        /// right schema: IniFile.DbName plus "_offline" while GlobalVars.IsOffline is set,
        /// otherwise IniFile.DbName itself. For a DbName of "tasks" in offline mode the database
        /// becomes "tasks_offline". The check runs on every call, so a change of IsOffline between
        /// calls takes effect on the next Fill or Update.
        /// </summary>
        private void OpenConnection() {
            this.InitConnection();
            if ((this._connection != null)) {                
                if ((this._connection.State == System.Data.ConnectionState.Closed))
                    this._connection.Open();
                if (GlobalVars.IsOffline)
                {
                    if (this._connection.Database != IniFile.DbName + "_offline")
                        this._connection.ChangeDatabase(IniFile.DbName + "_offline");
                }
                else if (this._connection.Database != IniFile.DbName)
                    this._connection.ChangeDatabase(IniFile.DbName);
            }
        }
        
        /// <summary>
        /// Closes the connection only when it is Open. It does so even if the connection was
        /// already open before OpenConnection ran, and the object stays in the field for reuse.
        /// </summary>
        private void CloseConnection() {            
            if ((this._connection != null)) {                
                if ((this._connection.State == System.Data.ConnectionState.Open))
                    this._connection.Close();
            }
        }
        
        private void InitCommandCollection() {
            this._commandCollection = new MySqlCommand[2];
            this._commandCollection[0] = new MySqlCommand();
            this._commandCollection[0].Connection = this.Connection;
            this._commandCollection[0].CommandText = _baseTasksQuery;
            this._commandCollection[0].CommandType = CommandType.Text;
            this._commandCollection[0].Parameters.Add(_dateTimeNowParameter);
            this._commandCollection[0].Parameters.Add(_currentUserParameter);
            
            this._commandCollection[1] = new MySqlCommand();
            this._commandCollection[1].Connection = this.Connection;
            this._commandCollection[1].CommandText = _baseTasksRemindersQuery;            
            this._commandCollection[1].CommandType = CommandType.Text;
            this._commandCollection[1].Parameters.Add(_dateTimeNowParameter);
            this._commandCollection[1].Parameters.Add(_currentUserParameter);
        }

        private string _baseTasksQuery = @"SELECT 
                                               UserTask.Id,
                                               UserTask.TaskResourceId AS ResourceId,
                                               UserTask.Subject,
                                               UserTask.Description,
                                               UserTask.StartTime,
                                               UserTask.EndTime,
                                               UserTask.AllDay,
                                               UserTask.Label,
                                               UserTask.Location,
                                               UserTask.PercentComplete,
                                               UserTask.RecurrenceInfo,
                                               UserTask.ReminderInfo,
                                               UserTask.EventType,
                                               UserTask.AssignTo,
                                               UserTask.FollowUp,
                                               UserTask.Priority,
                                               UserTask.CreateUser,
                                               UserTask.CreateDate,
                                               UserTask.ChangeUser,
                                               UserTask.SyncStamp,
                                               UserTask.HasFiles,
                                               UserTask.EstimatedDays
                                           FROM
                                               UserTask
                                                   INNER JOIN
                                               usertaskpermission AS permissions ON UserTask.TaskResourceId = permissions.TaskResourceId
                                           WHERE
                                               permissions.Permission IN (1 , 3, 7) AND permissions.userId = @p_user ";
        
        /// <summary>
        /// Filled in by the constructor from _baseTasksQuery.
        /// </summary>
        private string _baseTasksRemindersQuery = "";
        /// <summary>
        /// Shared by both select commands. UpdateParameters sets its Value to the local
        /// DateTime.Now before each call.
        /// </summary>
        private MySqlParameter _dateTimeNowParameter = new MySqlParameter("@p_now", MySqlDbType.DateTime);
        /// <summary>
        /// Shared by both select commands and by the insert and update commands. UpdateParameters
        /// sets its Value to SystemSettings.CurrentUser.Id.
        /// </summary>
        private MySqlParameter _currentUserParameter = new MySqlParameter("@p_user", MySqlDbType.Int32);

        /// <summary>
        /// Must run before every command execution. Without it the shared parameters keep the user
        /// and time of the previous call, or have no value at all on first use.
        /// SystemSettings.CurrentUser must be set.
        /// </summary>
        private void UpdateParameters()
        {
            this._dateTimeNowParameter.Value = DateTime.Now;
            this._currentUserParameter.Value = SystemSettings.CurrentUser.Id;
        }

        /// <summary>
        /// Rebuilds command 0 from _baseTasksQuery each time, so a new filter replaces the previous
        /// one rather than adding to it; the reminder command is unaffected. A bare TaskResourceId
        /// is qualified because both joined tables have that column: " AND TaskResourceId = 5"
        /// becomes " AND UserTask.TaskResourceId = 5". A null query throws from Replace.
        /// </summary>
        public void UpdateSelectQuery(string query) {
            this.CommandCollection[0].CommandText = this._baseTasksQuery + query.Replace("TaskResourceId", "UserTask.TaskResourceId");
        }

        /// <summary>
        /// Fills the table with the general task query, including any filter set through
        /// UpdateSelectQuery. Returns the count the adapter reports for rows added or refreshed.
        /// </summary>
        public virtual int Fill(RalnoRa.Data.UserTasksDataSet.TasksDataTable dataTable)
        {
            UpdateParameters();
            this.OpenConnection();
            if ((this.ClearBeforeFill == true))
            {
                // Runs after the connection is open but before the query, so with ClearBeforeFill
                // set the table is emptied even when the query then returns nothing.
                dataTable.Clear();
            }
            // The adapter has one SelectCommand slot, which Fill and FillReminders overwrite in
            // turn, so it is set again on every call.
            this.Adapter.SelectCommand = this.CommandCollection[0];
            int returnValue = this.Adapter.Fill(dataTable);
            this.CloseConnection();
            return returnValue;
        }

        /// <summary>
        /// Same steps as Fill, but runs command 1, which yields only tasks assigned to the current
        /// user with a non-empty ReminderInfo.
        /// </summary>
        public virtual int FillReminders(RalnoRa.Data.UserTasksDataSet.TasksDataTable dataTable)
        {
            UpdateParameters();
            this.OpenConnection();
            if ((this.ClearBeforeFill == true))
            {
                dataTable.Clear();
            }
            this.Adapter.SelectCommand = this.CommandCollection[1];
            int returnValue = this.Adapter.Fill(dataTable);
            this.CloseConnection();
            return returnValue;
        }

        /// <summary>
        /// Sends every added, modified and deleted row of the table through the adapter's insert,
        /// update and delete commands, and returns the number of rows written. UpdateParameters
        /// runs first so that CreateUser and ChangeUser get the current user's id.
        /// </summary>
        public virtual int Update(UserTasksDataSet.TasksDataTable dataTable)
        {
            UpdateParameters();
            this.OpenConnection();
            int returnValue = this.Adapter.Update(dataTable);
            this.CloseConnection();
            return returnValue;
        }

        /// <summary>
        /// Same as the table overload, but limited to the given rows. The rows need the columns
        /// named as source columns by the write commands.
        /// </summary>
        public virtual int Update(DataRow[] dataRows)
        {
            UpdateParameters();
            this.OpenConnection();
            int returnValue = this.Adapter.Update(dataRows);
            this.CloseConnection();
            return returnValue;
        }
    }
}
