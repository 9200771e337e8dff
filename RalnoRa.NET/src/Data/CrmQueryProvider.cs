/*
 * Reads and writes rows of the CrmQuery table through a DbUniversal handle, and also runs
 * caller-supplied SQL to list customers. The lookups map each row's numeric Type column onto
 * CrmQuery.QueryType, and any value other than the Customer value counts as Crm.
 * SelectFilteredCustomers is the shared first step of both customer listings: it runs the given
 * SQL and turns any failure into null, which the two public wrappers pass back as null. Failures
 * are handled per method: some log and return false, 0 or a placeholder entity, while GetAll and
 * its two filtered variants let database exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class CrmQueryProvider : IEntityProvider<CrmQuery>, IEntityProvider<CrmQuery, string>
    {
        /// <summary>
        /// Database handle used by every query; a constructor sets it and nothing reassigns it.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Captures Db.CurrentDatabase once at construction, so this instance keeps that handle
        /// even if the shared value is later replaced.
        /// </summary>
        public CrmQueryProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the supplied handle instead of Db.CurrentDatabase for every query this instance
        /// runs.
        /// </summary>
        public CrmQueryProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Converts the key with Convert.ToInt32 and delegates to Get(int): "42" looks up Id 42,
        /// and a null string becomes 0. Non-numeric text throws FormatException here, outside
        /// Get(int)'s try block, so it reaches the caller unlogged.
        /// </summary>
        public CrmQuery Get(string KeyId)
        {
            return Get(Convert.ToInt32(KeyId));
        }

        /// <summary>
        /// Returns the row with this Id as a CrmQuery, or null when GetDataRow finds none. On any
        /// exception it logs and still returns the entity, so a caller can get a non-null object
        /// whose fields are defaults or only partly filled.
        /// </summary>
        public CrmQuery Get(int Id)
        {
            CrmQuery     entity = new CrmQuery();
            System.Data.DataRow rw;
            var       parameters = new DbParameter[1];
            // Id is not selected because the caller already has it. The columns are read by
            // position below, so their order here must stay UserId, Type, Description, Query.
            string    sqlText    = "select UserId,Type,Description, Query from CrmQuery " +
                                   "   Where           Id = @p_id;";
            
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", Id);
                rw = _currentDb.GetDataRow(sqlText, parameters);
        
                if (rw != null)
                {
                    entity.Id       = Id;
                    entity.UserId   = Convert.ToInt32(rw[0].ToString());
                    // Any Type value other than the Customer enum's integer, including unknown
                    // codes, maps to Crm. A null or non-numeric Type makes Convert.ToInt32 throw,
                    // which lands in the catch.
                    if (Convert.ToInt32(rw[1].ToString()) == ((int)CrmQuery.QueryType.Customer))
                    {
                        entity.Type = CrmQuery.QueryType.Customer;
                    }
                    else
                    {
                        entity.Type = CrmQuery.QueryType.Crm;
                    }
                    entity.Description = rw[2].ToString();
                    entity.Query       = rw[3].ToString();
                    return entity;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return entity;
            }
        }

        /// <summary>
        /// Runs the SQL text exactly as given and swallows every exception. A null result therefore
        /// means the query failed or GetDataTable returned null, and callers turn it into their own
        /// null result.
        /// </summary>
        private System.Data.DataTable SelectFilteredCustomers(string sqlQuery)
        {
            System.Data.DataTable dt = null;
            
            try
            {
                dt = _currentDb.GetDataTable(sqlQuery);
            }
            catch (Exception)
            {
            }
            return dt;
        }


        /// <summary>
        /// Builds a KeyId-to-Name map from the rows of the given SQL, which must return columns
        /// named KeyId and Name. It returns null when the query fails, when a column is missing, or
        /// when a KeyId is null or repeated, because Dictionary.Add throws in both cases. A query
        /// with no rows gives an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetFilteredCustomers(string sqlQuery)
        {
            Dictionary<string, string> customerList = new Dictionary<string, string>();
            System.Data.DataTable dt = SelectFilteredCustomers(sqlQuery);

            try
            {
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        System.Data.DataRow rw  = dt.Rows[i];
                        string              key = null;
                        string              val = null;

                        if (!rw.IsNull("KeyId"))
                        {
                            key = rw["KeyId"].ToString();
                        }
                        // A null Name is stored as a null value; the row is not skipped.
                        if (!rw.IsNull("Name"))
                        {
                            val = rw["Name"].ToString();
                        }
                        customerList.Add(key, val);
                    }
                    return customerList;
                }
                return null;
            }
            catch (Exception)
            { 
                return null;
            }
        }


        /// <summary>
        /// Runs the given SQL and returns, in row order, the Entity objects in
        /// GlobalVars.GlobalDictionaryEntities whose key equals each row's KeyId. Rows whose KeyId
        /// is not in that dictionary are skipped without notice, so the list can be shorter than
        /// the result set. A failed query or any exception gives null.
        /// </summary>
        public List<Entity> GetFilteredCustomersList(string sqlQuery)
        {
            List<Entity> customerList = new List<Entity>();
            System.Data.DataTable dt = SelectFilteredCustomers(sqlQuery);

            try
            {
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        System.Data.DataRow rw   = dt.Rows[i];
                        string              key  = null;
                        string              name = null;

                        if (!rw.IsNull("KeyId"))
                        {
                            key = rw["KeyId"].ToString();
                        }
                        if (!rw.IsNull("Name"))
                        {
                            name = rw["Name"].ToString();
                        }

                        // For example, rows with KeyId "A1" and "B2", where only "A1" is a key in
                        // the global dictionary, give a one-element list. A repeated KeyId adds
                        // the same Entity twice.
                        if (GlobalVars.GlobalDictionaryEntities.ContainsKey(key))
                        {
                            customerList.Add(GlobalVars.GlobalDictionaryEntities[key]);
                        }
                    }
                    return customerList;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads every CrmQuery row with no try block, so database errors and a null or non-numeric
        /// Id, UserId or Type reach the caller. An empty table gives an empty list.
        /// </summary>
        public List<CrmQuery> GetAll()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string sqlQuery = "select Id,UserId,Type,Description,Query from CrmQuery;";  

            dt    = _currentDb.GetDataTable(sqlQuery);

            List<CrmQuery> crmQueries = new List<CrmQuery>();
            if (dt.Rows.Count > 0)
            {
                CrmQuery entity;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    entity              = new CrmQuery();
        
                    entity.Id           = Convert.ToInt32(dt.Rows[i]["Id"].ToString());
                    entity.UserId       = Convert.ToInt32(dt.Rows[i]["UserId"].ToString());
                    // Same mapping as Get: anything other than the Customer value becomes Crm.
                    if (Convert.ToInt32(dt.Rows[i]["Type"].ToString()) == ((int)CrmQuery.QueryType.Customer))
                    {
                        entity.Type     = CrmQuery.QueryType.Customer;
                    }
                    else
                    {
                        entity.Type     = CrmQuery.QueryType.Crm;
                    }
                    entity.Description  = dt.Rows[i]["Description"].ToString();
                    entity.Query        = dt.Rows[i]["Query"].ToString();

                    crmQueries.Add(entity);
                }
            }
            return crmQueries;            
        }

        /// <summary>
        /// Returns only rows stored with Type = 0 and sets each one's Type to QueryType.Customer
        /// without reading the column. Like GetAll, it lets exceptions reach the caller and returns
        /// an empty list when nothing matches.
        /// </summary>
        public List<CrmQuery> GetAllCustomerQueries()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string sqlCustomers = "select Id,UserId,Description,Query from CrmQuery "  + 
                                  "      WHERE Type = 0;";

            dt    = _currentDb.GetDataTable(sqlCustomers);
            List<CrmQuery> crmQueries = new List<CrmQuery>();

            if (dt.Rows.Count > 0)
            {
                CrmQuery entity;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    entity             = new CrmQuery();
                    entity.Id          = Convert.ToInt32(dt.Rows[i]["Id"].ToString());
                    entity.UserId      = Convert.ToInt32(dt.Rows[i]["UserId"].ToString());
                    entity.Type        = CrmQuery.QueryType.Customer;
                    entity.Description = dt.Rows[i]["Description"].ToString();
                    entity.Query       = dt.Rows[i]["Query"].ToString();

                    crmQueries.Add(entity);
                }
            }
            return crmQueries;
        }

        /// <summary>
        /// Counterpart of GetAllCustomerQueries for rows with Type = 1; each result's Type is set
        /// to QueryType.Crm.
        /// </summary>
        public List<CrmQuery> GetAllCrmQueries()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string sqlCrm = "select Id,UserId,Description,Query " +
                            "  from CrmQuery "                    + 
                            "      WHERE Type = 1;";

            dt   = _currentDb.GetDataTable(sqlCrm);
            List<CrmQuery> crmQueries = new List<CrmQuery>();
            if (dt.Rows.Count > 0)
            {
                CrmQuery entity;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    entity             = new CrmQuery();
                    entity.Id          = Convert.ToInt32(dt.Rows[i]["Id"].ToString());
                    entity.UserId      = Convert.ToInt32(dt.Rows[i]["UserId"].ToString());
                    entity.Type = CrmQuery.QueryType.Crm;
                    entity.Description = dt.Rows[i]["Description"].ToString();
                    entity.Query       = dt.Rows[i]["Query"].ToString();

                    crmQueries.Add(entity);
                }
            }
            return crmQueries;
        }

        /// <summary>
        /// Deletes by Entity.Id only. Returns true whenever the command runs, even if no row had
        /// that Id, and false after logging any exception, including the one a null Entity causes.
        /// </summary>
        public bool Delete(CrmQuery Entity)
        {
            var parameters = new DbParameter[1];
            string SqlText = "Delete from CrmQuery " +
                             "   Where          Id = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand(SqlText, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// isNew chooses between an insert that writes the caller's Id and an update keyed on
        /// Entity.Id. The insert stores Entity.Id as given, so the caller sets it first, for
        /// example from GetNextFreeCRMQueryId. True means the command ran, not that a row changed;
        /// exceptions are logged and give false.
        /// </summary>
        public bool Save(CrmQuery Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    var           parameters = new DbParameter[5];
                    string        SqlText    = "insert into CrmQuery (Id,UserId,Type,Description,Query) values(" +
                                                "@p_id, @p_userid, @p_type, @p_description, @p_query)";

                    parameters[0] = _currentDb.CreateParameter("@p_id",          Entity.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_userid",      Entity.UserId);
                    parameters[2] = _currentDb.CreateParameter("@p_type",        Entity.Type);
                    parameters[3] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    parameters[4] = _currentDb.CreateParameter("@p_query",       Entity.Query);
                    _currentDb.ExecuteCommand(SqlText, parameters);
                }
                else
                {
                    // An update whose Id is not in the table changes nothing and still returns
                    // true.
                    var parameters = new DbParameter[5];
                    string SqlText = "update CrmQuery " +
                                     "   set        UserId = @p_userid," +
                                     "   Type = @p_type," +
                                     "   Description = @p_description, " +
                                     "    Query = @p_query " +
                                     "Where         Id = @p_id;";

                    parameters[0] = _currentDb.CreateParameter("@p_id",          Entity.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_userid",      Entity.UserId);
                    parameters[2] = _currentDb.CreateParameter("@p_type",        Entity.Type);
                    parameters[3] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    parameters[4] = _currentDb.CreateParameter("@p_query",       Entity.Query);
                    _currentDb.ExecuteCommand(SqlText, parameters);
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
        /// Returns one more than the highest Id, or 1 for an empty table, because Max yields null
        /// there and ifnull substitutes 1. For example, Ids 3 and 7 give 8. It returns 0 when no
        /// row comes back or the query fails, so 0 signals an error rather than a usable Id.
        /// </summary>
        public int GetNextFreeCRMQueryId()
        {
            System.Data.DataRow count;
            // Casting Id to signed makes Max compare numbers, so Ids 9 and 10 give 11 even if the
            // column holds text.
            string sqlQuery = "Select ifnull( Max(cast(Id as signed)) + 1,1) From CrmQuery";

            try
            {
                count = _currentDb.GetDataRow(sqlQuery);
                if (count != null)
                {
                    return Convert.ToInt32(count[0].ToString());
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }
    }
}
