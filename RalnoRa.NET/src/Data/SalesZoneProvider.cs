/*
 * Reads and writes SalesZone table rows through the DbUniversal handle held in _currentDb, mapping
 * each row to a SalesZone and leaving null columns at the entity's defaults. Every method builds
 * parameterized SQL, runs it on that handle, and on any exception logs it and rethrows. Get and
 * GetAll map rows through GetFromDataRow, and GetAll then passes its list to
 * ExtendableObjectDataProvider.FillAll. Save and Delete call that provider only when the database
 * type is MySQL. Save writes whatever Id the entity already carries, and GetNextId supplies max Id
 * plus one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Newtonsoft.Json.Linq;

using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class SalesZoneProvider : IEntityProvider<SalesZone>, IEntityProvider<SalesZone, string>
    {
        /// <summary>
        /// Set only by the constructors and used by every query below.
        /// </summary>
        DbUniversal _currentDb;
        /// <summary>
        /// Takes Db.CurrentDatabase as it stands at construction, so this instance keeps that
        /// handle even if the static later points elsewhere.
        /// </summary>
        public SalesZoneProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }
        public SalesZoneProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        #region IEntityProvider<SalesZone, string> Members

        /// <summary>
        /// The id is bound as a string even though GetFromDataRow reads Id as an integer. The
        /// result is null when GetDataRow gives back null.
        /// </summary>
        public SalesZone Get(string id)
        {
            DbParameter[] p = new DbParameter[1];
            SalesZone salesZone = null;
            string sql =
            @"SELECT Id, Name, Description, DefaultSalesmanId   
						FROM SalesZone 
						WHERE 
							Id = @p_id;";
            try
            {
                p[0] = _currentDb.CreateParameter("@p_id", id);
                DataRow dr = _currentDb.GetDataRow(sql, p);
                salesZone = GetFromDataRow(dr);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            return salesZone;
        }

        /// <summary>
        /// Returns null rather than an empty list when GetDataTable returns null.
        /// </summary>
        public List<SalesZone> GetAll()
        {
            List<SalesZone> salesZoneList = null;
            SalesZone salesZone = null;
            string sql =
            @"SELECT Id, Name, Description, DefaultSalesmanId   
						FROM SalesZone;";

            try
            {
                DataTable table = _currentDb.GetDataTable(sql);
                if (table != null)
                {
                    salesZoneList = new List<SalesZone>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        salesZone = GetFromDataRow(table.Rows[i]);
                        salesZoneList.Add(salesZone);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            // This call sits outside the try, so exceptions from FillAll reach the caller without
            // being logged here.
            ExtendableObjectDataProvider<SalesZone> _extendableObjectDataProvider = new ExtendableObjectDataProvider<SalesZone>();
            _extendableObjectDataProvider.FillAll(salesZoneList);
            return salesZoneList;
        }

        /// <summary>
        /// Always returns true on completion; failures surface only as rethrown exceptions.
        /// </summary>
        public bool Delete(SalesZone Entity)
        {
            DbParameter[] p = new DbParameter[1];
            string sql =
            @"DELETE FROM SalesZone 
						WHERE 
							Id = @p_id;";
            try
            {
                // On MySQL the extension data is removed before the SalesZone row itself is
                // deleted.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<SalesZone> _extendableObjectDataProvider = new ExtendableObjectDataProvider<SalesZone>(_currentDb);
                    _extendableObjectDataProvider.Delete(Entity);
                }

                p[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand(sql, p);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            return true;
        }


        /// <summary>
        /// isNew chooses between INSERT and UPDATE. Both statements use the same four parameter
        /// names, so one parameter set serves either.
        /// </summary>
        public bool Save(SalesZone Entity, bool isNew)
        {
            DbParameter[] p = new DbParameter[4];

            string sql = "";
            if (isNew)
            {
                sql =
                @"INSERT INTO SalesZone 
						(Id, Name, Description, DefaultSalesmanId) 
						VALUES 
						(@p_id, @p_name, @p_description, @p_defaultSalesmanId);";
            }
            else
            {
                sql =
                @"UPDATE SalesZone    
							SET 
							Name = @p_name, 
							Description = @p_description, 
							DefaultSalesmanId = @p_defaultSalesmanId  
						WHERE Id = @p_id;";
            }
            try
            {
                p[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                p[1] = _currentDb.CreateParameter("@p_name", Entity.Name);
                p[2] = _currentDb.CreateParameter("@p_description", Entity.Description);
                p[3] = _currentDb.CreateParameter("@p_defaultSalesmanId", Entity.DefaultSalesmanId);



                _currentDb.ExecuteCommand(sql, p);
                // Extension data is saved only after the main row is written, and only on MySQL.
                // False is always passed to that provider's Save here.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<SalesZone> _extendableObjectDataProvider = new ExtendableObjectDataProvider<SalesZone>(_currentDb);
                    _extendableObjectDataProvider.Save(Entity, false);
                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            return true;

        }

        /// <summary>
        /// Refreshes an existing entity in place by its Id. If no row comes back, or a column is
        /// null, the matching fields keep their current values.
        /// </summary>
        public void Fill(SalesZone Entity)
        {
            DbParameter[] p = new DbParameter[1];
            string sql =
            @"SELECT Name, Description, DefaultSalesmanId   
						FROM SalesZone 
						WHERE 
							Id = @p_id;";
            try
            {
                p[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                DataRow dr = _currentDb.GetDataRow(sql, p);
                if (dr != null)
                {

                    if (!dr.IsNull("Name")) Entity.Name = dr["Name"].ToString();
                    if (!dr.IsNull("Description")) Entity.Description = dr["Description"].ToString();
                    // The value goes through its string form before conversion; a stored 12
                    // becomes "12", then 12.
                    if (!dr.IsNull("DefaultSalesmanId")) Entity.DefaultSalesmanId = Convert.ToInt32(dr["DefaultSalesmanId"].ToString());

                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
        }

        /// <summary>
        /// Returns null for a null row. Null columns leave the new SalesZone's properties at their
        /// defaults.
        /// </summary>
        private SalesZone GetFromDataRow(DataRow dr)
        {
            SalesZone salesZone = null;
            if (dr != null)
            {
                salesZone = new SalesZone();

                // Id is parsed via ToString, so a non-numeric value throws FormatException here.
                if (!dr.IsNull("Id")) salesZone.Id = Convert.ToInt32(dr["Id"].ToString());
                if (!dr.IsNull("Name")) salesZone.Name = dr["Name"].ToString();
                if (!dr.IsNull("Description")) salesZone.Description = dr["Description"].ToString();
                if (!dr.IsNull("DefaultSalesmanId")) salesZone.DefaultSalesmanId = Convert.ToInt32(dr["DefaultSalesmanId"].ToString());

            }
            return salesZone;
        }

        /// <summary>
        /// Unlike Get, this takes an int id.
        /// </summary>
        public bool Exists(int id)
        {
            DbParameter[] p = new DbParameter[1];
            bool exists = false;
            string sql =
            @"SELECT 1 FROM SalesZone WHERE Id = @p_id;";
            try
            {
                p[0] = _currentDb.CreateParameter("@p_id", id);
                DataTable table = _currentDb.GetDataTable(sql, p);
                // Any returned row counts as existing. Only the row count matters, not the
                // selected value.
                exists = table.Rows.Count > 0 ? true : false;
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            return exists;
        }


        /// <summary>
        /// Computes the next id from the current maximum. Removed ids are never reused, and two
        /// callers running this before either inserts get the same value.
        /// </summary>
        public int GetNextId()
        {
            int nextId = 0;
            string sql =
            @"SELECT (IFNULL(Max(Id),0) + 1) AS NextId FROM SalesZone;";
            try
            {
                // The single aggregate row is read directly by its NextId alias.
                nextId = Convert.ToInt32(_currentDb.GetDataRow(sql)["NextId"]);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw exc;
            }
            return nextId;
        }

        #endregion
    }

}
