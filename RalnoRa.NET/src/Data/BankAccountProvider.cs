/*
 * Reads and writes bank account rows in the BankAccounts table through one DbUniversal handle,
 * copying each row column by column onto a BankAccount entity. A constructor sets the handle once,
 * to either the default database or one passed in, and every query, insert, update and delete then
 * runs on it. Reads return null or an empty list when nothing matches. A NULL column leaves the
 * matching property as a freshly constructed BankAccount has it. Inserts take the Id from the
 * entity, so the caller supplies it, for example from GetNextSugestedBankAccountId. Failures are
 * logged and rethrown, except in that id lookup, which returns 0 instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// BankAccountProvider class.
    /// </summary>
    public class BankAccountProvider
    {
        /// <summary>
        /// Used by every method.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Constructor that connects to default database.
        /// </summary>
        public BankAccountProvider()
        {
            // The parameterless constructor binds to whatever Db.CurrentDatabase holds at
            // construction time. Later changes to that property do not affect an existing
            // provider, because the handle is copied into the field once.
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Constructor that connects to specified database.
        /// </summary>
        /// <param name="db">Database</param>
        public BankAccountProvider(DbUniversal db)
        {
            // The given handle is stored without a null check. A null here only shows up as an
            // exception on the first method that calls into _currentDb.
            _currentDb = db;
        }

        /// <summary>
        /// Gets a BankAccount.
        /// </summary>
        /// <param name="entityKeyId">EntityKeyId</param>
        /// <param name="type">BankAccountType</param>
        /// <returns>BankAccount</returns>
        public BankAccount Get(string entityKeyId, BankAccountType type)
        {
            // EntityKeyId and BankAccountType are left out of the column list because both are
            // already known from the WHERE clause. The code below copies them onto the entity from
            // the arguments instead of from the row.
            const string commandText = "SELECT " +
                                        " Id, Description, Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder " +
                                        " FROM BankAccounts WHERE EntityKeyId = @p_entityKeyId and BankAccountType = @p_type;";

            // The try also covers parameter creation. A failure while building parameters is
            // therefore logged and rethrown like a query failure.
            try
            {
                DbParameter[] dbParameters = new DbParameter[2];
                dbParameters[0] = _currentDb.CreateParameter("@p_entityKeyId", entityKeyId);
                // The enum is stored as its underlying integer. The reading methods turn that
                // integer back into BankAccountType with a plain cast.
                dbParameters[1] = _currentDb.CreateParameter("@p_type", (int)type);

                // Query the row
                DataRow row = _currentDb.GetDataRow(commandText, dbParameters);
                // A null row means no account matched this entity key and type, and the method
                // then returns null rather than throwing.
                if (row != null)
                {
                    BankAccount entity = new BankAccount();

                    // These two values come from the arguments, not the row, since the query does
                    // not select them.
                    entity.EntityKeyId = entityKeyId;
                    entity.BankAccountType = type;

                    // Id is parsed from the column's text form. For example, a stored 42 becomes
                    // "42" and then 42. A value that is not an integer throws a FormatException,
                    // which the catch logs and rethrows.
                    if (!row.IsNull("Id")) { entity.Id = Convert.ToInt32(row["Id"].ToString()); }
                    if (!row.IsNull("Description")) { entity.Description = row["Description"].ToString(); }
                    if (!row.IsNull("Country")) { entity.Country = row["Country"].ToString(); }
                    if (!row.IsNull("CABank")) { entity.CABank = row["CABank"].ToString(); }
                    if (!row.IsNull("CAAgency")) { entity.CAAgency = row["CAAgency"].ToString(); }
                    if (!row.IsNull("CASimpleAccount")) { entity.CASimpleAccount = row["CASimpleAccount"].ToString(); }
                    if (!row.IsNull("CheckDigit")) { entity.CheckDigit = row["CheckDigit"].ToString(); }
                    if (!row.IsNull("Iban")) { entity.IBAN = row["Iban"].ToString(); }
                    if (!row.IsNull("BankName")) { entity.BankName = row["BankName"].ToString(); }
                    if (!row.IsNull("SwiftCode")) { entity.SwiftCode = row["SwiftCode"].ToString(); }
                    // Every string column is guarded by IsNull. This is needed because a DBNull
                    // value would otherwise turn into an empty string through ToString instead of
                    // leaving the property untouched.
                    if (!row.IsNull("Password")) { entity.Password = row["Password"].ToString(); }
                    // Convert.ToBoolean works on the raw column value. An integer column gives
                    // true for any nonzero value, such as 1, and false for 0, while a string
                    // column must read "True" or "False".
                    if (!row.IsNull("RemittanceAccount")) { entity.RemittanceAccount = Convert.ToBoolean(row["RemittanceAccount"]); }
                    // Suffix, SuffixStandard58 and LocalInstrumentCode go through the same
                    // string-to-integer parse as Id. An empty or non-numeric text value therefore
                    // throws instead of becoming zero.
                    if (!row.IsNull("Suffix")) { entity.Suffix = Convert.ToInt32(row["Suffix"].ToString()); }
                    if (!row.IsNull("SuffixStandard58")) { entity.SuffixStandard58 = Convert.ToInt32(row["SuffixStandard58"].ToString()); }
                    if (!row.IsNull("DefaultPayments")) { entity.DefaultPayments= Convert.ToBoolean(row["DefaultPayments"]); }
                    if (!row.IsNull("LocalInstrumentCode")) { entity.LocalInstrumentCode = Convert.ToInt32(row["LocalInstrumentCode"].ToString()); }
                    if (!row.IsNull("Holder")) { entity.Holder = row["Holder"].ToString(); }

                    return entity;
                }

                return null;
            }
            catch (Exception ex)
            {
                // The exception is written to the log before it leaves the method, so callers
                // receive it already logged.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get a BankAccount by Id.
        /// </summary>
        /// <param name="id">BankAccount Id</param>
        /// <returns>BankAccount</returns>
        public BankAccount Get(int id)
        {
            // Looking up by Id selects every column, including BankAccountType and EntityKeyId,
            // because nothing about the account is known beforehand.
            const string commandText = "SELECT Id, BankAccountType, EntityKeyId, Description, " +
                                        "Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder " +
                                        "FROM BankAccounts WHERE Id = @p_id";

            // The parameter is created before the try block. An error while creating it is not
            // logged by this method.
            DbParameter[] dbParameters = new DbParameter[1];
            dbParameters[0] = _currentDb.CreateParameter("@p_id", id);

            try
            {
                // Query the row
                DataRow row = _currentDb.GetDataRow(commandText, dbParameters);
                if (row != null)
                {
                    BankAccount entity = new BankAccount();

                    if (!row.IsNull("Id")) { entity.Id = Convert.ToInt32(row["Id"].ToString()); }
                    // The cast from int to BankAccountType does not check that the number is a
                    // declared member. An unknown stored number becomes an unnamed enum value
                    // rather than an error.
                    if (!row.IsNull("BankAccountType")) { entity.BankAccountType = (BankAccountType)Convert.ToInt32(row["BankAccountType"].ToString()); }
                    if (!row.IsNull("EntityKeyId")) { entity.EntityKeyId = row["EntityKeyId"].ToString(); }
                    if (!row.IsNull("Description")) { entity.Description = row["Description"].ToString(); }
                    if (!row.IsNull("Country")) { entity.Country = row["Country"].ToString(); }
                    if (!row.IsNull("CABank")) { entity.CABank = row["CABank"].ToString(); }
                    if (!row.IsNull("CAAgency")) { entity.CAAgency = row["CAAgency"].ToString(); }
                    if (!row.IsNull("CASimpleAccount")) { entity.CASimpleAccount = row["CASimpleAccount"].ToString(); }
                    if (!row.IsNull("CheckDigit")) { entity.CheckDigit = row["CheckDigit"].ToString(); }
                    if (!row.IsNull("Iban")) { entity.IBAN = row["Iban"].ToString(); }
                    if (!row.IsNull("BankName")) { entity.BankName = row["BankName"].ToString(); }
                    if (!row.IsNull("SwiftCode")) { entity.SwiftCode = row["SwiftCode"].ToString(); }
                    if (!row.IsNull("Password")) { entity.Password = row["Password"].ToString(); }
                    if (!row.IsNull("RemittanceAccount")) { entity.RemittanceAccount = Convert.ToBoolean(row["RemittanceAccount"]); }
                    if (!row.IsNull("Suffix")) { entity.Suffix = Convert.ToInt32(row["Suffix"].ToString()); }
                    if (!row.IsNull("SuffixStandard58")) { entity.SuffixStandard58 = Convert.ToInt32(row["SuffixStandard58"].ToString()); }
                    if (!row.IsNull("DefaultPayments")) { entity.DefaultPayments = Convert.ToBoolean(row["DefaultPayments"]); }
                    if (!row.IsNull("LocalInstrumentCode")) { entity.LocalInstrumentCode = Convert.ToInt32(row["LocalInstrumentCode"].ToString()); }
                    if (!row.IsNull("Holder")) { entity.Holder = row["Holder"].ToString(); }

                    return entity;
                }

                // null is the only signal that no account has this Id. Callers must test for it
                // before using the result.
                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get all BankAccount.
        /// </summary>
        /// <returns>List of BankAccount</returns>
        public List<BankAccount> GetAll()
        {
            // The list is created before the query. An empty table therefore yields an empty list,
            // never null.
            List<BankAccount> listEntities = new List<BankAccount>();

            // There is no WHERE clause, so every bank account of every entity and type is loaded
            // into memory at once.
            const string commandText = "SELECT " +
                                        " Id, BankAccountType, EntityKeyId, Description, Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder " +
                                        " FROM BankAccounts;";

            try
            {
                // Query the database
                DataTable table = _currentDb.GetDataTable(commandText);

                // Loop rows
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Columns are read by name, so their order in the SELECT does not matter for
                    // the mapping below.
                    DataRow row = table.Rows[i];

                    BankAccount entity = new BankAccount();

                    if (!row.IsNull("Id")) { entity.Id = Convert.ToInt32(row["Id"].ToString()); }
                    // Unlike the filtered overloads, this one reads type and entity key from each
                    // row, because rows of any type and owner can appear.
                    if (!row.IsNull("BankAccountType")) { entity.BankAccountType = (BankAccountType)Convert.ToInt32(row["BankAccountType"].ToString()); }
                    if (!row.IsNull("EntityKeyId")) { entity.EntityKeyId = row["EntityKeyId"].ToString(); }
                    if (!row.IsNull("Description")) { entity.Description = row["Description"].ToString(); }
                    if (!row.IsNull("Country")) { entity.Country = row["Country"].ToString(); }
                    if (!row.IsNull("CABank")) { entity.CABank = row["CABank"].ToString(); }
                    if (!row.IsNull("CAAgency")) { entity.CAAgency = row["CAAgency"].ToString(); }
                    if (!row.IsNull("CASimpleAccount")) { entity.CASimpleAccount = row["CASimpleAccount"].ToString(); }
                    if (!row.IsNull("CheckDigit")) { entity.CheckDigit = row["CheckDigit"].ToString(); }
                    if (!row.IsNull("Iban")) { entity.IBAN = row["Iban"].ToString(); }
                    if (!row.IsNull("BankName")) { entity.BankName = row["BankName"].ToString(); }
                    if (!row.IsNull("SwiftCode")) { entity.SwiftCode = row["SwiftCode"].ToString(); }
                    if (!row.IsNull("Password")) { entity.Password = row["Password"].ToString(); }
                    if (!row.IsNull("RemittanceAccount")) { entity.RemittanceAccount = Convert.ToBoolean(row["RemittanceAccount"]); }
                    if (!row.IsNull("Suffix")) { entity.Suffix = Convert.ToInt32(row["Suffix"].ToString()); }
                    if (!row.IsNull("SuffixStandard58")) { entity.SuffixStandard58 = Convert.ToInt32(row["SuffixStandard58"].ToString()); }
                    if (!row.IsNull("DefaultPayments")) { entity.DefaultPayments = Convert.ToBoolean(row["DefaultPayments"]); }
                    if (!row.IsNull("LocalInstrumentCode")) { entity.LocalInstrumentCode = Convert.ToInt32(row["LocalInstrumentCode"].ToString()); }
                    if (!row.IsNull("Holder")) { entity.Holder = row["Holder"].ToString(); }

                    // Entities are added in the order the table returns rows. The query has no
                    // ORDER BY, so that order is whatever the database returns.
                    listEntities.Add(entity);
                }

                return listEntities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get a list of all bankaccounts for a given entity and type.
        /// </summary>
        /// <param name="entityKeyId">EntityKeyId</param>
        /// <param name="type">BankAccountType</param>
        /// <returns></returns>
        public List<BankAccount> GetAll(string entityKeyId, BankAccountType type)
        {
            // If no rows match, the loop body never runs and this empty list is returned.
            List<BankAccount> listEntities = new List<BankAccount>();
            // The array is allocated outside the try but filled inside it, so a failure while
            // creating parameters is still logged.
            DbParameter[] dbParameters = new DbParameter[2];

            // This is the same column list and filter as the single-row Get for an entity and
            // type. Here every matching row is returned instead of one.
            const string commandText = "SELECT " +
                                        " Id, Description, Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder " +
                                        " FROM BankAccounts WHERE EntityKeyId = @p_entityKeyId and BankAccountType = @p_type;";

            try
            {
                dbParameters[0] = _currentDb.CreateParameter("@p_entityKeyId", entityKeyId);
                dbParameters[1] = _currentDb.CreateParameter("@p_type", (int)type);
                
                // Query the database
                DataTable table = _currentDb.GetDataTable(commandText, dbParameters);

                // Loop rows
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];

                    BankAccount entity = new BankAccount();

                    // Every returned entity gets the argument values for key and type, because the
                    // query does not return those two columns.
                    entity.EntityKeyId = entityKeyId;
                    entity.BankAccountType = type;

                    if (!row.IsNull("Id")) { entity.Id = Convert.ToInt32(row["Id"].ToString()); }
                    if (!row.IsNull("Description")) { entity.Description = row["Description"].ToString(); }
                    if (!row.IsNull("Country")) { entity.Country = row["Country"].ToString(); }
                    if (!row.IsNull("CABank")) { entity.CABank = row["CABank"].ToString(); }
                    if (!row.IsNull("CAAgency")) { entity.CAAgency = row["CAAgency"].ToString(); }
                    if (!row.IsNull("CASimpleAccount")) { entity.CASimpleAccount = row["CASimpleAccount"].ToString(); }
                    if (!row.IsNull("CheckDigit")) { entity.CheckDigit = row["CheckDigit"].ToString(); }
                    if (!row.IsNull("Iban")) { entity.IBAN = row["Iban"].ToString(); }
                    if (!row.IsNull("BankName")) { entity.BankName = row["BankName"].ToString(); }
                    if (!row.IsNull("SwiftCode")) { entity.SwiftCode = row["SwiftCode"].ToString(); }
                    if (!row.IsNull("Password")) { entity.Password = row["Password"].ToString(); }
                    if (!row.IsNull("RemittanceAccount")) { entity.RemittanceAccount = Convert.ToBoolean(row["RemittanceAccount"]); }
                    if (!row.IsNull("Suffix")) { entity.Suffix = Convert.ToInt32(row["Suffix"].ToString()); }
                    if (!row.IsNull("SuffixStandard58")) { entity.SuffixStandard58 = Convert.ToInt32(row["SuffixStandard58"].ToString()); }
                    if (!row.IsNull("DefaultPayments")) { entity.DefaultPayments = Convert.ToBoolean(row["DefaultPayments"]); }
                    if (!row.IsNull("LocalInstrumentCode")) { entity.LocalInstrumentCode = Convert.ToInt32(row["LocalInstrumentCode"].ToString()); }
                    if (!row.IsNull("Holder")) { entity.Holder = row["Holder"].ToString(); }

                    // Each row produces a new BankAccount instance, so the list items share no
                    // state.
                    listEntities.Add(entity);
                }

                return listEntities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Get a list of all bankaccounts for a given type.
        /// </summary>
        /// <param name="type">BankAccountType</param>
        /// <returns></returns>
        public List<BankAccount> GetAll(BankAccountType type)
        {
            List<BankAccount> listEntities = new List<BankAccount>();
            DbParameter[] dbParameters = new DbParameter[1];

            // Only the type is filtered here, so EntityKeyId is selected and read per row. The
            // different column order is harmless because reading is by column name.
            const string commandText = "SELECT Id, Description, EntityKeyId, Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder " +
                                        " FROM BankAccounts WHERE BankAccountType = @p_type;";

            try
            {
                // The type is passed as its integer value, matching how Save writes
                // BankAccountType.
                dbParameters[0] = _currentDb.CreateParameter("@p_type", (int)type);

                // Query the database
                DataTable table = _currentDb.GetDataTable(commandText, dbParameters);

                // Loop rows
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];

                    BankAccount entity = new BankAccount();

                    // The type comes from the argument, since every returned row matched it in the
                    // WHERE clause.
                    entity.BankAccountType = type;
                    if (!row.IsNull("Id")) { entity.Id = Convert.ToInt32(row["Id"].ToString()); }
                    if (!row.IsNull("Description")) { entity.Description = row["Description"].ToString(); }
                    if (!row.IsNull("EntityKeyId")) { entity.EntityKeyId = row["EntityKeyId"].ToString(); }
                    if (!row.IsNull("Country")) { entity.Country = row["Country"].ToString(); }
                    if (!row.IsNull("CABank")) { entity.CABank = row["CABank"].ToString(); }
                    if (!row.IsNull("CAAgency")) { entity.CAAgency = row["CAAgency"].ToString(); }
                    if (!row.IsNull("CASimpleAccount")) { entity.CASimpleAccount = row["CASimpleAccount"].ToString(); }
                    if (!row.IsNull("CheckDigit")) { entity.CheckDigit = row["CheckDigit"].ToString(); }
                    if (!row.IsNull("Iban")) { entity.IBAN = row["Iban"].ToString(); }
                    if (!row.IsNull("BankName")) { entity.BankName = row["BankName"].ToString(); }
                    if (!row.IsNull("SwiftCode")) { entity.SwiftCode = row["SwiftCode"].ToString(); }
                    if (!row.IsNull("Password")) { entity.Password = row["Password"].ToString(); }
                    if (!row.IsNull("RemittanceAccount")) { entity.RemittanceAccount = Convert.ToBoolean(row["RemittanceAccount"]); }
                    if (!row.IsNull("Suffix")) { entity.Suffix = Convert.ToInt32(row["Suffix"].ToString()); }
                    if (!row.IsNull("SuffixStandard58")) { entity.SuffixStandard58 = Convert.ToInt32(row["SuffixStandard58"].ToString()); }
                    if (!row.IsNull("DefaultPayments")) { entity.DefaultPayments = Convert.ToBoolean(row["DefaultPayments"]); }
                    if (!row.IsNull("LocalInstrumentCode")) { entity.LocalInstrumentCode = Convert.ToInt32(row["LocalInstrumentCode"].ToString()); }
                    if (!row.IsNull("Holder")) { entity.Holder = row["Holder"].ToString(); }

                    listEntities.Add(entity);
                }

                // The result may mix accounts of many entities, each carrying its own EntityKeyId
                // from the row.
                return listEntities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Delete a BankAccount.
        /// </summary>
        /// <param name="Entity">BankAccount</param>
        /// <returns></returns>
        public bool Delete(BankAccount Entity)
        {
            // A single parameter is shared by both DELETE statements below.
            DbParameter[] dbParameters = new DbParameter[1];

            // The command text holds two statements. The first removes the account row, and the
            // second removes customerdirectdebit rows whose EntityBankAccountId refers to the same
            // id. The line break and spaces between them are only whitespace.
            const string commandText = "DELETE FROM BankAccounts WHERE Id = @p_id;\r\n" +
                                                    "                  DELETE FROM customerdirectdebit WHERE EntityBankAccountId = @p_id;";
            try
            {
                // A null Entity fails here with a NullReferenceException, which is logged and
                // rethrown like a database error.
                dbParameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand(commandText, dbParameters);
                // The number of affected rows is not examined. An Id that matches nothing still
                // returns true, so true only means that no exception occurred.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Save BankAccount
        /// </summary>
        /// <param name="Entity">BankAccount</param>
        /// <param name="isNew">Is entity new ?</param>
        /// <returns>True if success.</returns>
        public bool Save(BankAccount Entity, bool isNew)
        {
            // result is assigned in both branches, and the catch always rethrows. Reaching the
            // final return therefore guarantees it has a value.
            bool result;

            try
            {
                // isNew picks between INSERT and UPDATE. The caller must know whether the row
                // exists, because an INSERT with an existing Id goes to the database as is, and an
                // UPDATE with an unknown Id changes nothing.
                if (isNew)
                {
                    // The insert binds every column, including Id, BankAccountType and
                    // EntityKeyId. Holder is the only value mapped from null to an empty string,
                    // while other null strings are passed on as they are.
                    DbParameter[] dbParameters = {
                                                _currentDb.CreateParameter("@p_id", Entity.Id),
                                                _currentDb.CreateParameter("@p_bankAccountType", (int)Entity.BankAccountType), 
                                                _currentDb.CreateParameter("@p_entityKeyId", Entity.EntityKeyId),
                                                _currentDb.CreateParameter("@p_description", Entity.Description),
                                                _currentDb.CreateParameter("@p_country", Entity.Country),
                                                _currentDb.CreateParameter("@p_cABank", Entity.CABank),
                                                _currentDb.CreateParameter("@p_cAAgency", Entity.CAAgency),
                                                _currentDb.CreateParameter("@p_cASimpleAccount", Entity.CASimpleAccount),                                                
                                                _currentDb.CreateParameter("@p_checkDigit", Entity.CheckDigit),
                                                _currentDb.CreateParameter("@p_iban", Entity.IBAN),
                                                _currentDb.CreateParameter("@p_bankName", Entity.BankName),
                                                _currentDb.CreateParameter("@p_swiftCode", Entity.SwiftCode),
                                                _currentDb.CreateParameter("@p_password", Entity.Password),
                                                _currentDb.CreateParameter("@p_remittanceAccount", Entity.RemittanceAccount),
                                                _currentDb.CreateParameter("@p_suffix", Entity.Suffix),
                                                _currentDb.CreateParameter("@p_suffixStandard58", Entity.SuffixStandard58),
                                                _currentDb.CreateParameter("@p_defaultPayments", Entity.DefaultPayments),
                                                _currentDb.CreateParameter("@p_localInstrumentCode", Entity.LocalInstrumentCode),
                                                _currentDb.CreateParameter("@p_holder", Entity.Holder??string.Empty) 
                                            };

                    // The column list and the values list follow the same order, and each
                    // placeholder matches a parameter name in the array above.
                    const string commandText = "INSERT INTO BankAccounts " +
                    " (Id, BankAccountType, EntityKeyId, Description, Country, CABank, CAAgency, CASimpleAccount, CheckDigit, Iban, BankName, SwiftCode, Password, RemittanceAccount, Suffix, SuffixStandard58, DefaultPayments, LocalInstrumentCode, Holder) " + 
                    " values(@p_id, @p_bankAccountType, @p_entityKeyId, @p_description, @p_country, @p_cABank, @p_cAAgency, @p_cASimpleAccount, @p_checkDigit, @p_iban, @p_bankName, @p_swiftCode, @p_password, @p_remittanceAccount, @p_suffix, @p_suffixStandard58, @p_defaultPayments, @p_localInstrumentCode, @p_holder);";

                    // The command's return value is not checked. Success is taken to be the
                    // absence of an exception.
                    _currentDb.ExecuteCommand(commandText, dbParameters);
                    result = true;
                }
                else
                {
                    // The update parameters leave out BankAccountType and EntityKeyId. Once
                    // inserted, an account keeps its owner and type through Save, and only the
                    // descriptive and banking fields change.
                    DbParameter[] dbParameters = {
                                                _currentDb.CreateParameter("@p_id", Entity.Id),
                                                _currentDb.CreateParameter("@p_description", Entity.Description),
                                                _currentDb.CreateParameter("@p_country", Entity.Country),
                                                _currentDb.CreateParameter("@p_cABank", Entity.CABank),
                                                _currentDb.CreateParameter("@p_cAAgency", Entity.CAAgency),
                                                _currentDb.CreateParameter("@p_cASimpleAccount", Entity.CASimpleAccount),
                                                _currentDb.CreateParameter("@p_checkDigit", Entity.CheckDigit),
                                                _currentDb.CreateParameter("@p_iban", Entity.IBAN),
                                                _currentDb.CreateParameter("@p_bankName", Entity.BankName),
                                                _currentDb.CreateParameter("@p_swiftCode", Entity.SwiftCode),
                                                _currentDb.CreateParameter("@p_password", Entity.Password),
                                                _currentDb.CreateParameter("@p_remittanceAccount", Entity.RemittanceAccount),
                                                _currentDb.CreateParameter("@p_suffix", Entity.Suffix),
                                                _currentDb.CreateParameter("@p_suffixStandard58", Entity.SuffixStandard58),
                                                _currentDb.CreateParameter("@p_defaultPayments", Entity.DefaultPayments),
                                                _currentDb.CreateParameter("@p_localInstrumentCode", Entity.LocalInstrumentCode),
                                                _currentDb.CreateParameter("@p_holder", Entity.Holder??string.Empty) 
                                            };

                    // Id is used only in the WHERE clause, so an update can never change an
                    // account's key.
                    const string commandText = "UPDATE BankAccounts " + 
                                               "   SET    Description = @p_description, Country = @p_country, CABank = @p_cABank, CAAgency = @p_cAAgency, CASimpleAccount = @p_cASimpleAccount, CheckDigit = @p_checkDigit, Iban = @p_iban, BankName = @p_bankName, SwiftCode = @p_swiftCode, Password = @p_password, RemittanceAccount = @p_remittanceAccount, Suffix = @p_suffix, SuffixStandard58 = @p_suffixStandard58, DefaultPayments = @p_defaultPayments, LocalInstrumentCode = @p_localInstrumentCode, Holder = @p_holder " +
                                               "    WHERE         Id = @p_id;";

                    _currentDb.ExecuteCommand(commandText, dbParameters);
                    result = true;
                }
            }

            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
            // true here means that the INSERT or UPDATE ran without an exception. It says nothing
            // about whether a row was actually changed.
            return result;
        }

        /// <summary>
        /// Get next bank account id.
        /// </summary>
        /// <returns>Next BankAccountId</returns>
        public int GetNextSugestedBankAccountId()
        {
            // ifnull turns the NULL that max returns on an empty table into 0. For example, an
            // empty table gives 0 + 1 = 1, and existing ids 3 and 7 give 7 + 1 = 8. Gaps left by
            // deleted ids are never reused.
            const string commandText = "Select ifnull(max(Id),0) + 1 from BankAccounts;";

            // val only holds the result for the single return below.
            int val;

            try
            {
                // This query runs on _currentDb, so it honours a database passed to the
                // constructor.
                DataRow row = _currentDb.GetDataRow(commandText);

                // row[0] is the one unnamed column the query produces. It is converted through its
                // text form, so a 64-bit count or max such as 8 still becomes the int 8.
                if (row != null)
                    val = Convert.ToInt32(row[0].ToString());
                else
                    val = 0;

                // A normal result is at least 1, so a 0 from this method can only come from the
                // null-row branch or the catch below.
                return val;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Unlike the other methods, an error here is logged and swallowed. Callers must
                // treat a return of 0 as a failure, not as a usable id.
                return 0;
            }
        }

        /// <summary>
        /// Check if an selected bankaccount has bank receipts.
        /// </summary>
        /// <param name="bankAccountId">BankAccount Id</param>
        /// <returns>True if success</returns>
        public bool HasBankReceipts(int bankAccountId)
            {
            // Both parameter creation and the scalar query run inside the try, so any failure is
            // logged before it is rethrown.
            try
            {
                // One parameter serves both sides of the OR in the query.
                DbParameter[] dbParameters = {_currentDb.CreateParameter("@p_bankAccountId", bankAccountId)};
                // A receipt counts if the id appears in either its BankAccount or its
                // EntityBankAccount column. An account referenced from either side therefore
                // reports true.
                const string commandText = "SELECT COUNT(*) from bankreceipt where BankAccount = @p_bankAccountId OR EntityBankAccount = @p_bankAccountId"; 
                // Convert.ToInt32 accepts whatever numeric type the scalar comes back as. A null
                // scalar converts to 0, so only a count of at least 1 returns true.
                return Convert.ToInt32(_currentDb.ExecuteScalarCommand(commandText, dbParameters)) > 0;
            }
            catch (Exception ex)
            {
                // The failure is logged and rethrown, so callers never receive false for a query
                // that did not run.
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
