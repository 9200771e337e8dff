/*
 * Moves dependency rows between a TaskDependenciesDataTable and the UserTaskDependencies table
 * through one MySqlDataAdapter. Nothing is built up front: the connection comes from
 * Db.CurrentDatabase on first read, the adapter and its delete, insert and update commands are
 * built on first read of Adapter, and the select command is built on first read of
 * CommandCollection and attached on the first Fill. Every Fill or Update opens the shared
 * connection if it is closed, moves it to the online or offline database, runs the adapter and
 * then closes it. Setting Connection or Transaction pushes the value into every command, building
 * any command that does not exist yet.
 */
using System;
using System.Data;
using MySqlConnector;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data;

namespace RalnoRa.Data.UserTasksDataSetTableAdapters
{
    /// <summary>
    /// Loads and saves UserTaskDependencies rows, the Parent to Dependent links between tasks, with
    /// the same open, switch-database and close steps on every call.
    /// </summary>
    public class TaskDependenciesTableAdapter : Component
    {
        #region Component Base methods
        /// <summary>
        /// Nothing here touches the database, because the connection, adapter and commands are
        /// created later by the property getters.
        /// </summary>
        public TaskDependenciesTableAdapter()
        {
            // Fill empties the table first unless a caller turns this off.
            this.ClearBeforeFill = true;
        }

        /// <summary>
        /// Stays null until the Adapter getter first runs InitAdapter, and from then on the same
        /// adapter is reused.
        /// </summary>
        MySqlDataAdapter _adapter = null;

        public MySqlDataAdapter Adapter
        {
            get
            {
                // The adapter and its commands are built once, on first use.
                if (this._adapter == null)
                    this.InitAdapter();
                return this._adapter;
            }
        }

        /// <summary>
        /// Filled by InitConnection or the Connection setter, and shared by every command as well
        /// as by OpenConnection and CloseConnection.
        /// </summary>
        MySqlConnection _connection;

        public MySqlConnection Connection
        {
            get
            {
                // Takes the current connection from Db.CurrentDatabase the first time it is read.
                this.InitConnection();
                return this._connection;
            }
            set
            {
                // Setting a new connection also moves every command already built onto it.
                this._connection = value;

                // Reading Adapter may build the adapter here, and since _connection is already
                // set, InitAdapter binds the new commands to this same value.
                if (this.Adapter.InsertCommand != null)
                { this.Adapter.InsertCommand.Connection = value; }
                if (this.Adapter.DeleteCommand != null)
                { this.Adapter.DeleteCommand.Connection = value; }
                if (this.Adapter.UpdateCommand != null)
                { this.Adapter.UpdateCommand.Connection = value; }
                // Reading CommandCollection builds the select command if needed, so after this
                // loop every command of this adapter uses the new connection.
                for (int i = 0; i < this.CommandCollection.Length; i++)
                {
                    if (this.CommandCollection[i] != null)
                    {
                        ((MySqlCommand)(this.CommandCollection[i])).Connection = value;
                    }
                }
            }
        }

        /// <summary>
        /// Only stored and copied into the commands; nothing in this class begins, commits or rolls
        /// back the transaction.
        /// </summary>
        MySqlTransaction _transaction;

        internal MySqlTransaction Transaction
        {
            get
            {
                return this._transaction;
            }
            set
            {
                this._transaction = value;
                // Reading CommandCollection here builds the select command if it does not exist
                // yet, so it also gets the transaction.
                for (int i = 0; i < this.CommandCollection.Length; i++)
                {
                    ((MySqlCommand)(this.CommandCollection[i])).Transaction = this._transaction;
                }
                if ((this.Adapter != null) && (this.Adapter.DeleteCommand != null))
                {
                    this.Adapter.DeleteCommand.Transaction = this._transaction;
                }
                if ((this.Adapter != null) && (this.Adapter.InsertCommand != null))
                {
                    this.Adapter.InsertCommand.Transaction = this._transaction;
                }
                if ((this.Adapter != null) && (this.Adapter.UpdateCommand != null))
                {
                    this.Adapter.UpdateCommand.Transaction = this._transaction;
                }
            }
        }

