/*
 * Maps the xconfigitemsunits table to ItemUnitBE objects through a DbUniversal, which is either
 * the one passed to the constructor or Db.CurrentDatabase. Get and GetAll run a SELECT and pass
 * each row to GetFromDataRow, which copies the columns onto a new entity. Save writes an entity
 * with an INSERT or an UPDATE chosen by the caller, and both Delete overloads remove a row by Id.
 * Most failures are logged and turned into a return value, but GetNextFreeItemUnitId logs and
 * rethrows. The string-keyed Get and Fill throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.Data {
    public class ItemUnitProvider : IEntityProvider<ItemUnitBE>, IEntityProvider<ItemUnitBE, string> {
        /// <summary>
        /// Database context for every query, set once by a constructor.
        /// </summary>
        DbUniversal _currentDb;
        public ItemUnitProvider() {
            _currentDb = Db.CurrentDatabase;
        }
        public ItemUnitProvider(DbUniversal context) {
            _currentDb = context;
        }
        public ItemUnitBE Get(string keyId) {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns the mapped row, or null when no row has this Id. On an exception it logs and
        /// returns a new empty ItemUnitBE instead of null. It can also return null when the row
        /// exists but GetFromDataRow fails to map it.
        /// </summary>
        public ItemUnitBE Get(int id) {
            var parms = new DbParameter[1];
            const string sql = @"SELECT 	Id, 	Description, 	ShortName, 	UseFormula, 	Formula, 	Measure1Description, Measure2Description, Measure3Description,    DecimalPlaces  FROM XConfigItemsUnits   Where Id = @p_id";
            try {
                parms[0] = _currentDb.CreateParameter("@p_id", id);
                var dr = _currentDb.GetDataRow(sql, parms);
                if(dr != null) {
                    return GetFromDataRow(dr);
                }
                return null;
            }
            catch (Exception ex) {
                Log.Write(ex);
                return new ItemUnitBE();
            }
        }
        /// <summary>
        /// No try block here, so an error from GetDataTable reaches the caller. Rows that
        /// GetFromDataRow cannot map come back as null and are left out, so the list can be shorter
        /// than the table.
        /// </summary>
        public List<ItemUnitBE> GetAll() {
            var entities = new List<ItemUnitBE>();
            var dt = _currentDb.GetDataTable(@"SELECT 	Id, 	Description, 	ShortName, 	UseFormula, 	Formula, 	Measure1Description, Measure2Description, Measure3Description,    DecimalPlaces  FROM XConfigItemsUnits  ORDER BY Id;");
            var entity = new ItemUnitBE();
            for(var i = 0; i < dt.Rows.Count; i++) {
                entity = GetFromDataRow(dt.Rows[i]);
                if(entity != null)
                    entities.Add(entity);
            }
            return entities;
        }
        /// <summary>
        /// Id, Description and ShortName are read every time. A NULL Id gives an empty string,
        /// Convert.ToInt32 throws, and the method returns null. A NULL Description or ShortName
        /// becomes an empty string through DBNull.ToString(). The other columns are assigned only
        /// when they are not NULL, so the entity keeps its defaults for them. For example,
        /// DecimalPlaces 2 becomes "2" and then 2.
        /// </summary>
        ItemUnitBE GetFromDataRow(DataRow dr) {
            try {
                var entity = new ItemUnitBE();
                entity.Id = Convert.ToInt32(dr["Id"].ToString());
                entity.Description = dr["Description"].ToString();
                entity.ShortName = dr["ShortName"].ToString();
                if(!dr.IsNull("UseFormula")) {
                    entity.UseFormula = Convert.ToBoolean(dr["UseFormula"]);
                }

                if(!dr.IsNull("Formula")) {
                    entity.Formula = dr["Formula"].ToString();
                }

                if(!dr.IsNull("Measure1Description")) {
                    entity.Measures.Measure1Description = dr["Measure1Description"].ToString();
                }

                if(!dr.IsNull("Measure2Description")) {
                    entity.Measures.Measure2Description = dr["Measure2Description"].ToString();
                }

                if(!dr.IsNull("Measure3Description")) {
                    entity.Measures.Measure3Description = dr["Measure3Description"].ToString();
                }

                if(!dr.IsNull("DecimalPlaces")) {
                    entity.DecimalPlaces = Convert.ToInt32(dr["DecimalPlaces"].ToString());
                }

                return entity;
            }
            catch(Exception ex) {
                Log.Write(ex);
                return null;
            }
        }
        /// <summary>
        /// Only the entity's Id is used. The method returns true even when no row matched, because
        /// the result of ExecuteCommand is not checked.
        /// </summary>
        public bool Delete(ItemUnitBE Entity) {
            var parms = new DbParameter[1];
            const string sql = @"delete from xconfigitemsunits
		          Where Id = @p_id;";
            try {
                parms[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand(sql, parms);
                return true;
            }
            catch(Exception ex) {
                Log.Write(ex);
                return false;
            }
        }
        public bool Delete(int id) {
            var parms = new DbParameter[1];
            const string sql = @"DELETE from xconfigitemsunits WHERE Id = @p_id;";
            try {
                parms[0] = _currentDb.CreateParameter("@p_id", id);
                _currentDb.ExecuteCommand(sql, parms);
                return true;
            }
            catch(Exception ex) {
                Log.Write(ex);
                return false;
            }
        }
        public bool Save(ItemUnitBE Entity, bool isNew) {
            try {
                string sql;

                if(isNew) {
                    sql = @"insert into xconfigitemsunits
		                    (
					            Id, Description, ShortName, UseFormula, Formula, Measure1Description, Measure2Description, Measure3Description, DecimalPlaces
		                    )
		                    values
		                    (
					            @p_id, @p_description, @p_shortName, @p_useFormula, @p_formula, @p_measure1Description, @p_measure2Description, @p_measure3Description, @p_decimalPlaces
		                    )";
                }
                else {
                    sql = @"update xconfigitemsunits
		                    set
								Description = @p_description,
								ShortName = @p_shortName,
								UseFormula = @p_useFormula,
								Formula = @p_formula,
								Measure1Description = @p_measure1Description,
								Measure2Description = @p_measure2Description,
								Measure3Description = @p_measure3Description,
                                DecimalPlaces = @p_decimalPlaces
		                    Where Id = @p_id;";
                }

                // The same nine parameters are bound for both statements, so each name must match
                // a placeholder in the INSERT and in the UPDATE.
                var parms = new DbParameter[9];
                parms[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                parms[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                parms[2] = _currentDb.CreateParameter("@p_shortName", Entity.ShortName);
                parms[3] = _currentDb.CreateParameter("@p_useFormula", Entity.UseFormula);
                parms[4] = _currentDb.CreateParameter("@p_formula", Entity.Formula);
                parms[5] = _currentDb.CreateParameter("@p_measure1Description", Entity.Measures.Measure1Description);
                parms[6] = _currentDb.CreateParameter("@p_measure2Description", Entity.Measures.Measure2Description);
                parms[7] = _currentDb.CreateParameter("@p_measure3Description", Entity.Measures.Measure3Description);
                parms[8] = _currentDb.CreateParameter("@p_decimalPlaces", Entity.DecimalPlaces);

                _currentDb.ExecuteCommand(sql, parms);
                return true;
            }
            catch(Exception ex) {
                Log.Write(ex);
                return false;
            }
        }
        public void Fill(ItemUnitBE Entity) {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns MAX(Id)+1, or 1 when the table is empty, because MAX is NULL and ifnull falls
        /// back to 1. Ids 1, 4 and 7 give 8, and gaps are not reused. If the text cannot be parsed,
        /// TryParse leaves the result at 0.
        /// </summary>
        public int GetNextFreeItemUnitId() {
            try {
                int.TryParse(_currentDb.GetDataRow("Select ifnull( Max(Id) + 1,1) as Counter From xconfigitemsunits")[0].ToString(), out int nextFreeItemUnitCounter);
                return nextFreeItemUnitCounter;
            }
            catch(Exception ex) {
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
