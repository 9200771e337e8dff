/*
 * Reads and writes rows of the EntityGroups table as EntityGroups objects, using a DbUniversal
 * connection that is fixed when the object is built. The three read methods copy the same ten
 * columns onto a new object. Each property is set only when its column is not DB null, so the
 * others keep the object's defaults. Save writes those ten columns as an INSERT or an UPDATE, and
 * GetNextFreeEntityGroupId proposes an Id to set before an insert. Failed reads return null,
 * failed deletes and saves return false, and the Id lookup rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data;
using System.Data.Common;

namespace RalnoRa.Data
{
    public class EntityGroupsProvider : IEntityProvider<EntityGroups>, IEntityProvider<EntityGroups, string>
    {
        /// <summary>
        /// The connection every query and command in this class runs on. A constructor sets it and
        /// nothing replaces it afterwards.
        /// </summary>
        DbUniversal _currentDb;

        /// <summary>
        /// Copies Db.CurrentDatabase as it is now, so a later change to that property does not
        /// reach this instance.
        /// </summary>
        public EntityGroupsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityGroupsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Looks up one group by an integer Id, which is written into the SQL text. Every error is
        /// logged and gives a null result. If GetDataRow yields null, the first IsNull call throws,
        /// so that case also returns null.
        /// </summary>
        public EntityGroups Get(int id)
        {
            try
            {
                DataRow row = _currentDb.GetDataRow("SELECT * FROM EntityGroups WHERE ID = " + id.ToString());
                EntityGroups entityGroup = new EntityGroups();

                // Integer columns are converted from their string form with Convert.ToInt32.
                // AlertCredit, LimitCredit and Discount go through StringUtils.StringToDecimal. A
                // DB-null column is skipped, and its property keeps the value that new
                // EntityGroups() gave it.
                if (!row.IsNull("Id")) entityGroup.Id = Convert.ToInt32(row["Id"].ToString());
                if (!row.IsNull("Description")) entityGroup.Description = row["Description"].ToString();
                if (!row.IsNull("DefaultPaymentMode")) entityGroup.DefaultPaymentMode = Convert.ToInt32(row["DefaultPaymentMode"].ToString());
                if (!row.IsNull("DefaultPaymentType")) entityGroup.DefaultPaymentType = Convert.ToInt32(row["DefaultPaymentType"].ToString());
                if (!row.IsNull("PriceLine")) entityGroup.PriceLine = Convert.ToInt32(row["PriceLine"].ToString());
                if (!row.IsNull("AlertCredit")) entityGroup.AlertCredit = StringUtils.StringToDecimal(row["AlertCredit"].ToString());
                // The stored integer is cast straight to CreditLimitTypes. A number with no named
                // member still becomes that numeric enum value.
                if (!row.IsNull("LimitCreditType")) entityGroup.LimitCreditType = ((CreditLimitTypes)Convert.ToInt32(row["LimitCreditType"].ToString()));
                if (!row.IsNull("LimitCredit")) entityGroup.LimitCredit = StringUtils.StringToDecimal(row["LimitCredit"].ToString());
                if (!row.IsNull("LimitDays")) entityGroup.LimitDays = Convert.ToInt32(row["LimitDays"].ToString());
                if (!row.IsNull("Discount")) entityGroup.Discount = StringUtils.StringToDecimal(row["Discount"].ToString());
                return entityGroup;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public EntityGroups Get(string id)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", id);
                DataRow row = _currentDb.GetDataRow("SELECT * FROM EntityGroups WHERE ID = @p_id", parameters);
                EntityGroups entityGroup = new EntityGroups();
                if (!row.IsNull("Id")) entityGroup.Id = Convert.ToInt32(row["Id"].ToString());
                if (!row.IsNull("Description")) entityGroup.Description = row["Description"].ToString();
                if (!row.IsNull("DefaultPaymentMode")) entityGroup.DefaultPaymentMode = Convert.ToInt32(row["DefaultPaymentMode"].ToString());
                if (!row.IsNull("DefaultPaymentType")) entityGroup.DefaultPaymentType = Convert.ToInt32(row["DefaultPaymentType"].ToString());
                if (!row.IsNull("PriceLine")) entityGroup.PriceLine = Convert.ToInt32(row["PriceLine"].ToString());
                if (!row.IsNull("AlertCredit")) entityGroup.AlertCredit = StringUtils.StringToDecimal(row["AlertCredit"].ToString());
                if (!row.IsNull("LimitCreditType")) entityGroup.LimitCreditType = ((CreditLimitTypes)Convert.ToInt32(row["LimitCreditType"].ToString()));
                if (!row.IsNull("LimitCredit")) entityGroup.LimitCredit = StringUtils.StringToDecimal(row["LimitCredit"].ToString());
                if (!row.IsNull("LimitDays")) entityGroup.LimitDays = Convert.ToInt32(row["LimitDays"].ToString());
                if (!row.IsNull("Discount")) entityGroup.Discount = StringUtils.StringToDecimal(row["Discount"].ToString());
                return entityGroup;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads every row without a filter or ORDER BY, so the list follows the order the database
        /// returns. An empty table gives an empty list, while any error gives null, so callers must
        /// handle both cases.
        /// </summary>
        public List<EntityGroups> GetAll()
        {
            try
            {
                DataTable dtEntityGroups = _currentDb.GetDataTable("SELECT * FROM EntityGroups");
                List<EntityGroups> entityGroups = new List<EntityGroups>();
                EntityGroups entityGroup;


                for (int i =0; i < dtEntityGroups.Rows.Count; i++)
                {
                    DataRow row = dtEntityGroups.Rows[i];
                    // Each row needs a new instance. Reusing one would fill the list with the same
                    // reference, holding the last row's values.
                    entityGroup = new EntityGroups();

                    if (!row.IsNull("Id")) entityGroup.Id = Convert.ToInt32(row["Id"].ToString());
                    if (!row.IsNull("Description")) entityGroup.Description = row["Description"].ToString();
                    if (!row.IsNull("DefaultPaymentMode")) entityGroup.DefaultPaymentMode = Convert.ToInt32(row["DefaultPaymentMode"].ToString());
                    if (!row.IsNull("DefaultPaymentType")) entityGroup.DefaultPaymentType = Convert.ToInt32(row["DefaultPaymentType"].ToString());
                    if (!row.IsNull("PriceLine")) entityGroup.PriceLine = Convert.ToInt32(row["PriceLine"].ToString());
                    if (!row.IsNull("AlertCredit")) entityGroup.AlertCredit = StringUtils.StringToDecimal(row["AlertCredit"].ToString());
                    if (!row.IsNull("LimitCreditType")) entityGroup.LimitCreditType = ((CreditLimitTypes)Convert.ToInt32(row["LimitCreditType"].ToString()));
                    if (!row.IsNull("LimitCredit")) entityGroup.LimitCredit = StringUtils.StringToDecimal(row["LimitCredit"].ToString());
                    if (!row.IsNull("LimitDays")) entityGroup.LimitDays = Convert.ToInt32(row["LimitDays"].ToString());
                    if (!row.IsNull("Discount")) entityGroup.Discount = StringUtils.StringToDecimal(row["Discount"].ToString());

                    entityGroups.Add(entityGroup);
                }


                return entityGroups;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes by the entity's Id alone. There is no try here, so a null entity throws instead
        /// of returning false.
        /// </summary>
        public bool Delete(EntityGroups Entity)
        {
            return Delete(Entity.Id);
        }

        /// <summary>
        /// Returns true whenever the command runs without an exception, even when no row had that
        /// Id, because the affected row count is not read.
        /// </summary>
        public bool Delete(int id)
        {
            DbParameter[] parametres = new DbParameter[1];
            string deleteString = "DELETE from EntityGroups WHERE Id = @p_id;";
            try
            {
                parametres[0] = _currentDb.CreateParameter("@p_id", id);
                _currentDb.ExecuteCommand(deleteString, parametres);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// When isNew is true, an INSERT writes the Id as given. Otherwise an UPDATE finds the row
        /// by Id and changes the other nine columns. Both statements take the same ten parameters,
        /// so the array is built after the choice is made. An UPDATE that matches no row still
        /// returns true.
        /// </summary>
        public bool Save(EntityGroups Entity, bool isNew)
        {
            try
            {
                string sqlString = "";
                if (isNew)
                {
                    sqlString = @"INSERT INTO EntityGroups (Id, Description, DefaultPaymentMode, DefaultPaymentType, PriceLine, AlertCredit, LimitCreditType 
                    , LimitCredit, LimitDays, Discount) values(@p_id, @p_description, @p_defaultPaymentMode, @p_defaultPaymentType, @p_priceLine, @p_alertCredit, @p_limitCreditType 
                    , @p_limitCredit, @p_limitDays, @p_discount);";
                }
                else
                {
                    sqlString = @"UPDATE EntityGroups 
                    SET        Description = @p_description, DefaultPaymentMode = @p_defaultPaymentMode, DefaultPaymentType = @p_defaultPaymentType 
                    , PriceLine = @p_priceLine, AlertCredit = @p_alertCredit, LimitCreditType = @p_limitCreditType, LimitCredit = @p_limitCredit 
                    , LimitDays = @p_limitDays, Discount = @p_discount 
                    WHERE         Id = @p_id;";
                }
                DbParameter[] parametres = new DbParameter[10];
                parametres[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                parametres[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                parametres[2] = _currentDb.CreateParameter("@p_defaultPaymentMode", Entity.DefaultPaymentMode);
                parametres[3] = _currentDb.CreateParameter("@p_defaultPaymentType", Entity.DefaultPaymentType);
                parametres[4] = _currentDb.CreateParameter("@p_priceLine", Entity.PriceLine);
                parametres[5] = _currentDb.CreateParameter("@p_alertCredit", Entity.AlertCredit);
                // The enum is stored as its int value, which matches the cast back to
                // CreditLimitTypes on read.
                parametres[6] = _currentDb.CreateParameter("@p_limitCreditType", (int)Entity.LimitCreditType);
                parametres[7] = _currentDb.CreateParameter("@p_limitCredit", Entity.LimitCredit);
                parametres[8] = _currentDb.CreateParameter("@p_limitDays", Entity.LimitDays);
                parametres[9] = _currentDb.CreateParameter("@p_discount", Entity.Discount);

                _currentDb.ExecuteCommand(sqlString, parametres);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Proposes the highest existing Id plus one. For example, Ids 1, 2 and 7 give 8. An empty
        /// table gives 1, because Max returns NULL and ifnull replaces NULL + 1 with 1. The query
        /// only reads, so no row exists until Save runs with isNew.
        /// </summary>
        public int GetNextFreeEntityGroupId()
        {
            try
            {
                int nextFreeId;
                // If the counter text does not parse, TryParse sets nextFreeId to 0 and that 0 is
                // returned.
                int.TryParse(_currentDb.GetDataRow("Select ifnull( Max(Id) + 1,1) as Counter From EntityGroups")[0].ToString(), out nextFreeId);

                return nextFreeId;
            }
            catch (Exception ex)
            {
                // Errors here are logged and then thrown again, so callers get an exception
                // instead of a fallback value.
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