        /// <summary>
        /// Holds the select queries; index 0 is the only entry and the one Fill attaches to the
        /// adapter.
        /// </summary>
        MySqlCommand[] _commandCollection;

        protected MySqlCommand[] CommandCollection
        {
            get
            {
                if ((this._commandCollection == null))
                { this.InitCommandCollection(); }
                return this._commandCollection;
            }
        }

        /// <summary>
        /// When false, Fill adds the loaded rows to whatever the table already holds instead of
        /// replacing them.
        /// </summary>
        bool _clearBeforeFill;

        public bool ClearBeforeFill
        {
            get
            {
                return this._clearBeforeFill;
            }
            set
            {
                this._clearBeforeFill = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds the adapter, the result-to-table mapping and the three write commands, each bound
        /// to the connection as it is at this moment.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        private void InitAdapter()
        {
            this._adapter = new MySqlDataAdapter();
            global::System.Data.Common.DataTableMapping tableMapping = new global::System.Data.Common.DataTableMapping();
            // "Table" is the default name a data adapter gives the first result set, so this
            // mapping applies to the rows the select returns.
            tableMapping.SourceTable = "Table";
            tableMapping.DataSetTable = "UserTaskDependencies";
            // Each database column maps to the data table column with the same name.
            tableMapping.ColumnMappings.Add("Id", "Id");
            tableMapping.ColumnMappings.Add("Parent", "Parent");
            tableMapping.ColumnMappings.Add("Dependent", "Dependent");
            tableMapping.ColumnMappings.Add("Type", "Type");
            this._adapter.TableMappings.Add(tableMapping);
            this._adapter.DeleteCommand = new MySqlCommand();
            this._adapter.DeleteCommand.Connection = this.Connection;
            // A dependency is deleted by its original Id alone, with no check on the other
            // columns.
            this._adapter.DeleteCommand.CommandText = "DELETE FROM UserTaskDependencies " +
                    "                                                       WHERE Id = ?";
            this._adapter.DeleteCommand.CommandType = global::System.Data.CommandType.Text;
            // Original_Id reads the Id as it was when the row was loaded, so a row whose Id was
            // changed locally is still deleted by its database Id.
            this._adapter.DeleteCommand.Parameters.Add(new MySqlParameter("Original_Id", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id", global::System.Data.DataRowVersion.Original, null));

            this._adapter.InsertCommand = new MySqlCommand();
            this._adapter.InsertCommand.Connection = this.Connection;
            // The positional ? markers are filled in the order the parameters are added: Parent,
            // Dependent, Type.
            this._adapter.InsertCommand.CommandText = "INSERT INTO UserTaskDependencies " +
                    "                            (Parent, " +
                    "                             Dependent, " +
                    "                             Type) " +
                    "                             VALUES (?, ?, ?)";
            this._adapter.InsertCommand.CommandType = global::System.Data.CommandType.Text;
            // The insert sends no Id, so the database supplies it.
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("Parent", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Parent", global::System.Data.DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("Dependent", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Dependent", global::System.Data.DataRowVersion.Current, null));
            this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("Type", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Type", global::System.Data.DataRowVersion.Current, null));

            // The update writes the row's current Parent, Dependent and Type and finds the row by
            // Id alone, with no check that the database still holds the values that were loaded.
            this._adapter.UpdateCommand = new MySqlCommand();
            this._adapter.UpdateCommand.Connection = this.Connection;
            this._adapter.UpdateCommand.CommandText = "UPDATE UserTaskDependencies " +
                    "                           SET Parent = ?, " +
                    "                               Dependent = ?, " +
                    "                               Type = ? " +
                    "                           WHERE Id = ?";
            this._adapter.UpdateCommand.CommandType = global::System.Data.CommandType.Text;
            // Parameters fill the ? markers by position, so their order must stay Parent,
            // Dependent, Type, then Original_Id.
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Parent", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Parent", global::System.Data.DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Dependent", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Dependent", global::System.Data.DataRowVersion.Current, null));
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Type", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Type", global::System.Data.DataRowVersion.Current, null));
            // The original Id is added last to match the WHERE Id marker.
            this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Original_Id", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id", global::System.Data.DataRowVersion.Original, null));
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        private void InitConnection()
        {
            // Once a connection is cached it is kept, even if Db.CurrentDatabase later hands out a
            // different one.
            if (this._connection == null)
            {
                // This cast requires Db.CurrentDatabase to hand out a MySqlConnection.
                this._connection = (MySqlConnection)Db.CurrentDatabase.CurrentConnection();
            }
        }

