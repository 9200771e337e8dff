/*
 * Reads and writes rows of the AccountType table (Id, Description) through one DbUniversal
 * context, which is fixed when the provider is constructed. Get by string key converts the key and
 * delegates to Get by int. Save and Delete write the AccountType row first, then on MySQL pass the
 * same entity to ExtendableObjectDataProvider on the same context. Helper queries compute the next
 * free id, check whether BusinessAccounts rows use a type, and test a description for
 * case-insensitive uniqueness. Error handling differs by method: Get(int), Save and Delete log and
 * rethrow, while the helpers and Get(string) return default values instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace RalnoRa.Data
{
    public class AccountTypeProvider : IEntityProvider<RalnoRa.Entities.AccountTypeBE>, IEntityProvider<RalnoRa.Entities.AccountTypeBE, string>
    {
        /// <summary>
        /// Shared by every query in the class, and handed to the ExtendableObjectDataProvider that
        /// Save and Delete create.
        /// </summary>
        private DbUniversal _currentDb;
        public AccountTypeProvider()
        {
            // Captures whatever Db.CurrentDatabase refers to at construction; later reassignment
            // of that property does not affect this instance.
            this._currentDb = Db.CurrentDatabase;
        }
        public AccountTypeProvider(DbUniversal context)
        {
            this._currentDb = context;
        }
        /// <summary>
        /// A key like "5" becomes 5 and goes to Get(int). A key like "abc", or a rethrown database
        /// error, is logged and yields an empty AccountTypeBE. A missing row still yields null,
        /// passed through from Get(int).
        /// </summary>
        public RalnoRa.Entities.AccountTypeBE Get(string KeyId)
        {
            try
            {
                return Get(Convert.ToInt32(KeyId));
            }
            catch (Exception ex1)
            {
                Utils.Log.Write(ex1);
                return new Entities.AccountTypeBE();
            }
        }
        /// <summary>
        /// Returns null when no row matches. Only Description is selected; Id is copied from the
        /// argument rather than read back.
        /// </summary>
        public RalnoRa.Entities.AccountTypeBE Get(int Id)
        {
            RalnoRa.Entities.AccountTypeBE currentAccountType = new RalnoRa.Entities.AccountTypeBE();
            DataRow currentRow;


            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string msql = "select Description from AccountType " +
                    "  Where " +
                    "           Id = @p_id;";

            try
            {

                parameters[0] = _currentDb.CreateParameter("@p_id", Id);
                currentRow = _currentDb.GetDataRow(msql, parameters);
                if (currentRow != null)
                {
                    currentAccountType.Id = Id;
                    currentAccountType.Description = currentRow[0].ToString();

                    return currentAccountType;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex1)
            {
                Utils.Log.Write(ex1);
                throw ex1;
            }

        }
        /// <summary>
        /// No try/catch here, so query or conversion errors reach the caller. When the table has no
        /// rows, the result is an empty list, not null.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.AccountTypeBE> GetAll()
        {
            DataTable currentTable = new DataTable();
            string msql = "select Id,Description from AccountType;";

            currentTable = _currentDb.GetDataTable(msql);
            List<RalnoRa.Entities.AccountTypeBE> currentAccountTypes = new List<RalnoRa.Entities.AccountTypeBE>();
            if (currentTable.Rows.Count > 0)
            {
                RalnoRa.Entities.AccountTypeBE currentAccountType;
                for (int i = 0; i < currentTable.Rows.Count; i++)
                {
                    currentAccountType = new RalnoRa.Entities.AccountTypeBE();
                    // Id goes through its string form before parsing, so a value that does not
                    // format as an integer makes Convert.ToInt32 throw.
                    currentAccountType.Id = Convert.ToInt32(currentTable.Rows[i]["Id"].ToString());
                    currentAccountType.Description = currentTable.Rows[i]["Description"].ToString();
                    currentAccountTypes.Add(currentAccountType);
                }
            }

            return currentAccountTypes;

        }
        /// <summary>
        /// Only Entity.Id selects the row. The method returns true whenever no exception occurs,
        /// even if no row matched.
        /// </summary>
        public bool Delete(RalnoRa.Entities.AccountTypeBE Entity)
        {
            System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
            string msql = "Delete from AccountType " +
                     "   Where " +
                     "          Id = @p_id;";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand(msql, parameters);
                // Extra extended data is removed only on MySQL; other database types delete
                // only the AccountType row.
                if (_currentDb.DbType == (int)Utils.IniFile.DatabaseType.MySQL)
                {
                    Data.Providers.ExtendableObjectDataProvider<Entities.AccountTypeBE> extendableObjectDataProvider = new Data.Providers.ExtendableObjectDataProvider<Entities.AccountTypeBE>(_currentDb);
                    extendableObjectDataProvider.Delete(Entity);
                }
                return true;
            }
            catch (Exception ex1)
            {
                Utils.Log.Write(ex1);
                throw ex1;
            }
        }
        /// <summary>
        /// isNew picks insert or update. Insert needs the caller to have set Id already, for
        /// example from GetNextFreeAccountTypeId. An update that matches no row still returns true.
        /// </summary>
        public bool Save(RalnoRa.Entities.AccountTypeBE Entity, bool isNew)
        {
            try
            {
                System.Data.Common.DbParameter[] parameters;
                string msql;
                if (isNew == true)
                {
                    parameters = new System.Data.Common.DbParameter[2];
                    msql = "insert into AccountType (Id,Description) " +
                                         "values(@p_id, @p_description)";
                    parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    _currentDb.ExecuteCommand(msql, parameters);



                }
                else
                {
                    parameters = new System.Data.Common.DbParameter[2];
                    msql = "update AccountType " +
                               "  set " +
                               "       Description = @p_description " +
                               "    Where " +
                               "        Id = @p_id;";
                    parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);

                    parameters[1] = _currentDb.CreateParameter("@p_description", Entity.Description);
                    _currentDb.ExecuteCommand(msql, parameters);

                }
                // On MySQL the extended data is saved after the AccountType row is written,
                // for both insert and update.
                if (_currentDb.DbType == (int)Utils.IniFile.DatabaseType.MySQL)
                {
                    Data.Providers.ExtendableObjectDataProvider<Entities.AccountTypeBE> extendableObjectDataProvider = new Data.Providers.ExtendableObjectDataProvider<Entities.AccountTypeBE>(_currentDb);
                    extendableObjectDataProvider.Save(Entity, false);
                }
                return true;
            }
            catch (Exception ex1)
            {
                Utils.Log.Write(ex1);
                throw ex1;
            }
        }
        /// <summary>
        /// ifnull turns the NULL maximum of an empty table into 1. With ids 1, 2 and 7, the result
        /// is 8, so gaps are not reused. Returns 0 when no row comes back or the query fails.
        /// </summary>
        public int GetNextFreeAccountTypeId()
        {
            DataRow activityRow;
            string msql = "Select ifnull( Max(Id) + 1,1) From AccountType";
            try
            {
                activityRow = _currentDb.GetDataRow(msql);
                if (activityRow != null)
                {
                    return Convert.ToInt32(activityRow[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex1)
            {
                Utils.Log.Write(ex1);
                return 0;
            }

        }
        /// <summary>
        /// Counts BusinessAccounts rows whose Type equals p, which is sent as a string: p = 3 is
        /// compared against "3". Any error, including an empty result, gives false without logging.
        /// </summary>
        public bool HasDocumentsAccount(int p)
        {
            try
            {
                System.Data.Common.DbParameter[] parameters = new System.Data.Common.DbParameter[1];
                string msql = "select Count(Id) from ( " +
                       "	select Id from BusinessAccounts where Type = @p_type )  as tab ;";
                parameters[0] = _currentDb.CreateParameter("@p_type", p.ToString());
                // Column 0 is the count. A count of 4 converts to 4 and returns true.
                int result = Convert.ToInt32(_currentDb.GetDataRow(msql, parameters)[0].ToString());
                if (result != 0)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when no stored description equals the argument after ToLower. For
        /// example, "Savings" against a stored "SAVINGS" gives false. Whitespace is compared as is.
        /// Because every row is checked, an entity being updated matches its own current
        /// description. A null argument throws inside the try and also gives false.
        /// </summary>
        public bool DescriptionValidation(string description)
        {
            try
            {
                string msql = "select Description from AccountType;";

                System.Data.DataTable currentTable = new DataTable();
                currentTable = _currentDb.GetDataTable(msql);
                for (int i = 0; i < currentTable.Rows.Count; i++)
                {
                    // The comparison runs in memory over all rows, so the cost grows with the size
                    // of the table.
                    if (description.ToLower() == currentTable.Rows[i]["Description"].ToString().ToLower())
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }
    }
}
