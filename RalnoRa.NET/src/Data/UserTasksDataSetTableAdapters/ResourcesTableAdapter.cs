/*
 * Wraps a MySqlDataAdapter that loads and saves rows of the UserTaskResources table for the task
 * data set. The connection, the adapter and the select command are created lazily on first access
 * and share one connection. The Connection and Transaction setters push their value onto every
 * command that already exists. Fill and both Update overloads open the connection and switch it to
 * the online or offline database. They then run the adapter and close the connection again.
 * Deleting a resource also removes its tasks and their dependency links within the same command
 * text.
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
	public class ResourcesTableAdapter : Component
	{
		#region Component Base methods
		/// <summary>
		/// Clearing is on by default, so each Fill replaces the table's rows instead of appending
		/// to them.
		/// </summary>
		public ResourcesTableAdapter()
		{
			this.ClearBeforeFill = true;
		}

		/// <summary>
		/// Built on the first read of Adapter by InitAdapter; it holds the table mapping and the
		/// insert, update and delete commands.
		/// </summary>
		MySqlDataAdapter _adapter = null;

		public MySqlDataAdapter Adapter
		{
			get
			{
				if (this._adapter == null)
					this.InitAdapter();
				return this._adapter;
			}
		}
		
		/// <summary>
		/// Resolved lazily from the current database by InitConnection on first read, unless a
		/// caller assigns one before that.
		/// </summary>
		MySqlConnection _connection;
		
		public MySqlConnection Connection
		{
			get
			{
				this.InitConnection();
				return this._connection;
			}
			set
			{
				// The field is stored before Adapter is touched. If the adapter does not exist
				// yet, reading Adapter builds it, and InitAdapter reads Connection, so it picks up
				// this new value. The CommandCollection loop below likewise creates the select
				// command with the new connection if needed.
				this._connection = value;

				if (this.Adapter.InsertCommand != null)
				{ this.Adapter.InsertCommand.Connection = value; }
				if (this.Adapter.DeleteCommand != null)
				{ this.Adapter.DeleteCommand.Connection = value; }
				if (this.Adapter.UpdateCommand != null)
				{ this.Adapter.UpdateCommand.Connection = value; }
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
		/// Its setter copies it onto the select command and onto each adapter command that exists,
		/// so Fill and Update run inside the same transaction.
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
		/// Holds the select used by Fill, as the only entry at index 0.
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
		/// Maps the source table "Table" to "UserTaskResources" with the four columns under
		/// identical names, then builds the delete, insert and update commands on the current
		/// connection.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		private void InitAdapter()
		{
			this._adapter = new MySqlDataAdapter();
			global::System.Data.Common.DataTableMapping tableMapping = new global::System.Data.Common.DataTableMapping();
			tableMapping.SourceTable = "Table";
			tableMapping.DataSetTable = "UserTaskResources";
			tableMapping.ColumnMappings.Add("Id", "Id");
			tableMapping.ColumnMappings.Add("ParentId", "ParentId");
			tableMapping.ColumnMappings.Add("Description", "Description");
			tableMapping.ColumnMappings.Add("DaysPlanned", "DaysPlanned");
			this._adapter.TableMappings.Add(tableMapping);
			this._adapter.DeleteCommand = new MySqlCommand();
			this._adapter.DeleteCommand.Connection = this.Connection;
            // Three statements run in order. The first removes dependency rows that reference any
            // task of the resource. The second removes those tasks, and the last removes the
            // resource, so no deleted row is left referenced. Each statement carries the same
            // guard: Id must equal the original Id, and a stored ParentId or DaysPlanned that is
            // NULL matches anything. For example, if the row was loaded as Id 5, DaysPlanned 3 and
            // the table now holds 4, nothing is deleted. The adapter then treats zero affected
            // records as a concurrency violation. Description is never compared.
            this._adapter.DeleteCommand.CommandText = @"DELETE utd FROM UserTaskDependencies as utd
                                                        LEFT JOIN UserTask as ut ON utd.Parent = ut.Id OR utd.Dependent = ut.Id
                                                        WHERE ut.TaskResourceId = @p_original_Id AND EXISTS (SELECT 1 FROM UserTaskResources
                                                        WHERE ((Id = @p_original_Id) AND 
                                                              ((ParentId IS NULL) OR (ParentId = @p_original_ParentId)) AND 
                                                              ((DaysPlanned IS NULL) OR (DaysPlanned = @p_original_DaysPlanned))));

                                                        DELETE FROM UserTask
                                                        WHERE TaskResourceId = @p_original_Id AND EXISTS (SELECT 1 FROM UserTaskResources
                                                        WHERE ((Id = @p_original_Id) AND 
                                                              ((ParentId IS NULL) OR (ParentId = @p_original_ParentId)) AND 
                                                              ((DaysPlanned IS NULL) OR (DaysPlanned = @p_original_DaysPlanned))));

                                                        DELETE FROM UserTaskResources 
                                                        WHERE ((Id = @p_original_Id) AND 
                                                              ((ParentId IS NULL) OR (ParentId = @p_original_ParentId)) AND 
                                                              ((DaysPlanned IS NULL) OR (DaysPlanned = @p_original_DaysPlanned)));
                                                        ";
			this._adapter.DeleteCommand.CommandType = global::System.Data.CommandType.Text;
			// These read the Original row version, so values changed in memory before the delete
			// do not change which database row matches.
			this._adapter.DeleteCommand.Parameters.Add(new MySqlParameter("@p_original_Id", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id", global::System.Data.DataRowVersion.Original, null));
			this._adapter.DeleteCommand.Parameters.Add(new MySqlParameter("@p_original_ParentId", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ParentId", global::System.Data.DataRowVersion.Original, null));
			this._adapter.DeleteCommand.Parameters.Add(new MySqlParameter("@p_original_DaysPlanned", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "DaysPlanned", global::System.Data.DataRowVersion.Original, null));
			this._adapter.InsertCommand = new MySqlCommand();
			this._adapter.InsertCommand.Connection = this.Connection;
			// The ? placeholders are positional, so the parameters below must stay in the same
			// order as the column list. No Id is sent.
			this._adapter.InsertCommand.CommandText = "INSERT INTO UserTaskResources " +
                    "                            (ParentId, " +
                    "                             Description, " +
                    "                             DaysPlanned) " +
                    "                             VALUES (?, ?, ?)";
			this._adapter.InsertCommand.CommandType = global::System.Data.CommandType.Text;
			this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("ParentId", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ParentId", global::System.Data.DataRowVersion.Current, null));
			this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("Description", MySqlDbType.String, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Description", global::System.Data.DataRowVersion.Current, null));
			this._adapter.InsertCommand.Parameters.Add(new MySqlParameter("DaysPlanned", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "DaysPlanned", global::System.Data.DataRowVersion.Current, null));
			this._adapter.UpdateCommand = new MySqlCommand();
			this._adapter.UpdateCommand.Connection = this.Connection;
			// Only the Id identifies the row; the other stored values are not compared, so this
			// overwrites whatever is stored under that Id. Original_Id is added last to fill the
			// final placeholder, and it reads the Original version so a changed Id in memory still
			// targets the old row.
			this._adapter.UpdateCommand.CommandText = "UPDATE UserTaskResources " +
                    "                            SET ParentId = ?, " +
                    "                                Description = ?, " +
                    "                                DaysPlanned = ? " +
                    "                            WHERE Id = ?";
			this._adapter.UpdateCommand.CommandType = global::System.Data.CommandType.Text;
			this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("ParentId", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "ParentId", global::System.Data.DataRowVersion.Current, null));
			this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Description", MySqlDbType.String, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Description", global::System.Data.DataRowVersion.Current, null));
			this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("DaysPlanned", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "DaysPlanned", global::System.Data.DataRowVersion.Current, null));
			this._adapter.UpdateCommand.Parameters.Add(new MySqlParameter("Original_Id", MySqlDbType.Int32, 0, global::System.Data.ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), "Id", global::System.Data.DataRowVersion.Original, null));
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		private void InitConnection()
		{
            // Fetched only once; after that the same connection object is reused even if
            // Db.CurrentDatabase later returns another.
            if (this._connection == null)
            {
                this._connection = (MySqlConnection)Db.CurrentDatabase.CurrentConnection();
            }
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		private void OpenConnection()
		{
			// Reading Connection here also initialises _connection, so the field uses below do not
			// see null.
			if (this.Connection != null)
			{
				if ((this._connection.State == global::System.Data.ConnectionState.Closed))
					this._connection.Open();

                // The schema is chosen on every open: the configured name with "_offline" appended
                // while GlobalVars.IsOffline is set, otherwise the plain name. ChangeDatabase runs
                // only when the connection is on a different schema.
                if (GlobalVars.IsOffline) {
                    if(_connection.Database != IniFile.DbName + "_offline") {
                        _connection.ChangeDatabase(IniFile.DbName + "_offline");
                    }
                } else {
                    if(_connection.Database != IniFile.DbName) {
                        _connection.ChangeDatabase(IniFile.DbName);
                    }
                }
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		private void CloseConnection()
		{
			// Closes only an open connection and does nothing for a null or already closed one.
			if (((this._connection != null) 
						&& (this._connection.State == global::System.Data.ConnectionState.Open)))
			{ this._connection.Close(); }
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		private void InitCommandCollection()
		{
			this._commandCollection = new MySqlCommand[1];
			this._commandCollection[0] = new MySqlCommand();
			this._commandCollection[0].Connection = this.Connection;
			this._commandCollection[0].CommandText = "SELECT Id, ParentId, Description, DaysPlanned FROM UserTaskResources";
			this._commandCollection[0].CommandType = global::System.Data.CommandType.Text;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		public virtual int Fill(UserTasksDataSet.ResourcesDataTable dataTable)
		{
			this.OpenConnection();
            
			if ((this.ClearBeforeFill == true))
			{ dataTable.Clear(); }
            // The select command is attached to the adapter on the first Fill only. Later calls
            // reuse that same object, so assigning a new command to CommandCollection[0]
            // afterwards would not reach Fill.
            if (firstFill)
            {
                firstFill = false;
                this.Adapter.SelectCommand = this.CommandCollection[0];
            }
            // Returns the number of rows added or refreshed in the table, as reported by
            // DbDataAdapter.Fill.
            int returnValue = this.Adapter.Fill(dataTable);
			this.CloseConnection();
			return returnValue;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		public virtual int Update(UserTasksDataSet.ResourcesDataTable dataTable)
		{
			this.OpenConnection();
			// Sends each added, modified or deleted row through the matching insert, update or
			// delete command and returns the number of rows successfully saved.
			int returnValue = this.Adapter.Update(dataTable);
			this.CloseConnection();
			return returnValue;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MySql.Data.VisualStudio.Design.MySqlDataAdapterDesigner", "6.2.0.0")]
		public virtual int Update(global::System.Data.DataRow[] dataRows)
		{
			this.OpenConnection();
			// Same path for just the given rows, letting a caller save a chosen subset, such as
			// only the deleted rows.
			int returnValue = this.Adapter.Update(dataRows);
			this.CloseConnection();
			return returnValue;
		}
        /// <summary>
        /// Starts true and is cleared by the first Fill, so the select command is attached once per
        /// instance.
        /// </summary>
        private bool firstFill = true;
	}
}