        /// <summary>
        /// Calls InitConnection directly rather than going through the Connection getter; both
        /// paths end with the same cached connection.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        private void OpenConnection()
        {
            this.InitConnection();
            if (this._connection != null)
            {
                // A connection that is already open, or in any state other than Closed, is used as
                // it is, and the ChangeDatabase check below still runs on it.
                if ((this._connection.State == global::System.Data.ConnectionState.Closed))
                    this._connection.Open();

                // The database is chosen again on every call, so switching GlobalVars.IsOffline
                // takes effect at the next Fill or Update. The offline copy is the configured name
                // with "_offline" added.
                if (GlobalVars.IsOffline) {
                    // For example, with DbName "tasks" and IsOffline true, a connection on "tasks"
                    // is moved to "tasks_offline", and one already on "tasks_offline" is left
                    // alone.
                    if (_connection.Database != IniFile.DbName + "_offline") {
                        _connection.ChangeDatabase(IniFile.DbName + "_offline");
                    }
                } else {
                    if (_connection.Database != IniFile.DbName) {
                        _connection.ChangeDatabase(IniFile.DbName);
                    }
                }
            }
        }

        /// <summary>
        /// Only a connection in the Open state is closed; one in any other state is left as it is.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        private void CloseConnection()
        {
            // Closes the connection after each call, even when the caller opened it.
            if (((this._connection != null)
                        && (this._connection.State == global::System.Data.ConnectionState.Open)))
            { this._connection.Close(); }
        }

        /// <summary>
        /// Runs on the first read of CommandCollection, and the command keeps the connection it
        /// gets here unless the Connection setter replaces it later.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        private void InitCommandCollection()
        {
            this._commandCollection = new MySqlCommand[1];
            this._commandCollection[0] = new MySqlCommand();
            this._commandCollection[0].Connection = this.Connection;
            // The only query loads every dependency with no filter.
            this._commandCollection[0].CommandText = "SELECT Id, Parent, Dependent, Type FROM UserTaskDependencies";
            this._commandCollection[0].CommandType = global::System.Data.CommandType.Text;
        }

        /// <summary>
        /// Returns the number of rows the adapter added to or refreshed in dataTable.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        public virtual int Fill(UserTasksDataSet.TaskDependenciesDataTable dataTable)
        {
            this.OpenConnection();

            // The table is cleared only after the connection opens, so if opening fails the table
            // keeps its rows.
            if ((this.ClearBeforeFill == true))
            { dataTable.Clear(); }
            // The select command is attached on the first Fill only.
            if (firstFill)
            {
                firstFill = false;
                // The adapter holds this same command object, so later changes made through
                // CommandCollection[0], such as a new connection or transaction, also reach the
                // select.
                this.Adapter.SelectCommand = this.CommandCollection[0];
            }
            // If Fill throws, the close below is skipped and the connection stays open.
            int returnValue = this.Adapter.Fill(dataTable);
            this.CloseConnection();
            return returnValue;
        }

        /// <summary>
        /// If any row fails to save, the adapter throws, the close below is skipped and the
        /// connection stays open.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        public virtual int Update(UserTasksDataSet.TaskDependenciesDataTable dataTable)
        {
            this.OpenConnection();
            // Runs the insert, update and delete commands for each changed row and returns the
            // number of rows affected.
            int returnValue = this.Adapter.Update(dataTable);
            this.CloseConnection();
            return returnValue;
        }

        /// <summary>
        /// Works like the table overload but saves only the given rows, and each row's RowState
        /// decides whether it is inserted, updated or deleted.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
        public virtual int Update(global::System.Data.DataRow[] dataRows)
        {
            this.OpenConnection();
            int returnValue = this.Adapter.Update(dataRows);
            this.CloseConnection();
            return returnValue;
        }
        /// <summary>
        /// Set per instance, so each adapter attaches its select command on its own first Fill;
        /// Update never reads this flag and does not need the select command.
        /// </summary>
        private bool firstFill = true;
    }
}
