/*
 * Saves and loads IExtraConfigData objects as one text value each in the ExtraConfigData table,
 * keyed by config.Id together with the string form of config.ObjectType. Writing stores
 * config.Serialize() in the Data column, and reading passes that text back to config.Deserialize,
 * which fills the caller's object in place. Save(config, isNew) relies on the caller's flag, while
 * Save(config) first asks ConfigExists and then updates or inserts. The database methods log and
 * rethrow exceptions, so failures reach the caller as exceptions and not as false or null.
 */
using System;
using System.Linq;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace RalnoRa.Data
{
	public class ExtraConfigDataProvider : IEntityProvider<IExtraConfigData>, IEntityProvider<IExtraConfigData, string>
	{
		/// <summary>
		/// Handle used by all queries, fixed at construction.
		/// </summary>
		DbUniversal _currentDb;

		public ExtraConfigDataProvider()
		{
			this._currentDb = Db.CurrentDatabase;
		}

		public ExtraConfigDataProvider(DbUniversal context)
		{
			this._currentDb = context;
		}


		/// <summary>
		/// Returns false and leaves config untouched when no row matches; a row whose Data is null
		/// still calls Deserialize, with an empty string.
		/// </summary>
		public bool Get(IExtraConfigData config)
		{
			string strJSON = "";

			DbParameter[] parameters = new DbParameter[2];
			var strSql = @"Select 
	Data 
From ExtraConfigData 
Where 
	Id = @p_id
	AND 
	ObjectType = @p_objectType;";

			try
			{
		
				parameters[0] = _currentDb.CreateParameter("@p_id", config.Id);
				// ObjectType is matched by its ToString text, so save and load must produce the
				// same text for a row to be found.
				parameters[1] = _currentDb.CreateParameter("@p_objectType", config.ObjectType.ToString());

				var Row = _currentDb.GetDataRow(strSql, parameters);
				 
				 
				if (Row != null)
				{
					if (!Row.IsNull("Data"))
						strJSON = Row["Data"].ToString();


					config.Deserialize(strJSON);
					return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Not supported: a key alone does not say which IExtraConfigData type to build. Use
		/// Get(IExtraConfigData) with an instance of the wanted type.
		/// </summary>
		public IExtraConfigData Get(string KeyId)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Not supported: the rows hold several IExtraConfigData types, which a row does not name
		/// in a form that can be built.
		/// </summary>
		public System.Collections.Generic.List<IExtraConfigData> GetAll()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// isNew false for a key that is not stored updates no row, yet true is still returned.
		/// </summary>
		public bool Save(IExtraConfigData config, bool isNew)
		{
			try
			{
				if (isNew)
				{
					this.Insert(config);
				}
				else
				{
					this.Update(config);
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
		/// Takes two statements per call: the existence SELECT, then an UPDATE or an INSERT.
		/// </summary>
		public bool Save(IExtraConfigData config)
		{
			try
			{
				if (this.ConfigExists(config))
				{
					this.Update(config);
				}
				else
				{
					this.Insert(config);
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
		/// Serialize runs inside this try, so its exceptions are handled like database errors; an
		/// exception is logged here and again by the calling Save.
		/// </summary>
		private void Insert(IExtraConfigData config)
		{
			DbParameter[] parameters = null;
            var strSql = "";

			try
			{
				strSql = @"Insert into ExtraConfigData(
    Id,
    ObjectType,
    Data)
values(
    @p_id,
    @p_objectType,
    @p_data);";

				parameters = new DbParameter[3];
				parameters[0] = _currentDb.CreateParameter("@p_id", config.Id);
				parameters[1] = _currentDb.CreateParameter("@p_objectType", config.ObjectType.ToString());
				parameters[2] = _currentDb.CreateParameter("@p_data", config.Serialize());

		
				_currentDb.ExecuteCommand(strSql, parameters);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Only Data changes; Id and ObjectType serve as the key and stay as they are.
		/// </summary>
		private void Update(IExtraConfigData config)
		{
			DbParameter[] parameters = null;
            var strSql = "";

			try
			{
				strSql = @"Update ExtraConfigData
    Set 
        Data = @p_data
    Where 
        Id = @p_id
        AND
        ObjectType = @p_objectType;";

				parameters = new DbParameter[3];
				parameters[0] = _currentDb.CreateParameter("@p_id", config.Id);
				parameters[1] = _currentDb.CreateParameter("@p_objectType", config.ObjectType.ToString());
				parameters[2] = _currentDb.CreateParameter("@p_data", config.Serialize());
				
				_currentDb.ExecuteCommand(strSql, parameters);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}
		}


		/// <summary>
		/// Selects the constant 1, so a returned row with a non-null first column means the key
		/// exists, and no row gives false.
		/// </summary>
		public bool ConfigExists(IExtraConfigData config)
		{
			DbParameter[] parameters = new DbParameter[2];
			string strSql = @"Select 1 FROM ExtraConfigData WHERE Id = @p_id AND ObjectType = @p_objectType;";
			try
			{
				bool exists = false;

				parameters[0] = _currentDb.CreateParameter("@p_id", config.Id);
				parameters[1] = _currentDb.CreateParameter("@p_objectType", config.ObjectType.ToString());

				
				var row = _currentDb.GetDataRow(strSql, parameters);
				if (row != null)
					if (!row.IsNull(0))
						exists = true;

				return exists;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Returns true once the command runs, even when no row had the key.
		/// </summary>
		public bool Delete(IExtraConfigData config)
		{
			DbParameter[] parameters = new DbParameter[2];
			var strSql = @"Delete from ExtraConfigData
    Where
    Id = @p_id
    AND ObjectType = @p_objectType;";

			try
			{
				parameters[0] = _currentDb.CreateParameter("@p_id", config.Id);
				parameters[1] = _currentDb.CreateParameter("@p_objectType", config.ObjectType.ToString());

				_currentDb.ExecuteCommand(strSql, parameters);

				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Calls Get(config) and drops its found result, so a missing row leaves config as it was.
		/// </summary>
		public void Fill(IExtraConfigData config)
		{
			Get(config);
		}
		
	}
}
