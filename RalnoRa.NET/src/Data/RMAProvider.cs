/*
 * Reads and writes rows of the rma table through a DbUniversal handle, mapping each row to an RMA
 * entity and keeping the entity's extendable data in step through
 * ExtendableObjectDataProvider<RMA>. Every query reuses the column list from GetSelect, sometimes
 * with a WHERE clause added, and every row passes through GetRma. GetRma fills defaults for NULL
 * columns, resolves Component and Supplier from the GlobalVars dictionaries and then loads
 * extendable data. Save picks RmaInsert or RmaUpdate from the caller's isNew flag before saving
 * extendable data, and Delete removes extendable data only after the rma row is gone. Public
 * methods other than RmaInsert, RmaUpdate and GetNextFreeKeyId log and rethrow any exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;
using System.Data.Odbc;
using System.ComponentModel;
using MySqlConnector;

namespace RalnoRa.Data
{
    /// <summary>
    /// Implements both entity-provider interfaces for RMA; the string key taken by Get is the RmaId
    /// column, while Delete and RmaUpdate match rows on Guid.
    /// </summary>
    public class RMAProvider : IEntityProvider<RMA>, IEntityProvider<RMA, string>
    {
        /// <summary>
        /// Database handle used for every command, every parameter and the DbType checks in GetRma;
        /// it is set once in a constructor and never replaced.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Takes whatever Db.CurrentDatabase holds at construction; a later change to that value
        /// does not reach this instance.
        /// </summary>
        public RMAProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given handle, so the provider can run against a database other than the current
        /// one.
        /// </summary>
        public RMAProvider(DbUniversal context)
        {
            this._currentDb = context;
        }
        /// <summary>
        /// Looks up by the RmaId column rather than Guid; returns null when GetDataRow yields no
        /// row, otherwise the mapped entity.
        /// </summary>
        public RMA Get(string id)
        {
            try
            {
                RMA rma = null;

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", id);

                // GetSelect ends with a space after the table name, so the WHERE clause can be
                // appended directly.
                string sql = GetSelect() +" WHERE RmaId = @p_id";

                DataRow dr = _currentDb.GetDataRow(sql, parameters);

                if (dr != null)
                {
                    rma = GetRma(dr);
                }

                return rma;
            }
            catch (Exception ex)
            {
                // The exception is logged and then thrown on, so callers still see the failure.
                Log.Write(ex);
                throw ex;
            }
        }

        public List<RMA> GetAll()
        {
            try
            {
                List<RMA> rmaList = new List<RMA>();
                string query = GetSelect();

                DataTable dt = _currentDb.GetDataTable(query);

                // A null table and a table with no rows both give an empty list, never null.
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        RMA rma = GetRma(dr);
                        rmaList.Add(rma);
                    }
                }
                return rmaList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public bool Delete(RMA rma)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", rma.Guid);

                // Rows are matched on Guid, so the entity's RmaId plays no part in deletion.
                string sql = "DELETE FROM rma WHERE Guid = @p_guid";

                // Extendable data is removed only when at least one row was deleted; if nothing
                // matched, the method returns false and leaves that data in place.
                if (_currentDb.ExecuteCommand(sql, parameters) > 0)
                {
                    new ExtendableObjectDataProvider<RMA>(_currentDb).Delete(rma);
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
        /// Removes every RMA row linked to the service order in one statement; returns true if any
        /// row went and false when the service order had no RMAs.
        /// </summary>
        public bool DeleteFromServiceOrder(Guid ServiceOrderGuid)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_guid", ServiceOrderGuid);

                string sql = "DELETE FROM rma WHERE ServiceOrderGuid = @p_guid";

                if (_currentDb.ExecuteCommand(sql, parameters) > 0)
                {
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
        /// isNew is not checked against the table, so the caller decides between insert and update.
        /// </summary>
        public bool Save(RMA Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    RmaInsert(Entity);
                }
                else
                {
                    RmaUpdate(Entity);
                }

                // Runs after the rma row is written in both branches, so extendable data is never
                // saved ahead of the main row.
                new ExtendableObjectDataProvider<RMA>(_currentDb).Save(Entity, false);

                // Returns true whenever no exception was thrown; failures surface only as
                // exceptions.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Writes all 17 columns, including the entity's own Guid, so Guid must be set before the
        /// call; with no try/catch here, errors go straight to the caller, and Save logs them.
        /// </summary>
        public void RmaInsert(RMA rma)
        {
            DbParameter[] parameters = new DbParameter[17];

            string sql = @"INSERT INTO rma
		          (
		            Guid, RmaId, RmaType, EquipmentId, ComponentKeyId, Quantity, Date, ReturnType, ReturnReason, Observations, ItemNotModified, WarrantyValid, InappropriateUsage, ServiceOrderGuid, Status, SupplierKey, ServiceOrderDesignation
		          )
		          VALUES
		          (
		            @p_guid, @p_rmaId, @p_rmaType, @p_equipmentId, @p_componentKeyId, @p_quantity, @p_date, @p_returnType, @p_returnReason, @p_observations, @p_itemNotModified, @p_warrantyValid, @p_inappropriateUsage, @p_soGuid, @p_status, @p_supplierKey, @p_designation
		          );";

            // Array slots follow the order of the column list in the SQL text.
            parameters[0] = _currentDb.CreateParameter("@p_guid", rma.Guid);
            parameters[1] = _currentDb.CreateParameter("@p_rmaId", rma.RmaId);
            parameters[2] = _currentDb.CreateParameter("@p_rmaType", rma.RmaType);
            parameters[3] = _currentDb.CreateParameter("@p_equipmentId", rma.EquipmentId);
            parameters[4] = _currentDb.CreateParameter("@p_componentKeyId", rma.ComponentKeyId);
            parameters[5] = _currentDb.CreateParameter("@p_quantity", rma.Quantity);
            parameters[6] = _currentDb.CreateParameter("@p_date", rma.Date);
            parameters[7] = _currentDb.CreateParameter("@p_returnType", rma.ReturnType);
            parameters[8] = _currentDb.CreateParameter("@p_returnReason", rma.ReturnReason);
            parameters[9] = _currentDb.CreateParameter("@p_observations", rma.Observations);
            parameters[10] = _currentDb.CreateParameter("@p_itemNotModified", rma.ItemNotModified);
            parameters[11] = _currentDb.CreateParameter("@p_warrantyValid", rma.WarrantyValid);
            parameters[12] = _currentDb.CreateParameter("@p_inappropriateUsage", rma.InappropriateUsage);
            parameters[13] = _currentDb.CreateParameter("@p_soGuid", rma.ServiceOrderGuid);
            parameters[14] = _currentDb.CreateParameter("@p_status", rma.Status);
            parameters[15] = _currentDb.CreateParameter("@p_supplierKey", rma.SupplierKey);
            parameters[16] = _currentDb.CreateParameter("@p_designation", rma.ServiceOrderDesignation);

            _currentDb.ExecuteCommand(sql, parameters);
        }

        /// <summary>
        /// Overwrites every column except Guid on the row whose Guid matches the entity; the
        /// affected-row count from ExecuteCommand is not read, so an update that matches no row is
        /// not reported.
        /// </summary>
        public void RmaUpdate(RMA rma)
        {
            DbParameter[] parameters = new DbParameter[17];

            string sql = @"UPDATE rma
                    SET 
                        RmaId = @p_rmaId,
                        RmaType = @p_rmaType,
                        EquipmentId = @p_equipmentId,
                        ComponentKeyId = @p_componentKeyId,
                        Quantity = @p_quantity,
                        Date = @p_date,
                        ReturnType = @p_returnType, 
                        ReturnReason = @p_returnReason,
                        Observations = @p_observations,
                        ItemNotModified = @p_itemNotModified,
                        WarrantyValid = @p_warrantyValid,
                        InappropriateUsage = @p_inappropriateUsage,
                        ServiceOrderGuid  = @p_soGuid,
                        Status  = @p_status,
                        SupplierKey = @p_supplierKey,
                        ServiceOrderDesignation = @p_designation
                    WHERE Guid = @p_guid;
                    ";

            parameters[0] = _currentDb.CreateParameter("@p_guid", rma.Guid);
            parameters[1] = _currentDb.CreateParameter("@p_rmaId", rma.RmaId);
            parameters[2] = _currentDb.CreateParameter("@p_rmaType", rma.RmaType);
            parameters[3] = _currentDb.CreateParameter("@p_equipmentId", rma.EquipmentId);
            parameters[4] = _currentDb.CreateParameter("@p_componentKeyId", rma.ComponentKeyId);
            parameters[5] = _currentDb.CreateParameter("@p_quantity", rma.Quantity);
            parameters[6] = _currentDb.CreateParameter("@p_date", rma.Date);
            parameters[7] = _currentDb.CreateParameter("@p_returnType", rma.ReturnType);
            parameters[8] = _currentDb.CreateParameter("@p_returnReason", rma.ReturnReason);
            parameters[9] = _currentDb.CreateParameter("@p_observations", rma.Observations);
            parameters[10] = _currentDb.CreateParameter("@p_itemNotModified", rma.ItemNotModified);
            parameters[11] = _currentDb.CreateParameter("@p_warrantyValid", rma.WarrantyValid);
            parameters[12] = _currentDb.CreateParameter("@p_inappropriateUsage", rma.InappropriateUsage);
            parameters[13] = _currentDb.CreateParameter("@p_soGuid", rma.ServiceOrderGuid);
            parameters[14] = _currentDb.CreateParameter("@p_status", rma.Status);
            parameters[15] = _currentDb.CreateParameter("@p_supplierKey", rma.SupplierKey);
            parameters[16] = _currentDb.CreateParameter("@p_designation", rma.ServiceOrderDesignation);

            _currentDb.ExecuteCommand(sql, parameters);
        }

        /// <summary>
        /// Same mapping as GetAll, filtered to one service order and returned as an
        /// ObservableCollection; empty when nothing matches or the table is null.
        /// </summary>
        public ObservableCollection<RMA> GetAllFromServiceOrder(Guid serviceOrderGuid)
        {
            try
            {
                ObservableCollection<RMA> rmaList = new ObservableCollection<RMA>();

                string query = GetSelect();

                query += " WHERE ServiceOrderGuid = @p_soGuid";

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_soGuid", serviceOrderGuid);

                DataTable dt = _currentDb.GetDataTable(query, parameters);

                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        RMA rma = GetRma(dr);
                        rmaList.Add(rma);
                    }
                }
                return rmaList;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #region Privates

        /// <summary>
        /// The only place that defines the column list; each name here is also read by name in
        /// GetRma, so the two must change together.
        /// </summary>
        private string GetSelect()
        {
            return @"SELECT
                        Guid,
                        RmaId,
                        RmaType,
                        EquipmentId,
                        ComponentKeyId,
                        Quantity,
                        Date,
                        ReturnType,
                        ReturnReason,
                        Observations,
                        ItemNotModified,
                        WarrantyValid,
                        InappropriateUsage,
                        ServiceOrderGuid,
                        Status,
                        SupplierKey,
                        ServiceOrderDesignation
                    FROM RMA ";
        }

        /// <summary>
        /// Maps one row to an RMA. NULL columns get defaults: Guid.Empty for both Guids, 0 for
        /// EquipmentId, empty strings for text and DateTime.Now for Date, while RmaType, Quantity
        /// and the three flags keep whatever a new RMA starts with. Numbers and dates are parsed
        /// from ToString, so a non-numeric RmaType, EquipmentId or Quantity or an unparseable Date
        /// throws into the caller's catch.
        /// </summary>
        private RMA GetRma(DataRow dr)
        {
            RMA rma = new RMA();

            Guid guid = new Guid();
            if (!dr.IsNull("Guid"))
            {
                // A value that does not parse leaves guid at Guid.Empty instead of throwing.
                Guid.TryParse(dr["Guid"].ToString(), out guid);
            }
            rma.Guid = guid;

            if (!dr.IsNull("RmaId"))
            {
                rma.RmaId = dr["RmaId"].ToString();
            }

            if (!dr.IsNull("RmaType"))
            {
                // The stored integer is cast straight to RMAType; C# accepts any integer here, so
                // 7 becomes (RMAType)7 whether or not a member has that value.
                rma.RmaType = (RMAType)Convert.ToInt32(dr["RmaType"].ToString());
            }

            rma.EquipmentId = !dr.IsNull("EquipmentId") ? Convert.ToInt32(dr["EquipmentId"].ToString()) : 0;

            rma.ComponentKeyId = !dr.IsNull("ComponentKeyId") ? dr["ComponentKeyId"].ToString() : string.Empty;

            if (!dr.IsNull("Quantity"))
            {
                rma.Quantity = Convert.ToInt32(dr["Quantity"].ToString());
            }

            // A NULL Date becomes the local time at the moment of reading, so the same row can map
            // to a different Date on each read.
            rma.Date = !dr.IsNull("Date") ? Convert.ToDateTime(dr["Date"].ToString()) : DateTime.Now;

            rma.ReturnType = !dr.IsNull("ReturnType") ? dr["ReturnType"].ToString() : string.Empty;

            rma.ReturnReason = !dr.IsNull("ReturnReason") ? dr["ReturnReason"].ToString() : string.Empty;

            rma.Observations = !dr.IsNull("Observations") ? dr["Observations"].ToString() : string.Empty;

            if (!dr.IsNull("ItemNotModified"))
            {
                // The database type is passed so that DbUtil can read the stored flag in the form
                // that engine uses.
                rma.ItemNotModified = DbUtil.GetBoolean(_currentDb.DbType, dr["ItemNotModified"]);
            }

            if (!dr.IsNull("WarrantyValid"))
            {
                rma.WarrantyValid = DbUtil.GetBoolean(_currentDb.DbType, dr["WarrantyValid"]);
            }

            if (!dr.IsNull("InappropriateUsage"))
            {
                rma.InappropriateUsage = DbUtil.GetBoolean(_currentDb.DbType, dr["InappropriateUsage"]);
            }

            Guid serviceOrderGuid = new Guid();
            if (!dr.IsNull("ServiceOrderGuid"))
            {
                Guid.TryParse(dr["ServiceOrderGuid"].ToString(), out serviceOrderGuid);
            }
            rma.ServiceOrderGuid = serviceOrderGuid;

            rma.Status = !dr.IsNull("Status") ? dr["Status"].ToString() : string.Empty;

            rma.SupplierKey = !dr.IsNull("SupplierKey") ? dr["SupplierKey"].ToString() : string.Empty;

            rma.ServiceOrderDesignation = !dr.IsNull("ServiceOrderDesignation") ? dr["ServiceOrderDesignation"].ToString() : string.Empty;

            // Runs after ComponentKeyId and SupplierKey are set; both fall back to an empty
            // string, so the lookups never get a null key, and an empty key finds nothing unless
            // one was registered under it.
            if (GlobalVars.GlobalDictionaryItems.ContainsKey(rma.ComponentKeyId))
            {
                rma.Component = GlobalVars.GlobalDictionaryItems[rma.ComponentKeyId];
            }

            if (GlobalVars.GlobalDictionaryEntities.ContainsKey(rma.SupplierKey))
            {
                rma.Supplier = GlobalVars.GlobalDictionaryEntities[rma.SupplierKey];
            }

            // Fills extendable data last, after all columns and lookups; rma is passed by ref, so
            // the call may replace the instance that is returned.
            new ExtendableObjectDataProvider<RMA>(this._currentDb).Fill(ref rma);

            return rma;
        }

        /// <summary>
        /// Returns the next number as text: the highest numeric RmaId plus one, so for RmaIds 3, 9
        /// and 10 the result is "11". Any failure gives an empty string instead of an exception, so
        /// callers must check for it before using the value.
        /// </summary>
        public string GetNextFreeKeyId()
        {
            try
            {
                // RmaId is text, so it is cast to an integer before MAX; otherwise "9" would rank
                // above "10". On an empty table MAX is NULL and the first number is 1.
                string sql = " Select ifnull(Max(" + DbUtil.CastToInt(_currentDb.DbType, "RmaId", 0) + ") + 1, 1) as Counter From rma;";

                // Reads the first column of the single result row, which is the Counter alias.
                return _currentDb.GetDataRow(sql)[0].ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
    }
}
