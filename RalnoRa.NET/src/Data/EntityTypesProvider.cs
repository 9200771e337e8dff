/*
 * Maps rows of the entitytypes table to EntityTypes objects and writes them back, through a
 * DbUniversal handle chosen at construction. Each read builds a query and copies every non-null
 * column onto a fresh EntityTypes, leaving the properties of null columns at their defaults. Reads
 * catch every exception, log it and return null, and deletes and saves return false instead;
 * GetNextFreeEntityTypeId logs and rethrows. Save needs the caller to say whether the row is new,
 * and inserts the Id it is given, which GetNextFreeEntityTypeId can supply. GetDicEntityListTypes
 * joins entitiestypes to entitytypes and groups the types by each link row's EntityKeyId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Data
{
	public class EntityTypesProvider : IEntityProvider<EntityTypes>, IEntityProvider<EntityTypes, string>
	{
		/// <summary>
		/// Database handle used by every method; a constructor sets it once and nothing replaces it
		/// later.
		/// </summary>
		DbUniversal _currentDb;

		/// <summary>
		/// Copies the reference held by Db.CurrentDatabase at construction time, so a later change
		/// of the current database does not reach this instance.
		/// </summary>
		public EntityTypesProvider()
		{
			this._currentDb = Db.CurrentDatabase;
		}

		public EntityTypesProvider(DbUniversal context)
		{
			this._currentDb = context;
		}
		

		public EntityTypes Get(int id)
		{
			try
			{
				// The numeric id goes straight into the SQL text, e.g. id 5 gives WHERE ID = 5.
				DataRow dbRow = _currentDb.GetDataRow(@"SELECT * FROM entitytypes WHERE ID = " + id);

				// If dbRow is null, the first IsNull call throws and the catch below returns null,
				// so a missing row and a failed query look the same to the caller.
				EntityTypes owner = new EntityTypes();
				if (!dbRow.IsNull("Id"))
					owner.Id = Convert.ToInt32(dbRow["Id"].ToString());
				if (!dbRow.IsNull("Description"))
					owner.Description = (dbRow["Description"].ToString());
				if (!dbRow.IsNull("UseConfig"))
					owner.UseConfig = DbUtil.GetBoolean(_currentDb.DbType, dbRow["UseConfig"]);
				if (!dbRow.IsNull("Prefix"))
					owner.Prefix = (dbRow["Prefix"].ToString());
				if (!dbRow.IsNull("StartingNumber"))
					owner.StartingNumber = Convert.ToInt32(dbRow["StartingNumber"].ToString());
				if (!dbRow.IsNull("Padding"))
					owner.Padding = Convert.ToInt32(dbRow["Padding"].ToString());
				if (!dbRow.IsNull("SensitiveLevel"))
					owner.SensitiveLevel = (Bitwise)SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dbRow["SensitiveLevel"].ToString()));
				return owner;

			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}

		public EntityTypes Get(string id)
		{
			try
			{
				DbParameter[] parameters = new DbParameter[1];
				parameters[0] = _currentDb.CreateParameter("@p_id", id);

				DataRow dbRow = _currentDb.GetDataRow(@"SELECT * FROM entitytypes WHERE ID = @p_id", parameters);

				EntityTypes owner = new EntityTypes();
				if (!dbRow.IsNull("Id"))
					owner.Id = Convert.ToInt32(dbRow["Id"].ToString());
				if (!dbRow.IsNull("Description"))
					owner.Description = (dbRow["Description"].ToString());
				if (!dbRow.IsNull("UseConfig"))
					owner.UseConfig = DbUtil.GetBoolean(_currentDb.DbType, dbRow["UseConfig"]);
				if (!dbRow.IsNull("Prefix"))
					owner.Prefix = (dbRow["Prefix"].ToString());
				if (!dbRow.IsNull("StartingNumber"))
					owner.StartingNumber = Convert.ToInt32(dbRow["StartingNumber"].ToString());
				if (!dbRow.IsNull("Padding"))
					owner.Padding = Convert.ToInt32(dbRow["Padding"].ToString());
				if (!dbRow.IsNull("SensitiveLevel"))
					owner.SensitiveLevel = (Bitwise)SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dbRow["SensitiveLevel"].ToString()));
				return owner;

			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}


		/// <summary>
		/// Unlike the two Get overloads, this checks for a missing row and returns null without
		/// going through an exception.
		/// </summary>
		public EntityTypes GetByDescription(string description)
		{
			try
			{
				EntityTypes owner = null;

				DbParameter[] parameters = new DbParameter[1];
				parameters[0] = _currentDb.CreateParameter("@p_description", description);


				DataRow dbRow = _currentDb.GetDataRow(@"SELECT * FROM entitytypes WHERE Description = @p_description", parameters);

				if (dbRow != null)
				{
					owner = new EntityTypes();
					if (!dbRow.IsNull("Id"))
						owner.Id = Convert.ToInt32(dbRow["Id"].ToString());
					if (!dbRow.IsNull("Description"))
						owner.Description = (dbRow["Description"].ToString());
					if (!dbRow.IsNull("UseConfig"))
						owner.UseConfig = DbUtil.GetBoolean(_currentDb.DbType, dbRow["UseConfig"]);
					if (!dbRow.IsNull("Prefix"))
						owner.Prefix = (dbRow["Prefix"].ToString());
					if (!dbRow.IsNull("StartingNumber"))
						owner.StartingNumber = Convert.ToInt32(dbRow["StartingNumber"].ToString());
					if (!dbRow.IsNull("Padding"))
						owner.Padding = Convert.ToInt32(dbRow["Padding"].ToString());
					if (!dbRow.IsNull("SensitiveLevel"))
						owner.SensitiveLevel = (Bitwise)SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dbRow["SensitiveLevel"].ToString()));
				}

				return owner;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}
		
		
		/// <summary>
		/// An empty table gives an empty list while any failure gives null, so callers can tell the
		/// two apart only by checking for null.
		/// </summary>
		public List<EntityTypes> GetAll()
		{
			try
			{
				DataTable dbRows = _currentDb.GetDataTable(@"SELECT * FROM entitytypes");

				List<EntityTypes> owners = new List<EntityTypes>();

				for (int i = 0; i < dbRows.Rows.Count; i++)
				{
					DataRow dbRow = dbRows.Rows[i];
					EntityTypes owner = new EntityTypes();
					if (!dbRow.IsNull("Id"))
						owner.Id = Convert.ToInt32(dbRow["Id"].ToString());
					if (!dbRow.IsNull("Description"))
						owner.Description = (dbRow["Description"].ToString());
					if (!dbRow.IsNull("UseConfig"))
						owner.UseConfig = DbUtil.GetBoolean(_currentDb.DbType, dbRow["UseConfig"]);
					if (!dbRow.IsNull("Prefix"))
						owner.Prefix = (dbRow["Prefix"].ToString());
					if (!dbRow.IsNull("StartingNumber"))
						owner.StartingNumber = Convert.ToInt32(dbRow["StartingNumber"].ToString());
					if (!dbRow.IsNull("Padding"))
						owner.Padding = Convert.ToInt32(dbRow["Padding"].ToString());
					if (!dbRow.IsNull("SensitiveLevel"))
						owner.SensitiveLevel = (Bitwise)SensitiveDataManager.VerifyLevelFromDB(Convert.ToInt32(dbRow["SensitiveLevel"].ToString()));

					owners.Add(owner);
				}

				return owners;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return null;
			}
		}



		/// <summary>
		/// Deletes by Entity.Id alone and ignores the other fields; returns true once the command
		/// runs, whether or not a row matched, and a null Entity throws inside the try and yields
		/// false.
		/// </summary>
		public bool Delete(EntityTypes Entity)
		{
			DbParameter[] parameters = new DbParameter[1];
			string strSql = @"DELETE from entitytypes WHERE Id = @p_id;";

			try
			{
				parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);


				_currentDb.ExecuteCommand(strSql, parameters);
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}

		/// <summary>
		/// Same as Delete(EntityTypes), taking the id directly.
		/// </summary>
		public bool Delete(int id)
		{
			DbParameter[] parameters = new DbParameter[1];
			string strSql = @"DELETE from entitytypes WHERE Id = @p_id;";

			try
			{
				parameters[0] = _currentDb.CreateParameter("@p_id", id);


				_currentDb.ExecuteCommand(strSql, parameters);
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}

		/// <summary>
		/// isNew alone chooses INSERT or UPDATE and is not checked against the table; isNew false
		/// for an Id that is not stored updates no row, yet true is returned.
		/// </summary>
		public bool Save(EntityTypes Entity, bool isNew)
		{
			try
			{
				DbParameter[] parameters;

				if (isNew)
				{
					parameters = new DbParameter[7];
					var strSql = @"INSERT INTO entitytypes 
                                (Id, Description, UseConfig, Prefix, StartingNumber, Padding, SensitiveLevel) 
                                values
                                (@p_id, @p_description, @p_useConfig, @p_prefix, @p_startingNumber, @p_padding, @p_sensitiveLevel);";



	
					// The Id is written explicitly, so the caller must supply a free one, for
					// example from GetNextFreeEntityTypeId.
					parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
					parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
					parameters[2] = _currentDb.CreateParameter("@p_useConfig", Entity.UseConfig);
					parameters[3] = _currentDb.CreateParameter("@p_prefix", Entity.Prefix);
					parameters[4] = _currentDb.CreateParameter("@p_startingNumber", Entity.StartingNumber);
					parameters[5] = _currentDb.CreateParameter("@p_padding", Entity.Padding);
					// SensitiveLevel is stored as its int value, the form the readers turn back
					// into Bitwise.
					parameters[6] = _currentDb.CreateParameter("@p_sensitiveLevel", (int)Entity.SensitiveLevel);
					
					_currentDb.ExecuteCommand(strSql, parameters);
				}
				else
				{
					parameters = new DbParameter[7];
					// Every column but Id is overwritten, so properties left at their defaults on
					// Entity replace the stored values.
					var strSql = @"UPDATE entitytypes 
                                SET 
                                    Description      = @p_description, 
                                    UseConfig      = @p_useConfig, 
                                    Prefix      = @p_prefix, 
                                    StartingNumber      = @p_startingNumber, 
                                    Padding      = @p_padding, 
                                    SensitiveLevel      = @p_sensitiveLevel 
                                WHERE 
                                    Id         = @p_id;";



					parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
					parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
					parameters[2] = _currentDb.CreateParameter("@p_useConfig", Entity.UseConfig);
					parameters[3] = _currentDb.CreateParameter("@p_prefix", Entity.Prefix);
					parameters[4] = _currentDb.CreateParameter("@p_startingNumber", Entity.StartingNumber);
					parameters[5] = _currentDb.CreateParameter("@p_padding", Entity.Padding);
					parameters[6] = _currentDb.CreateParameter("@p_sensitiveLevel", (int)Entity.SensitiveLevel);
					
					
					_currentDb.ExecuteCommand(strSql, parameters);

				}
				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				return false;
			}
		}


		public int GetNextFreeEntityTypeId()
		{
			try
			{
				// ifnull makes an empty table yield 1; otherwise the result is one above the
				// largest id, e.g. ids 1, 2 and 7 give 8, and gaps are not reused.
				var exists = _currentDb.GetDataRow(@"Select ifnull( Max(Id) + 1,1) as Counter From entitytypes")[0].ToString();

				int id = 0;
				// If the text does not parse, TryParse leaves id at 0 and 0 is returned.
				int.TryParse(exists, out id);

				return id;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				// Unlike the other methods here, a failure is logged and rethrown, so no fallback
				// id is ever returned.
				throw ex;
			}
		}

		/// <summary>
		/// Builds a two-level map whose outer key is the EntityKeyId of each entitiestypes row and
		/// whose inner key is the entity type Id; the inner join leaves out types that no link row
		/// refers to.
		/// </summary>
		public Dictionary<string,Dictionary<int,EntityTypes>> GetDicEntityListTypes()
		{
			DbDataReader dr = null;

			const string strSql = @"SELECT * FROM entitiestypes AS entities
                                        INNER JOIN entitytypes AS entity 
                                            ON entities.EntityTypeId = entity.Id ";

			Dictionary<string,Dictionary<int,EntityTypes>> listEntityTypes = new Dictionary<string, Dictionary<int, EntityTypes>>();
			try
			{
				

				using (dr = _currentDb.GetDataReader(strSql))
				{
					while (dr.Read())
					{
						EntityTypes et = new EntityTypes();
						// A null EntityKeyId leaves the key as the empty string, so all such rows
						// are grouped under that key.
						var entityKey = "";

						var ordninalPosition = dr.GetOrdinal("EntityKeyId");
						if (!dr.IsDBNull(ordninalPosition))
							entityKey =(dr.GetString(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("Id");
						if (!dr.IsDBNull(ordninalPosition))
							et.Id =(dr.GetInt32(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("Description");
						if (!dr.IsDBNull(ordninalPosition))
							et.Description =(dr.GetString(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("UseConfig");
						// Here UseConfig is read with the reader's own GetBoolean, not with
						// DbUtil.GetBoolean as in the row-based reads.
						if (!dr.IsDBNull(ordninalPosition))
							et.UseConfig =(dr.GetBoolean(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("Prefix");
						if (!dr.IsDBNull(ordninalPosition))
							et.Prefix =(dr.GetString(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("StartingNumber");
						if (!dr.IsDBNull(ordninalPosition))
							et.StartingNumber =( dr.GetInt32(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("Padding");
						if (!dr.IsDBNull(ordninalPosition))
							et.Padding =( dr.GetInt32(ordninalPosition));

						ordninalPosition = dr.GetOrdinal("SensitiveLevel");
						if (!dr.IsDBNull(ordninalPosition))
						{
							int level = dr.GetInt32(ordninalPosition);
							// A stored level of 0 is raised to 1 before the cast, e.g. 0 becomes 1
							// while 4 stays 4; a null column keeps the EntityTypes default.
							if (level == 0)
								level = 1;

							et.SensitiveLevel = (Bitwise)level;
						}

						// A repeated pair of EntityKeyId and Id keeps the first EntityTypes read
						// and drops later ones, and a key seen for the first time starts its inner
						// map with this type.
						if (listEntityTypes.ContainsKey(entityKey))
						{
							if (!listEntityTypes[entityKey].ContainsKey(et.Id))
							{
								listEntityTypes[entityKey].Add(et.Id, et);
							}
						}
						else
						{
							Dictionary<int, EntityTypes> typesOfEntities = new Dictionary<int, EntityTypes>();
							typesOfEntities.Add(et.Id, et);
							listEntityTypes.Add(entityKey,typesOfEntities);
						}

					}
				}

				return listEntityTypes;
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				// On failure the partly built map is discarded and null is returned.
				return null;
			}
			finally
			{
				// Closing has its own empty catch, so an error while closing cannot replace the
				// method's result or exception.
				try
				{
					if (dr != null)
					{
						if (!dr.IsClosed)
							dr.Close();
					}
					
				}
				catch
				{
				}

			}
		}
	}

}
