/*
 * Reads and writes rows of the FixedExpensesAndRevenues table, turning each row into a
 * FixedExpensesAndRevenues entity and turning entities back into rows. Every statement runs
 * through the DbUniversal held in _currentDb, which is fixed at construction, so all methods of
 * one instance share one database. The read methods build entities column by column and skip SQL
 * NULLs, so those properties keep whatever the new entity already holds. Save binds all 27 columns
 * as parameters, while Delete binds only Id. On MySQL, Delete and Save also pass the same entity
 * to ExtendableObjectDataProvider. Failures are logged through Log.Write and then become a null,
 * empty, false or 0 result, or are rethrown, depending on the method.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using RalnoRa.Entities;
using System.Data.SqlClient;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves the entity by integer key and, through the string-keyed interface, by a text key that
    /// is converted to an integer before the lookup.
    /// </summary>
    public class FixedExpensesAndRevenuesProvider: IEntityProvider<FixedExpensesAndRevenues>, IEntityProvider<FixedExpensesAndRevenues, string>
    {
        /// <summary>
        /// Database handle used by every query. Only the constructors assign it, so an instance
        /// stays bound to the database it was given.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Captures Db.CurrentDatabase at construction time. A later reassignment of
        /// Db.CurrentDatabase does not reach this instance.
        /// </summary>
        public FixedExpensesAndRevenuesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the supplied context instead of the current database. The context is not checked
        /// here; a null only shows up when a method first uses it, and inside the try blocks that
        /// becomes a logged failure result.
        /// </summary>
        public FixedExpensesAndRevenuesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Converts KeyId with Convert.ToInt32 and passes it to Get(int). A key such as "abc" or
        /// one too large for an int throws during conversion, is logged, and yields a new entity
        /// rather than null. A numeric key with no matching row yields the null that Get(int)
        /// returns. A null key converts to 0, so Id 0 is looked up.
        /// </summary>
        public FixedExpensesAndRevenues Get(string KeyId)
        {
            try
            {
                return Get(Convert.ToInt32(KeyId));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Callers that check only for null cannot tell this fallback from a loaded record.
                // It is a freshly constructed entity, not data read from the table.
                return new FixedExpensesAndRevenues();
            }
        }

        /// <summary>
        /// Loads one row by Id and maps it column by column. Returns null both when no row matches
        /// and when any step throws (the exception is logged), so null alone does not prove the
        /// record is absent.
        /// </summary>
        public FixedExpensesAndRevenues Get(int Id)
        {
            FixedExpensesAndRevenues entity;
            DataRow row;

            // One slot for the single @p_id parameter.
            DbParameter[] paramsDb = new DbParameter[1];

            // Selects the same column names that the mapping below reads. If a column were dropped
            // here, row.IsNull would throw for that name, and the catch would turn the whole
            // lookup into null.
            string sqlCommand = @"select  
                                Id, 
                                BusinessAccountId, 
                                Name, 
                                CreationDate, 
                                PaymentDate,  
                                EntityType, 
                                EntityKeyId, 
                                AccountHeadingId, 
                                AccountCategoryId,
                                BalanceType, 
                                Amount, 
                                CurrencyId,
                                CurrencyRate, 
                                DocReferences, 
                                DocumentTypeId, 
                                DocumentSerieId, 
                                DocumentNumber, 
                                IsPending, 
                                IsPaused, 
                                IsPeriodic, 
                                NextMovementDate, 
                                LastMovementDate, 
                                RecurrenceType, 
                                InitialDate, 
                                FinalDate, 
                                DailyValue, 
                                OnEach


                               from FixedExpensesAndRevenues   
                                Where          
                                Id = @p_id;";

            try
            {
                paramsDb[0] = _currentDb.CreateParameter("@p_id", 	Id);

                // A null row is treated as "not found" and leads to the null return in the else
                // branch.
                row = _currentDb.GetDataRow(sqlCommand, paramsDb);
                if(row != null)
                {
                    entity = new FixedExpensesAndRevenues();
                    // Id is taken from the argument rather than the row, because the WHERE clause
                    // makes the two equal.
                    entity.Id = Id;
                    // Each column is copied only when it is not SQL NULL. Values are turned into
                    // text with ToString and then parsed; Convert.ToInt32 and Convert.ToDateTime
                    // parse that text with the current thread culture, which is also the culture
                    // ToString used to format it.
                    if(!row.IsNull("BusinessAccountId"))
                        entity.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString());
                    // Text columns such as Name, EntityKeyId and DocReferences are copied as their
                    // ToString text without any parsing.
                    if(!row.IsNull("Name"))
                        entity.Name = row["Name"].ToString();
                    if(!row.IsNull("CreationDate"))
                        entity.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                    if(!row.IsNull("PaymentDate"))
                        entity.PaymentDate = Convert.ToDateTime(row["PaymentDate"].ToString());
                    if(!row.IsNull("EntityType"))
                        entity.EntityType = Convert.ToInt32(row["EntityType"].ToString());
                    if(!row.IsNull("EntityKeyId"))
                        entity.EntityKeyId = row["EntityKeyId"].ToString();
                    if(!row.IsNull("AccountHeadingId"))
                        entity.AccountHeadingId = Convert.ToInt32(row["AccountHeadingId"].ToString());
                    if(!row.IsNull("AccountCategoryId"))
                        entity.AccountCategoryId = Convert.ToInt32(row["AccountCategoryId"].ToString());
                    if(!row.IsNull("BalanceType"))
                        entity.BalanceType = Convert.ToInt32(row["BalanceType"].ToString());
                    // Amount and CurrencyRate go through StringUtils.StringToDecimal rather than
                    // Convert, so their text follows that helper's parsing rules.
                    if(!row.IsNull("Amount"))
                        entity.Amount = StringUtils.StringToDecimal(row["Amount"].ToString());
                    if(!row.IsNull("CurrencyId"))
                        entity.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                    if(!row.IsNull("CurrencyRate"))
                        entity.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                    if(!row.IsNull("DocReferences"))
                        entity.DocReferences = row["DocReferences"].ToString();
                    if(!row.IsNull("DocumentTypeId"))
                        entity.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    if(!row.IsNull("DocumentSerieId"))
                        entity.DocumentSerieId = Convert.ToInt32(row["DocumentSerieId"].ToString());
                    if(!row.IsNull("DocumentNumber"))
                        entity.DocumentNumber = Convert.ToInt32(row["DocumentNumber"].ToString());                    
                    // Save stores the three flags as 1 or 0. DbUtil.GetBoolean receives the
                    // database type along with the raw value and turns it back into a bool.
                    if(!row.IsNull("IsPending"))
                        entity.IsPending = DbUtil.GetBoolean(_currentDb.DbType, row["IsPending"]);
                    if(!row.IsNull("IsPaused"))
                        entity.IsPaused = DbUtil.GetBoolean(_currentDb.DbType, row["IsPaused"]);
                    if(!row.IsNull("IsPeriodic"))
                        entity.IsPeriodic = DbUtil.GetBoolean(_currentDb.DbType, row["IsPeriodic"]);
                    if(!row.IsNull("NextMovementDate"))
                        entity.NextMovementDate = Convert.ToDateTime(row["NextMovementDate"].ToString());
                    if(!row.IsNull("LastMovementDate"))
                        entity.LastMovementDate = Convert.ToDateTime(row["LastMovementDate"].ToString());
                    if(!row.IsNull("RecurrenceType"))
                        entity.RecurrenceType = Convert.ToInt32(row["RecurrenceType"].ToString());
                    if(!row.IsNull("InitialDate"))
                        entity.InitialDate = Convert.ToDateTime(row["InitialDate"].ToString());
                    if(!row.IsNull("FinalDate"))
                        entity.FinalDate = Convert.ToDateTime(row["FinalDate"].ToString());
                    if(!row.IsNull("DailyValue"))
                        entity.DailyValue = Convert.ToInt32(row["DailyValue"].ToString());
                    if(!row.IsNull("OnEach"))
                        entity.OnEach = Convert.ToInt32(row["OnEach"].ToString());
                    
                    return entity;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad value in a single column, discards the whole entity
                // and returns null.
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns every row as an entity, sorted by CreationDate, then PaymentDate, then
        /// BalanceType. Rows that tie on all three come back in whatever order the database
        /// chooses. An empty table gives an empty list. Any failure is logged and rethrown, unlike
        /// Get(int), which returns null.
        /// </summary>
        public List<FixedExpensesAndRevenues> GetAll()
        {
            FixedExpensesAndRevenues entity;

            List<FixedExpensesAndRevenues> lstEntity = new List<FixedExpensesAndRevenues>();
            
            DataTable dataTable;

            // Same 27 columns as Get(int) with no WHERE clause, so the result size grows with the
            // whole table.
            string sqlCommand = @"select  Id, BusinessAccountId, Name, CreationDate, PaymentDate,  
                                EntityType, EntityKeyId, AccountHeadingId, AccountCategoryId,
                                BalanceType, Amount, 
                                CurrencyId,
                                CurrencyRate, DocReferences, DocumentTypeId, DocumentSerieId,
                                DocumentNumber, 
                                IsPending, IsPaused, IsPeriodic, NextMovementDate, LastMovementDate,
                                RecurrenceType, InitialDate, FinalDate, DailyValue, OnEach
                                from FixedExpensesAndRevenues
                                Order by CreationDate, PaymentDate, BalanceType;";

            try
            {
                // No parameters are passed because the statement has no placeholders.
                dataTable = _currentDb.GetDataTable(sqlCommand);

                // This check only skips the loop. With zero rows the loop would not run anyway,
                // and the empty list is returned below.
                if(dataTable.Rows.Count > 0)
                {
                    for(int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        DataRow row = dataTable.Rows[i];

                        entity = new FixedExpensesAndRevenues();
                        // Id is read without a NULL check, unlike the other columns. A NULL Id
                        // turns into an empty string, which Convert.ToInt32 rejects with a
                        // FormatException, and that ends the whole call.
                        entity.Id = Convert.ToInt32(dataTable.Rows[i]["Id"].ToString());
                        if(!row.IsNull("BusinessAccountId"))
                            entity.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString());
                        if(!row.IsNull("Name"))
                            entity.Name = row["Name"].ToString();
                        if(!row.IsNull("CreationDate"))
                            entity.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        if(!row.IsNull("PaymentDate"))
                            entity.PaymentDate = Convert.ToDateTime(row["PaymentDate"].ToString());
                        if(!row.IsNull("EntityType"))
                            entity.EntityType = Convert.ToInt32(row["EntityType"].ToString());
                        if(!row.IsNull("EntityKeyId"))
                            entity.EntityKeyId = row["EntityKeyId"].ToString();
                        if(!row.IsNull("AccountHeadingId"))
                            entity.AccountHeadingId = Convert.ToInt32(row["AccountHeadingId"].ToString());
                        if(!row.IsNull("AccountCategoryId"))
                            entity.AccountCategoryId = Convert.ToInt32(row["AccountCategoryId"].ToString());
                        if(!row.IsNull("BalanceType"))
                            entity.BalanceType = Convert.ToInt32(row["BalanceType"].ToString());
                        if(!row.IsNull("Amount"))
                            entity.Amount = StringUtils.StringToDecimal(row["Amount"].ToString());
                        if(!row.IsNull("CurrencyId"))
                            entity.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        if(!row.IsNull("CurrencyRate"))
                            entity.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        if(!row.IsNull("DocReferences"))
                            entity.DocReferences = row["DocReferences"].ToString();
                        if(!row.IsNull("DocumentTypeId"))
                            entity.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        if(!row.IsNull("DocumentSerieId"))
                            entity.DocumentSerieId = Convert.ToInt32(row["DocumentSerieId"].ToString());
                        if(!row.IsNull("DocumentNumber"))
                            entity.DocumentNumber = Convert.ToInt32(row["DocumentNumber"].ToString());
                        if(!row.IsNull("IsPending"))
                            entity.IsPending = DbUtil.GetBoolean(_currentDb.DbType, row["IsPending"]);
                        if(!row.IsNull("IsPaused"))
                            entity.IsPaused = DbUtil.GetBoolean(_currentDb.DbType, row["IsPaused"]);
                        if(!row.IsNull("IsPeriodic"))
                            entity.IsPeriodic = DbUtil.GetBoolean(_currentDb.DbType, row["IsPeriodic"]);
                        if(!row.IsNull("NextMovementDate"))
                            entity.NextMovementDate = Convert.ToDateTime(row["NextMovementDate"].ToString());
                        if(!row.IsNull("LastMovementDate"))
                            entity.LastMovementDate = Convert.ToDateTime(row["LastMovementDate"].ToString());
                        if(!row.IsNull("RecurrenceType"))
                            entity.RecurrenceType = Convert.ToInt32(row["RecurrenceType"].ToString());
                        if(!row.IsNull("InitialDate"))
                            entity.InitialDate = Convert.ToDateTime(row["InitialDate"].ToString());
                        if(!row.IsNull("FinalDate"))
                            entity.FinalDate = Convert.ToDateTime(row["FinalDate"].ToString());
                        if(!row.IsNull("DailyValue"))
                            entity.DailyValue = Convert.ToInt32(row["DailyValue"].ToString());
                        if(!row.IsNull("OnEach"))
                            entity.OnEach = Convert.ToInt32(row["OnEach"].ToString());
                        // An entity is added only after all its columns have mapped, so a failing
                        // row never appears half filled; the exception ends the call instead.
                        lstEntity.Add(entity);
                    }
                }

                return lstEntity;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // throw ex rethrows the same exception object, but its stack trace now starts at
                // this line. The caller receives it after it has already been logged.
                throw ex;
            }
        }
        
        /// <summary>
        /// Removes the row whose Id matches Entity.Id. On MySQL,
        /// ExtendableObjectDataProvider.Delete runs first; if it throws, the row delete never runs
        /// and the method returns false. Returns true whenever no exception occurs, even when no
        /// row had that Id, because the result of ExecuteCommand is not examined.
        /// </summary>
        public bool Delete(FixedExpensesAndRevenues Entity)
        {
            DbParameter[] paramsDb = new DbParameter[1];

            string sqlCommand = @"Delete from FixedExpensesAndRevenues   
                                Where          
                                Id = @p_id;";

            try
            {
                // DbType is compared with the MySQL member of IniFile.DatabaseType cast to int.
                // Every other database type skips this step.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<FixedExpensesAndRevenues> extendableObjectDataProvider = new ExtendableObjectDataProvider<FixedExpensesAndRevenues>(_currentDb);
                    extendableObjectDataProvider.Delete(Entity);
                }
                // Only Id is bound. A null Entity throws here, or in the call above on MySQL, and
                // ends as a logged false.
                paramsDb[0] = _currentDb.CreateParameter("@p_id", 	Entity.Id);

                // This runs only after the MySQL step has finished without throwing, so on MySQL
                // both steps must succeed for the method to return true.
                _currentDb.ExecuteCommand(sqlCommand, paramsDb);

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; callers see only false.
                Log.Write(ex);
                return false;
            }
        }
        
        /// <summary>
        /// Inserts when isNew is true and otherwise updates by Id, then on MySQL hands the entity
        /// to ExtendableObjectDataProvider.Save. Returns false after logging if any step throws.
        /// Because the table write comes first, a failure in the MySQL step returns false even
        /// though the row was already written.
        /// </summary>
        public bool Save(FixedExpensesAndRevenues Entity, bool isNew)
        {
            try
            {
                DbParameter[] paramsDb;
                string sqlCommand;

                // isNew comes from the caller and is not checked against the table, so it decides
                // between INSERT and UPDATE on its own.
                if (isNew)
                {
                    // 27 slots: Id plus the 26 other columns, one for each placeholder in the
                    // statement.
                    paramsDb = new DbParameter[27];
                    // Id is written explicitly and is not generated by the database, so the caller
                    // must supply an Id, for example one from getNextId.
                    sqlCommand = @"insert into FixedExpensesAndRevenues
                                                          (  
                                                            Id,
                                                            BusinessAccountId,
                                                            Name, 
                                                            CreationDate,
                                                            PaymentDate, 
                                                            EntityType, 
                                                            EntityKeyId, 
                                                            AccountHeadingId,
                                                            AccountCategoryId,
                                                            BalanceType,
                                                            Amount,
                                                            CurrencyId, 
                                                            CurrencyRate, 
                                                            DocReferences, 
                                                            DocumentTypeId,
                                                            DocumentSerieId, 
                                                            DocumentNumber, 
                                                            IsPending , 
                                                            IsPaused,
                                                            IsPeriodic,
                                                            NextMovementDate, 
                                                            LastMovementDate,
                                                            RecurrenceType,
                                                            InitialDate,
                                                            FinalDate,
                                                            DailyValue,
                                                            OnEach
                                                          )
                                                          VALUES
                                                        (
                                                                @p_id,
                                                                @p_businessAccountId,
                                                                @p_name,
                                                                @p_creationDate,
                                                                @p_paymentDate,
                                                                @p_entityType,
                                                                @p_entityKeyId,
                                                                @p_accountHeadingId,
                                                                @p_accountCategoryId,
                                                                @p_balanceType,
                                                                @p_amount,
                                                                @p_currencyId,
                                                                @p_currencyRate,
                                                                @p_docReferences,
                                                                @p_documentTypeId,
                                                                @p_documentSerieId,
                                                                @p_documentNumber,
                                                                @p_isPending,
                                                                @p_isPaused,
                                                                @p_isPeriodic,
                                                                @p_nextMovementDate,
                                                                @p_lastMovementDate,
                                                                @p_recurrenceType,
                                                                @p_initialDate,
                                                                @p_finalDate,
                                                                @p_dailyValue,
                                                                @p_onEach);";
                                                                
                    // The array order does not follow the column list: @p_name is at index 10 but
                    // is the third column. Values reach their placeholders through the name
                    // strings, so each name must match its placeholder in the SQL text exactly.
                    paramsDb[0] = _currentDb.CreateParameter("@p_id", 			Entity.Id);
                    paramsDb[1] = _currentDb.CreateParameter("@p_businessAccountId", 			Entity.BusinessAccountId);
                    paramsDb[2] = _currentDb.CreateParameter("@p_creationDate", 			Entity.CreationDate);
                    paramsDb[3] = _currentDb.CreateParameter("@p_paymentDate", 			Entity.PaymentDate);
                    paramsDb[4] = _currentDb.CreateParameter("@p_entityType", 			Entity.EntityType);
                    paramsDb[5] = _currentDb.CreateParameter("@p_entityKeyId", 			Entity.EntityKeyId);
                    paramsDb[6] = _currentDb.CreateParameter("@p_accountHeadingId", 			Entity.AccountHeadingId);
                    paramsDb[7] = _currentDb.CreateParameter("@p_accountCategoryId", 			Entity.AccountCategoryId);
                    paramsDb[8] = _currentDb.CreateParameter("@p_balanceType", 			Entity.BalanceType);
                    paramsDb[9] = _currentDb.CreateParameter("@p_amount", 			Entity.Amount);
                    paramsDb[10] = _currentDb.CreateParameter("@p_name", 			Entity.Name);
                    paramsDb[11] = _currentDb.CreateParameter("@p_currencyId", 			Entity.CurrencyId);
                    paramsDb[12] = _currentDb.CreateParameter("@p_currencyRate", 			Entity.CurrencyRate);
                    paramsDb[13] = _currentDb.CreateParameter("@p_docReferences", 			Entity.DocReferences);
                    paramsDb[14] = _currentDb.CreateParameter("@p_documentTypeId", 			Entity.DocumentTypeId);
                    paramsDb[15] = _currentDb.CreateParameter("@p_documentSerieId", 			Entity.DocumentSerieId);
                    paramsDb[16] = _currentDb.CreateParameter("@p_documentNumber", 			Entity.DocumentNumber);
                    // Flags are written as the integers 1 and 0. That is the form the IsPending =
                    // 1 filter in GetFixedExpensesAndRevenuesPendingByDate(DateTime) matches.
                    paramsDb[17] = _currentDb.CreateParameter("@p_isPending", 			Entity.IsPending ? 1 : 0);
                    paramsDb[18] = _currentDb.CreateParameter("@p_isPaused", 			Entity.IsPaused ? 1 : 0);
                    paramsDb[19] = _currentDb.CreateParameter("@p_isPeriodic", 			Entity.IsPeriodic ? 1 : 0);
                    // Date properties are passed as they stand; nothing here substitutes NULL for
                    // a value the caller never set.
                    paramsDb[20] = _currentDb.CreateParameter("@p_nextMovementDate", 			Entity.NextMovementDate);
                    paramsDb[21] = _currentDb.CreateParameter("@p_lastMovementDate", 			Entity.LastMovementDate);
                    paramsDb[22] = _currentDb.CreateParameter("@p_recurrenceType", 			Entity.RecurrenceType);
                    paramsDb[23] = _currentDb.CreateParameter("@p_initialDate", 			Entity.InitialDate);
                    paramsDb[24] = _currentDb.CreateParameter("@p_finalDate", 			Entity.FinalDate);
                    paramsDb[25] = _currentDb.CreateParameter("@p_dailyValue", 			Entity.DailyValue);
                    paramsDb[26] = _currentDb.CreateParameter("@p_onEach", 			Entity.OnEach);

                    _currentDb.ExecuteCommand(sqlCommand, paramsDb);
                }
                else
                {
                    // Same 27 parameters as the insert: 26 for the SET list plus @p_id for the
                    // WHERE clause.
                    paramsDb = new DbParameter[27];
                    // Every column except Id is overwritten with whatever the entity's properties
                    // hold at this point. An Id with no row updates nothing, and the method still
                    // returns true.
                    sqlCommand = @"UPDATE FixedExpensesAndRevenues
                                                        SET 
                                                            BusinessAccountId = @p_businessAccountId,
                                                            CreationDate = @p_creationDate,
                                                            PaymentDate = @p_paymentDate,
                                                            EntityType = @p_entityType,
                                                            EntityKeyId = @p_entityKeyId,
                                                            AccountHeadingId = @p_accountHeadingId,
                                                            AccountCategoryId = @p_accountCategoryId,
                                                            BalanceType = @p_balanceType,
                                                            Amount = @p_amount,
                                                            Name = @p_name,
                                                            CurrencyId = @p_currencyId,
                                                            CurrencyRate = @p_currencyRate,
                                                            DocReferences = @p_docReferences,
                                                            DocumentTypeId = @p_documentTypeId,
                                                            DocumentSerieId = @p_documentSerieId,
                                                            DocumentNumber = @p_documentNumber,
                                                            IsPending = @p_isPending,
                                                            IsPaused = @p_isPaused,
                                                            IsPeriodic = @p_isPeriodic,
                                                            NextMovementDate = @p_nextMovementDate,
                                                            LastMovementDate = @p_lastMovementDate,
                                                            RecurrenceType = @p_recurrenceType,
                                                            InitialDate = @p_initialDate,
                                                            FinalDate = @p_finalDate,
                                                            DailyValue = @p_dailyValue,
                                                            OnEach = @p_onEach
                                                        WHERE
                                                            Id = @p_id ;";                                                            

                    // The same names and array positions as the insert branch, so the two lists
                    // can be compared line by line when a column changes.
                    paramsDb[0] = _currentDb.CreateParameter("@p_id", 			Entity.Id);
                    paramsDb[1] = _currentDb.CreateParameter("@p_businessAccountId", 			Entity.BusinessAccountId);
                    paramsDb[2] = _currentDb.CreateParameter("@p_creationDate", 			Entity.CreationDate);
                    paramsDb[3] = _currentDb.CreateParameter("@p_paymentDate", 			Entity.PaymentDate);
                    paramsDb[4] = _currentDb.CreateParameter("@p_entityType", 			Entity.EntityType);
                    paramsDb[5] = _currentDb.CreateParameter("@p_entityKeyId", 			Entity.EntityKeyId);
                    paramsDb[6] = _currentDb.CreateParameter("@p_accountHeadingId", 			Entity.AccountHeadingId);
                    paramsDb[7] = _currentDb.CreateParameter("@p_accountCategoryId", 			Entity.AccountCategoryId);
                    paramsDb[8] = _currentDb.CreateParameter("@p_balanceType", 			Entity.BalanceType);
                    paramsDb[9] = _currentDb.CreateParameter("@p_amount", 			Entity.Amount);
                    paramsDb[10] = _currentDb.CreateParameter("@p_name", 			Entity.Name);
                    paramsDb[11] = _currentDb.CreateParameter("@p_currencyId", 			Entity.CurrencyId);
                    paramsDb[12] = _currentDb.CreateParameter("@p_currencyRate", 			Entity.CurrencyRate);
                    paramsDb[13] = _currentDb.CreateParameter("@p_docReferences", 			Entity.DocReferences);
                    paramsDb[14] = _currentDb.CreateParameter("@p_documentTypeId", 			Entity.DocumentTypeId);
                    paramsDb[15] = _currentDb.CreateParameter("@p_documentSerieId", 			Entity.DocumentSerieId);
                    paramsDb[16] = _currentDb.CreateParameter("@p_documentNumber", 			Entity.DocumentNumber);
                    paramsDb[17] = _currentDb.CreateParameter("@p_isPending", 			Entity.IsPending ? 1 : 0);
                    paramsDb[18] = _currentDb.CreateParameter("@p_isPaused", 			Entity.IsPaused ? 1 : 0);
                    paramsDb[19] = _currentDb.CreateParameter("@p_isPeriodic", 			Entity.IsPeriodic ? 1 : 0);
                    paramsDb[20] = _currentDb.CreateParameter("@p_nextMovementDate", 			Entity.NextMovementDate);
                    paramsDb[21] = _currentDb.CreateParameter("@p_lastMovementDate", 			Entity.LastMovementDate);
                    paramsDb[22] = _currentDb.CreateParameter("@p_recurrenceType", 			Entity.RecurrenceType);
                    paramsDb[23] = _currentDb.CreateParameter("@p_initialDate", 			Entity.InitialDate);
                    paramsDb[24] = _currentDb.CreateParameter("@p_finalDate", 			Entity.FinalDate);
                    paramsDb[25] = _currentDb.CreateParameter("@p_dailyValue", 			Entity.DailyValue);
                    paramsDb[26] = _currentDb.CreateParameter("@p_onEach", 			Entity.OnEach);

                    _currentDb.ExecuteCommand(sqlCommand, paramsDb);
                }
                // Runs after either branch, and only on MySQL.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<FixedExpensesAndRevenues> extendableObjectDataProvider = new ExtendableObjectDataProvider<FixedExpensesAndRevenues>(_currentDb);
                    // The second argument is false here for new and existing entities alike.
                    extendableObjectDataProvider.Save(Entity, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; callers see only false.
                Log.Write(ex);
                return false;
            }
        }
        
        public void Fill(FixedExpensesAndRevenues Entity)
        {
        }

        /// <summary>
        /// Proposes the next Id as the largest stored Id plus one. With Ids 1, 2 and 7 stored it
        /// returns 8. On an empty table Max(Id) is NULL, so ifnull yields 1. A result of 0 means
        /// either that no row came back or that the query failed.
        /// </summary>
        public int getNextId()
        {
            DataRow dataRow;

            string sqlCommand = @"Select ifnull( Max(Id) + 1,1) From FixedExpensesAndRevenues";

            try
            {
                dataRow = _currentDb.GetDataRow(sqlCommand);
                // A null row is treated the same as a failed query and gives 0.
                if(dataRow != null)
                {
                    // The single value is read by position and parsed from its text form.
                    return Convert.ToInt32(dataRow[0].ToString());
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Logged and reduced to 0, so callers must treat 0 as "no Id available".
                return 0;
            }
        }

        /// <summary>
        /// Selects only rows whose IsPending is 1 and whose NextMovementDate is not after
        /// dataFinal, in the same order as GetAll. An empty result gives an empty list, and
        /// errors are logged and rethrown.
        /// </summary>
        public List<FixedExpensesAndRevenues> GetFixedExpensesAndRevenuesPendingByDate(DateTime dataFinal)
        {
            FixedExpensesAndRevenues entity;

            List<FixedExpensesAndRevenues> lstEntity = new List<FixedExpensesAndRevenues>();
            
            DataTable dataTable;

            // IsPending = 1 matches the 1 that Save writes for true. A row whose NextMovementDate
            // is NULL never satisfies the <= comparison and is left out. The bound is inclusive,
            // so a row due exactly at dataFinal is returned.
            string sqlCommand = @"select  Id, BusinessAccountId, Name, CreationDate, PaymentDate,  
                                EntityType, EntityKeyId, AccountHeadingId, AccountCategoryId,
                                BalanceType, Amount, 
                                CurrencyId,
                                CurrencyRate, DocReferences, DocumentTypeId, DocumentSerieId,
                                DocumentNumber, 
                                IsPending, IsPaused, IsPeriodic, NextMovementDate, LastMovementDate, 
                                RecurrenceType, InitialDate, FinalDate, DailyValue, OnEach
                                from FixedExpensesAndRevenues
                                where IsPending = 1 
                                and NextMovementDate <= @p_dataFinal
                                Order by CreationDate, PaymentDate, BalanceType;";

            try
            {
                // One slot for the @p_dataFinal parameter.
                DbParameter[] paramsDb = new DbParameter[1];
                // dataFinal is bound with its time of day. If NextMovementDate holds times, a
                // dataFinal at midnight leaves out movements later that same day.
                paramsDb[0] = _currentDb.CreateParameter("@p_dataFinal", 	dataFinal);
                dataTable = _currentDb.GetDataTable(sqlCommand, paramsDb);

                // As in GetAll, this check only skips a loop that would not run anyway.
                if(dataTable.Rows.Count > 0)
                {
                    for(int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        DataRow row = dataTable.Rows[i];

                        entity = new FixedExpensesAndRevenues();
                        // Same NULL-sensitive Id read as in GetAll. The mapping below repeats the
                        // other readers line for line, so a new column must be added to all four
                        // readers and to both Save statements.
                        entity.Id = Convert.ToInt32(dataTable.Rows[i]["Id"].ToString());
                        if(!row.IsNull("BusinessAccountId"))
                            entity.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString());
                        if(!row.IsNull("Name"))
                            entity.Name = row["Name"].ToString();
                        if(!row.IsNull("CreationDate"))
                            entity.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        if(!row.IsNull("PaymentDate"))
                            entity.PaymentDate = Convert.ToDateTime(row["PaymentDate"].ToString());
                        if(!row.IsNull("EntityType"))
                            entity.EntityType = Convert.ToInt32(row["EntityType"].ToString());
                        if(!row.IsNull("EntityKeyId"))
                            entity.EntityKeyId = row["EntityKeyId"].ToString();
                        if(!row.IsNull("AccountHeadingId"))
                            entity.AccountHeadingId = Convert.ToInt32(row["AccountHeadingId"].ToString());
                        if(!row.IsNull("AccountCategoryId"))
                            entity.AccountCategoryId = Convert.ToInt32(row["AccountCategoryId"].ToString());
                        if(!row.IsNull("BalanceType"))
                            entity.BalanceType = Convert.ToInt32(row["BalanceType"].ToString());
                        if(!row.IsNull("Amount"))
                            entity.Amount = StringUtils.StringToDecimal(row["Amount"].ToString());
                        if(!row.IsNull("CurrencyId"))
                            entity.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        if(!row.IsNull("CurrencyRate"))
                            entity.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        if(!row.IsNull("DocReferences"))
                            entity.DocReferences = row["DocReferences"].ToString();
                        if(!row.IsNull("DocumentTypeId"))
                            entity.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        if(!row.IsNull("DocumentSerieId"))
                            entity.DocumentSerieId = Convert.ToInt32(row["DocumentSerieId"].ToString());
                        if(!row.IsNull("DocumentNumber"))
                            entity.DocumentNumber = Convert.ToInt32(row["DocumentNumber"].ToString());
                        if(!row.IsNull("IsPending"))
                            entity.IsPending = DbUtil.GetBoolean(_currentDb.DbType, row["IsPending"]);
                        if(!row.IsNull("IsPaused"))
                            entity.IsPaused = DbUtil.GetBoolean(_currentDb.DbType, row["IsPaused"]);
                        if(!row.IsNull("IsPeriodic"))
                            entity.IsPeriodic = DbUtil.GetBoolean(_currentDb.DbType, row["IsPeriodic"]);
                        if(!row.IsNull("NextMovementDate"))
                            entity.NextMovementDate = Convert.ToDateTime(row["NextMovementDate"].ToString());
                        if(!row.IsNull("LastMovementDate"))
                            entity.LastMovementDate = Convert.ToDateTime(row["LastMovementDate"].ToString());
                        if(!row.IsNull("RecurrenceType"))
                            entity.RecurrenceType = Convert.ToInt32(row["RecurrenceType"].ToString());
                        if(!row.IsNull("InitialDate"))
                            entity.InitialDate = Convert.ToDateTime(row["InitialDate"].ToString());
                        if(!row.IsNull("FinalDate"))
                            entity.FinalDate = Convert.ToDateTime(row["FinalDate"].ToString());
                        if(!row.IsNull("DailyValue"))
                            entity.DailyValue = Convert.ToInt32(row["DailyValue"].ToString());
                        if(!row.IsNull("OnEach"))
                            entity.OnEach = Convert.ToInt32(row["OnEach"].ToString());
                        lstEntity.Add(entity);
                    }
                }

                // An empty list, never null, when no pending row is due.
                return lstEntity;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Rethrown after logging, with the stack trace starting at this line.
                throw ex;
            }
        }

        /// <summary>
        /// Despite sharing its name with the date overload, this one filters only by
        /// BusinessAccountId. It returns every row of that account, pending or not and whatever its
        /// NextMovementDate, in the same order as GetAll. No match gives an empty list; errors are
        /// logged and rethrown.
        /// </summary>
        public List<FixedExpensesAndRevenues> GetFixedExpensesAndRevenuesPendingByDate(int businessAccount)
        {
            FixedExpensesAndRevenues entity;

            List<FixedExpensesAndRevenues> lstEntity = new List<FixedExpensesAndRevenues>();
            
            DataTable dataTable;
            // One slot for the account parameter.
            DbParameter[] paramsDb = new DbParameter[1];

            // The only condition is BusinessAccountId = @p_id. A row whose BusinessAccountId is
            // NULL never matches any account.
            string sqlCommand = @"select  Id, 
                                BusinessAccountId, 
                                Name, 
                                CreationDate, 
                                PaymentDate,  
                                EntityType, 
                                EntityKeyId, 
                                AccountHeadingId, 
                                AccountCategoryId,
                                BalanceType, 
                                Amount, 
                                CurrencyId,
                                CurrencyRate, 
                                DocReferences, 
                                DocumentTypeId, 
                                DocumentSerieId,
                                DocumentNumber, 
                                IsPending, 
                                IsPaused, 
                                IsPeriodic, 
                                NextMovementDate, 
                                LastMovementDate,
                                RecurrenceType, 
                                InitialDate, 
                                FinalDate, 
                                DailyValue, 
                                OnEach
                                from FixedExpensesAndRevenues
                                where BusinessAccountId = @p_id
                                Order by CreationDate, PaymentDate, BalanceType;";

            try
            {
                 // businessAccount is bound under the name @p_id, the placeholder the WHERE clause
                 // uses.
                 paramsDb[0] = _currentDb.CreateParameter("@p_id", 	businessAccount);
                dataTable = _currentDb.GetDataTable(sqlCommand,paramsDb);

                if(dataTable.Rows.Count > 0)
                {
                    for(int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        DataRow row = dataTable.Rows[i];

                        entity = new FixedExpensesAndRevenues();
                        // Id is read without a NULL check here as well, so a NULL Id aborts the
                        // whole list.
                        entity.Id = Convert.ToInt32(dataTable.Rows[i]["Id"].ToString());
                        if(!row.IsNull("BusinessAccountId"))
                            entity.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString());
                        if(!row.IsNull("Name"))
                            entity.Name = row["Name"].ToString();
                        if(!row.IsNull("CreationDate"))
                            entity.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        if(!row.IsNull("PaymentDate"))
                            entity.PaymentDate = Convert.ToDateTime(row["PaymentDate"].ToString());
                        if(!row.IsNull("EntityType"))
                            entity.EntityType = Convert.ToInt32(row["EntityType"].ToString());
                        if(!row.IsNull("EntityKeyId"))
                            entity.EntityKeyId = row["EntityKeyId"].ToString();
                        if(!row.IsNull("AccountHeadingId"))
                            entity.AccountHeadingId = Convert.ToInt32(row["AccountHeadingId"].ToString());
                        if(!row.IsNull("AccountCategoryId"))
                            entity.AccountCategoryId = Convert.ToInt32(row["AccountCategoryId"].ToString());
                        if(!row.IsNull("BalanceType"))
                            entity.BalanceType = Convert.ToInt32(row["BalanceType"].ToString());
                        if(!row.IsNull("Amount"))
                            entity.Amount = StringUtils.StringToDecimal(row["Amount"].ToString());
                        if(!row.IsNull("CurrencyId"))
                            entity.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        if(!row.IsNull("CurrencyRate"))
                            entity.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        if(!row.IsNull("DocReferences"))
                            entity.DocReferences = row["DocReferences"].ToString();
                        if(!row.IsNull("DocumentTypeId"))
                            entity.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        if(!row.IsNull("DocumentSerieId"))
                            entity.DocumentSerieId = Convert.ToInt32(row["DocumentSerieId"].ToString());
                        if(!row.IsNull("DocumentNumber"))
                            entity.DocumentNumber = Convert.ToInt32(row["DocumentNumber"].ToString());
                        if(!row.IsNull("IsPending"))
                            entity.IsPending = DbUtil.GetBoolean(_currentDb.DbType, row["IsPending"]);
                        if(!row.IsNull("IsPaused"))
                            entity.IsPaused = DbUtil.GetBoolean(_currentDb.DbType, row["IsPaused"]);
                        if(!row.IsNull("IsPeriodic"))
                            entity.IsPeriodic = DbUtil.GetBoolean(_currentDb.DbType, row["IsPeriodic"]);
                        if(!row.IsNull("NextMovementDate"))
                            entity.NextMovementDate = Convert.ToDateTime(row["NextMovementDate"].ToString());
                        if(!row.IsNull("LastMovementDate"))
                            entity.LastMovementDate = Convert.ToDateTime(row["LastMovementDate"].ToString());
                        if(!row.IsNull("RecurrenceType"))
                            entity.RecurrenceType = Convert.ToInt32(row["RecurrenceType"].ToString());
                        if(!row.IsNull("InitialDate"))
                            entity.InitialDate = Convert.ToDateTime(row["InitialDate"].ToString());
                        if(!row.IsNull("FinalDate"))
                            entity.FinalDate = Convert.ToDateTime(row["FinalDate"].ToString());
                        if(!row.IsNull("DailyValue"))
                            entity.DailyValue = Convert.ToInt32(row["DailyValue"].ToString());
                        if(!row.IsNull("OnEach"))
                            entity.OnEach = Convert.ToInt32(row["OnEach"].ToString());
                        // Each finished entity is appended in query order, so the list keeps the
                        // CreationDate, PaymentDate, BalanceType sort.
                        lstEntity.Add(entity);
                    }
                }

                return lstEntity;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Rethrown after logging, with the stack trace starting at this line.
                throw ex;
            }
        }

    }
}
