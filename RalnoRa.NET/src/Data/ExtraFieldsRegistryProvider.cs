/*
 * Reads and writes rows of a MySQL extra-fields table. Each row has an Id, a set of entity-key
 * columns naming the record it belongs to, and any number of further columns holding extra values.
 * Readers turn a row into an ExtraFieldsRegistry whose Values dictionary maps column names to
 * non-null cell values, and Save turns that dictionary back into an INSERT or UPDATE. The
 * entity-key list fixes the order in which positional key-value arrays are bound as @p_<key>
 * parameters. All SQL runs on the DbUniversal chosen at construction, and most failures are logged
 * and turned into null, false, 0 or empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Data.Common;

namespace RalnoRa.Data
{
    public class ExtraFieldsRegistryProvider : IEntityProvider<ExtraFieldsRegistry>, IEntityProvider<ExtraFieldsRegistry, string>
    {
		/// <summary>
		/// Table read by Get, GetAsDataRow, GetAll, Save, Delete, Exists and GetNextFreeId.
		/// Constructors without a tableName argument leave it null. DeleteFromTable, Describe and
		/// DescribeWithType take their table as an argument instead.
		/// </summary>
		private string _tableName;
		private List<string> _entityKeys;
		private DbUniversal _currentDb;

		public ExtraFieldsRegistryProvider(List<string> entityKeys)
		{
			// Constructors without a context take whatever Db.CurrentDatabase returns at
			// construction time and keep it for the provider's lifetime.
			this._currentDb = Db.CurrentDatabase;
			this._entityKeys = entityKeys;
		}

		public ExtraFieldsRegistryProvider(string tableName, List<string> entityKeys)
		{
			this._currentDb = Db.CurrentDatabase;
			this._tableName = tableName;
			this._entityKeys = entityKeys;
		}

		public ExtraFieldsRegistryProvider(DbUniversal context, List<string> entityKeys)
		{
			this._currentDb = context;
			this._entityKeys = entityKeys;
		}

		public ExtraFieldsRegistryProvider(DbUniversal context, string tableName, List<string> entityKeys)
		{
			this._currentDb = context;
			this._tableName = tableName;
			this._entityKeys = entityKeys;
		}

		/// <summary>
		/// Returns true once the table listing succeeds, even if a DeleteFromTable call in the loop
		/// fails. That method logs and returns false on its own, and its result is ignored here, so
		/// only an error from the SHOW TABLES query yields false.
		/// </summary>
		public bool DeleteAll(string typeName, object[] keyValues)
		{
			try
			{
				// Backslashes and single quotes are doubled so the type name stays inside the
				// quoted LIKE pattern; _ and % in it are escaped so they match only themselves.
				string safeTypeName = (typeName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''").Replace("_", "\\_").Replace("%", "\\%");
				// The pattern matches any table whose name ends in _<type>_extrafields after some
				// prefix. For typeName "Order" it matches a table such as
				// "shop_Order_extrafields".
				string t = "SHOW TABLES LIKE '%\\_" + safeTypeName + "\\_extrafields'";

				foreach (DataRow row in this._currentDb.GetDataTable(t).Rows)
				{
					// The first column of each SHOW TABLES row holds the table name.
					string tableName = (String)row.ItemArray[0];
					this.DeleteFromTable(tableName, keyValues);
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}

		public ExtraFieldsRegistry Get(string KeyId)
        {
			return null;
        }

		/// <summary>
		/// Values gets the non-null entity-key columns first, then every other non-null column
		/// after column 0. The Id goes only into efr.Id, not into Values. A missing row or any
		/// error gives null.
		/// </summary>
		public ExtraFieldsRegistry Get(int Id)
		{
			DbParameter[] pars = new DbParameter[1];

			string s = "SELECT * FROM " + this._tableName + " WHERE Id = @p_id ;";

			try
			{
				pars[0] = this._currentDb.CreateParameter("@p_id", Id);

				DataRow dataRow = this._currentDb.GetDataRow(s, pars);

				if (dataRow != null)
				{
					int count = dataRow.Table.Columns.Count;

					var efr = new ExtraFieldsRegistry
					{
						Values = new Dictionary<string, object>()
					};

					if (!dataRow.IsNull("Id"))
					{
						efr.Id = Convert.ToInt32(dataRow["Id"].ToString());
					}

					foreach (var fk in this._entityKeys)
                    {
						if (!dataRow.IsNull(fk))
						{
							efr.Values.Add(fk, dataRow[fk]);
						}
					}

					for (var i = 1; i < count; i++) // Starting from 1 as 0 column is Id
					{
						var column = dataRow.Table.Columns[i].ColumnName;

						// only add to Values if the column is not one of the regular fields and it is not null
						if (!dataRow.IsNull(i) && !_entityKeys.Contains(column))
						{
							// This happens on extra fields
							efr.Values.Add(dataRow.Table.Columns[i].ColumnName, dataRow[i]);
						}
					}

					return efr;
				}
				else
				{
					return null;
				}
			} catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}

		public DataRow GetAsDataRow(int Id)
        {
			DbParameter[] pars = new DbParameter[1];

			string s = "SELECT * FROM " + this._tableName + " WHERE Id = @p_id ;";

			try
			{
				pars[0] = this._currentDb.CreateParameter("@p_id", Id);

				DataRow dataRow = this._currentDb.GetDataRow(s, pars);

				if (dataRow != null)
				{
					return dataRow;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}

		/// <summary>
		/// The query runs outside the try, so a failure there is thrown to the caller. Each row has
		/// its own try, so a row that fails to convert is logged and left out while the other rows
		/// are still returned.
		/// </summary>
		public List<ExtraFieldsRegistry> GetAll()
		{
			DataTable dataTable = new DataTable();
			string s = "SELECT * FROM " + this._tableName + " ";

			dataTable = this._currentDb.GetDataTable(s);

			var efrList = new List<ExtraFieldsRegistry>();

			if (dataTable != null)
			{
				ExtraFieldsRegistry efr;
				int count = dataTable.Columns.Count;

				foreach (DataRow dataRow in dataTable.Rows)
				{
					try
					{
                        efr = new ExtraFieldsRegistry
                        {
                            Values = new Dictionary<string, object>()
                        };

                        if (!dataRow.IsNull("Id"))
                        {
							efr.Id = Convert.ToInt32(dataRow["Id"].ToString());
						}

						foreach (var fk in this._entityKeys)
						{
							if (!dataRow.IsNull(fk))
							{
								efr.Values.Add(fk, dataRow[fk]);
							}
						}

						for (int i = 1; i < count; i++) // Starting from 1 as 0 column is Id
						{
							var column = dataTable.Columns[i].ColumnName;

							// only add to Values if the column is not one of the regular fields and it is not null
							if (!dataRow.IsNull(i) && !_entityKeys.Contains(column))
							{
								// This happens on extra fields
								efr.Values.Add(dataTable.Columns[i].ColumnName, dataRow[i]);
							}
						}

						efrList.Add(efr);
					}
					catch (Exception ex)
					{
						Log.Write(ex.Message);
					}
				}
			}

			return efrList;
		}

		/// <summary>
		/// Filters by every entity key, binding keyValues[i] to _entityKeys[i], so keyValues needs
		/// at least as many entries as _entityKeys. Unlike the other readers, it also puts Id into
		/// Values as the first entry, which is the layout Save's update path reads.
		/// </summary>
		public List<ExtraFieldsRegistry> GetAll(string[] keyValues)
        {
			var efrList = new List<ExtraFieldsRegistry>();

			try
			{
				DataTable dataTable = new DataTable();
				string s = "SELECT * FROM " + this._tableName;

				var pars = new DbParameter[_entityKeys.Count];

				// For keys [ProductId, Lang] the text becomes "SELECT * FROM t WHERE ProductId =
				// @p_ProductId AND Lang = @p_Lang". With no entity keys, no WHERE is added and
				// every row is read.
				for (var i = 0; i < _entityKeys.Count; i++)
                {
					var key = _entityKeys[i];
					pars[i] = this._currentDb.CreateParameter("@p_" + key, keyValues[i]);

					if (i == 0)
					{
						s = s + " WHERE";
					}

					// The last condition is picked by index and ends without AND.
					if (i == _entityKeys.Count - 1)
					{
						s = s + string.Format(" {0} = @p_{0}", key);
					}
					else
					{
						s = s + string.Format(" {0} = @p_{0} AND", key);
					}
				}

				dataTable = this._currentDb.GetDataTable(s, pars);

				if (dataTable != null)
				{
					ExtraFieldsRegistry efr;
					int count = dataTable.Columns.Count;

					foreach (DataRow dataRow in dataTable.Rows)
					{
						try
						{
							efr = new ExtraFieldsRegistry
							{
								Values = new Dictionary<string, object>()
							};

							if (!dataRow.IsNull("Id"))
							{
								efr.Id = Convert.ToInt32(dataRow["Id"].ToString());
								efr.Values.Add("Id", Convert.ToInt32(dataRow["Id"].ToString()));
							}

							foreach (var fk in this._entityKeys)
							{
								if (!dataRow.IsNull(fk))
								{
									efr.Values.Add(fk, dataRow[fk]);
								}
							}

							for (int i = efr.Values.Count; i < count; i++)
							{
								var column = dataTable.Columns[i].ColumnName;

								// only add to Values if the column is not one of the regular fields and it is not null
								if (!dataRow.IsNull(i) && !_entityKeys.Contains(column))
								{
									// This happens on extra fields
									efr.Values.Add(dataTable.Columns[i].ColumnName, dataRow[i]);
								}
							}

							efrList.Add(efr);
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
				Log.Write(ex);
			}

			return efrList;
		}

		/// <summary>
		/// CAST to SIGNED makes MAX compare numerically even if Id is stored as text, and IFNULL
		/// turns the NULL maximum of an empty table into 1. With Ids 3 and 7 the result is 8. The
		/// method returns 0 when no row comes back or the query fails.
		/// </summary>
		public int GetNextFreeId()
		{
            string s = "SELECT IFNULL( MAX(CAST(Id AS SIGNED)) + 1,1) FROM " + this._tableName;

            try
			{
				DataRow dataRow = this._currentDb.GetDataRow(s);
				if (dataRow != null)
				{
					return Convert.ToInt32(dataRow[0].ToString());
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return 0;
			}
		}

		public void Fill(ExtraFieldsRegistry Entity)
		{
		}

		/// <summary>
		/// Only Entity.Id is used; Values and the key columns play no part in the delete.
		/// </summary>
		public bool Delete(ExtraFieldsRegistry Entity)
        {
			return this.Delete(Entity.Id);
        }

		public bool Delete(int id)
		{
			DbParameter[] pars = new DbParameter[1];
			string s = "Delete from " + this._tableName + " Where  Id = @p_id";

			try
			{
				pars[0] = this._currentDb.CreateParameter("@p_id", id);
				this._currentDb.ExecuteCommand(s, pars);
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}

		/// <summary>
		/// Builds one equality per entity key, joined by AND. keyValues is indexed like _entityKeys
		/// and must hold at least _entityKeys.Count values, while pars is sized by
		/// keyValues.Length.
		/// </summary>
		public bool DeleteFromTable(string tableName, object[] keyValues)
		{
			try
			{
				string s = "DELETE FROM " + tableName + " WHERE";

				var pars = new DbParameter[keyValues.Length];

				for (var i = 0; i < _entityKeys.Count; i++)
				{
					var key = _entityKeys[i];
					pars[i] = this._currentDb.CreateParameter("@p_" + key, keyValues[i]);

					if (i == _entityKeys.Count - 1)
					{
						s = s + string.Format(" {0} = @p_{0}", key);
					}
					else
					{
						s = s + string.Format(" {0} = @p_{0} AND", key);
					}
				}

				this._currentDb.ExecuteCommand(s, pars);
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}



		public bool Save(ExtraFieldsRegistry Entity, bool isNew)
		{
			try
			{
				if (isNew)
				{
					DbParameter[] pars = new DbParameter[Entity.Values.Count];

					string s = "INSERT INTO " + this._tableName;

					string columns = "(";

					string values = " VALUES (";

					// exctract all fields from Entity.Values
					for (int j = 0; j < Entity.Values.Count; j++)
					{
						var column = Entity.Values.ElementAt(j).Key;
						var value = Entity.Values.ElementAt(j).Value;

						if (j == Entity.Values.Count - 1)
						{
							columns = columns + column + ")";
							values = values + "@p_" + j.ToString() + ")";
						}
						else
						{
							columns = columns + column + ", ";
							values = values + "@p_" + j.ToString() + ", ";
						}

						pars[j] = this._currentDb.CreateParameter("@p_" + j.ToString(), value);
					}

					s = s + columns + values;

					this._currentDb.ExecuteCommand(s, pars);
				}
				else
				{
					DbParameter[] pars = new DbParameter[Entity.Values.Count];
					string s = "UPDATE " + this._tableName;
					string condition = " WHERE Id = @p_0";
					string colsforUpdate = " SET ";
					for (int j = 1; j < Entity.Values.Count; j++)
					{
						var column = Entity.Values.ElementAt(j).Key;
						var value = Entity.Values.ElementAt(j).Value;

						if (j == Entity.Values.Count - 1)
						{
							colsforUpdate = colsforUpdate + column + " = @p_" + j.ToString();
						}
						else
						{
							colsforUpdate = colsforUpdate + column + " = @p_" + j.ToString() + ", ";
						}

						pars[j] = this._currentDb.CreateParameter("@p_" + j.ToString(), value);
						var condCol = _entityKeys.FirstOrDefault(x => column.Equals(x, StringComparison.InvariantCultureIgnoreCase));
						if (condCol != null)
                        {
							condition = condition + " AND " + condCol + " = @p_" + j.ToString();
						}
					}

					// Values {Id: 5, ProductId: 7, Color: "red"} with entity key ProductId yields
					// "UPDATE t SET ProductId = @p_1, Color = @p_2 WHERE Id = @p_0 AND ProductId =
					// @p_1", with @p_0 bound to 5.
					pars[0] = this._currentDb.CreateParameter("@p_0", Entity.Values.ElementAt(0).Value);

					s = s + colsforUpdate + condition;

					this._currentDb.ExecuteCommand(s, pars);
				}

				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}

		/// <summary>
		/// Returns false both when no row has this Id and when the query fails, so the two cases
		/// can't be told apart.
		/// </summary>
		public bool Exists(int Id)
		{
			// This checks this provider's table.
			string s = "SELECT Id FROM " + this._tableName + " WHERE Id = @p_id;";

			try
			{
				DbParameter[] pars = new DbParameter[1];
				pars[0] = this._currentDb.CreateParameter("@p_id", Id);

				if (this._currentDb.GetDataRow(s, pars) == null)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Reads the Field column of each row that DESCRIBE returns. On error, the names collected
		/// so far are returned.
		/// </summary>
		public IEnumerable<string> Describe(string tableName)
		{
			var colNames = new List<string>();
			try
			{
				DataTable dataTable = new DataTable();
				string s = "DESCRIBE " + tableName;

				dataTable = this._currentDb.GetDataTable(s);

				if (dataTable != null)
				{
					foreach (DataRow dataRow in dataTable.Rows)
					{
						if (!dataRow.IsNull("Field"))
						{
							colNames.Add(dataRow["Field"].ToString());
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
			return colNames;
		}

		/// <summary>
		/// Maps each column's Field to its Type text from DESCRIBE, skipping rows where either
		/// value is null. On error, the entries collected so far are returned.
		/// </summary>
		public Dictionary<string, string> DescribeWithType(string tableName)
		{
			var colNamesType = new Dictionary<string, string>();
			try
			{
				DataTable dataTable = new DataTable();
				string s = "DESCRIBE " + tableName;

				dataTable = this._currentDb.GetDataTable(s);

				if (dataTable != null)
				{
					foreach (DataRow dataRow in dataTable.Rows)
					{
						if (!dataRow.IsNull("Field") && !dataRow.IsNull("Type"))
						{
							colNamesType.Add(dataRow["Field"].ToString(), dataRow["Type"].ToString());
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
			return colNamesType;
		}

		/// <summary>
		/// With null or empty keyValues, no WHERE is added and every row comes back. Otherwise
		/// keys[i] pairs with keyValues[i], so keyValues needs at least keys.Length entries. If the
		/// query throws, the empty table created up front is returned.
		/// </summary>
		public DataTable GetAll(string[] keys, object[] keyValues)
		{
			var dt = new DataTable();
			try
			{
				var pars = new DbParameter[keys.Length];
				
				string text = "SELECT * FROM " + this._tableName;

				if (keyValues != null && keyValues.Length > 0)
				{
					text += " WHERE ";

					// get all the find conditions
					for (int i = 0; i < keys.Count(); i++)
					{
						var key = keys[i];
						pars[i] = this._currentDb.CreateParameter("@p_" + key, keyValues[i]);

						if (i == keys.Count() - 1)
						{
							text += string.Format("{0} = @p_{0}", key);
						}
						else
						{
							text += string.Format("{0} = @p_{0} AND ", key);
						}
					}
				}
				
				
				dt = this._currentDb.GetDataTable(text, pars);
				
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}

			return dt;
		}
	}
}
