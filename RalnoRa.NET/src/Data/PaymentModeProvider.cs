/*
 * Reads and writes payment-mode rows in the XConfigPaymentMode table through a DbUniversal
 * connection held for the provider's lifetime. Every query builds its own parameters, turns
 * nullable columns into PaymentModeBE fields, and logs any failure before passing it on. On MySQL,
 * deletes and saves also go through ExtendableObjectDataProvider before the payment-mode row
 * itself is changed. Lookup helpers match a date span to a mode by its IncrementDays, suggest the
 * next free Id, and check whether documents or zero-day modes exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both provider interfaces, but only the integer key works; the string-key Get throws.
    /// </summary>
    public class PaymentModeProvider : IEntityProvider<PaymentModeBE>, IEntityProvider<PaymentModeBE, string>
    {
        /// <summary>
        /// The connection every query in this class runs on, either passed in by the caller or
        /// taken from the shared Db.CurrentDatabase.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Sets up the shared database only when none exists yet: the settings file is loaded, then
        /// configured, then connected, in that order. Later instances reuse that same connection.
        /// </summary>
        public PaymentModeProvider()
        {
            if (Db.CurrentDatabase == null)
            {
                IniFile.Load();
                Db.Configure();
                Db.Connect();
            }
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given connection as is, with no check and no connect, so the caller owns its
        /// state.
        /// </summary>
        public PaymentModeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns null when no row has the given Id; database errors are logged and then thrown
        /// again.
        /// </summary>
        public PaymentModeBE Get(int paymentModeId)
        {
            PaymentModeBE paymentMode;
            DataRow dataRow;

            var parameters = new System.Data.Common.DbParameter[1];

            string sqlQuery = @"Select
                                       Id,
                                       PaymentKey,
                                       Description,
                                       IncrementDays,
                                       SyncStamp,
                                       PaymentModeType,
                                       PaymentDay
                                   From XConfigPaymentMode   Where       
                                      Id = @p_id;";
            try
            {
                // The Id is bound as a parameter rather than joined into the SQL text.
                parameters[0] = _currentDb.CreateParameter("@p_id", paymentModeId);

                dataRow = _currentDb.GetDataRow(sqlQuery, parameters);

                if (dataRow != null)
                {
                    paymentMode = new PaymentModeBE();

                    // Each column is read through ToString and then converted, so any stored type
                    // whose text is a whole number works. A null column leaves the property at its
                    // default.
                    if (!dataRow.IsNull("Id"))
                        paymentMode.Id = Convert.ToInt32(dataRow["Id"].ToString());

                    if (!dataRow.IsNull("PaymentKey"))
                        paymentMode.PaymentKey = Convert.ToInt32(dataRow["PaymentKey"].ToString());

                    if (!dataRow.IsNull("Description"))
                        paymentMode.Description = dataRow["Description"].ToString();

                    if (!dataRow.IsNull("IncrementDays"))
                        paymentMode.IncrementDays = Convert.ToInt32(dataRow["IncrementDays"].ToString());

                    // A null stamp becomes the current local time, so the entity never carries a
                    // default DateTime.
                    if (!dataRow.IsNull("SyncStamp"))
                        paymentMode.SyncStamp = Convert.ToDateTime(dataRow["SyncStamp"].ToString());
                    else
                        paymentMode.SyncStamp = DateTime.Now;

                    // The stored integer is cast straight to the enum with no check that it
                    // matches a defined member.
                    if (!dataRow.IsNull("PaymentModeType"))
                        paymentMode.PaymentModeType = (PaymentModeType)Convert.ToInt32(dataRow["PaymentModeType"].ToString());

                    if (!dataRow.IsNull("PaymentDay"))
                        paymentMode.PaymentDay = Convert.ToInt32(dataRow["PaymentDay"].ToString());

                    return paymentMode;
                }

                return null;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }


        /// <summary>
        /// Lookup by string key is not supported, so callers must use the integer overload.
        /// </summary>
        public PaymentModeBE Get(string KeyId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds one entity per row using the same column mapping as Get(int). The result is never
        /// null: a null table or an empty table both give an empty list.
        /// </summary>
        public List<PaymentModeBE> GetAll()
        {
            PaymentModeBE paymentMode;
            List<PaymentModeBE> paymentModeList = new List<PaymentModeBE>();
            DataRow dataRow;
            DataTable dataTable;


            string sqlQuery = @"Select
                                       Id,
                                       PaymentKey,
                                       Description,
                                       IncrementDays,
                                       SyncStamp,
                                       PaymentModeType,
                                       PaymentDay
                                   From XConfigPaymentMode;";
            try
            {

                dataTable = _currentDb.GetDataTable(sqlQuery);

                if (dataTable != null)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        dataRow = dataTable.Rows[i];

                        paymentMode = new PaymentModeBE();
                        if (!dataRow.IsNull("Id"))
                            paymentMode.Id = Convert.ToInt32(dataRow["Id"].ToString());

                        if (!dataRow.IsNull("PaymentKey"))
                            paymentMode.PaymentKey = Convert.ToInt32(dataRow["PaymentKey"].ToString());

                        if (!dataRow.IsNull("Description"))
                            paymentMode.Description = dataRow["Description"].ToString();

                        if (!dataRow.IsNull("IncrementDays"))
                            paymentMode.IncrementDays = Convert.ToInt32(dataRow["IncrementDays"].ToString());

                        if (!dataRow.IsNull("SyncStamp"))
                            paymentMode.SyncStamp = Convert.ToDateTime(dataRow["SyncStamp"].ToString());
                        else
                            paymentMode.SyncStamp = DateTime.Now;

                        if (!dataRow.IsNull("PaymentModeType"))
                            paymentMode.PaymentModeType = (PaymentModeType)Convert.ToInt32(dataRow["PaymentModeType"].ToString());

                        if (!dataRow.IsNull("PaymentDay"))
                            paymentMode.PaymentDay = Convert.ToInt32(dataRow["PaymentDay"].ToString());

                        paymentModeList.Add(paymentMode);
                    }

                    return paymentModeList;
                }

                return paymentModeList;

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Only the Id of the entity is used to pick the row. Returns true whenever no exception is
        /// raised.
        /// </summary>
        public bool Delete(PaymentModeBE paymentMode)
        {
            var parameters = new System.Data.Common.DbParameter[1];

            string sqlDelete = @"Delete from XConfigPaymentMode
                                    Where
                                       Id = @p_id;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", paymentMode.Id);

                // On MySQL the entity's extended properties are deleted first, and the
                // payment-mode row after them.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<PaymentModeBE> propertiesProvider = new ExtendableObjectDataProvider<PaymentModeBE>(_currentDb);
                    propertiesProvider.Delete(paymentMode);
                }

                _currentDb.ExecuteCommand(sqlDelete, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// isNew alone decides between insert and update; nothing here checks whether the row
        /// already exists. Failures are logged and rethrown, so false is never returned.
        /// </summary>
        public bool Save(PaymentModeBE Entity, bool isNew)
        {
            try
            {

                if (isNew)
                    Insert(Entity);
                else
                    Update(Entity);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }


        /// <summary>
        /// The caller must set Id, since it is written out explicitly rather than generated by the
        /// insert.
        /// </summary>
        private void Insert(PaymentModeBE paymentMode)
        {
            var parameters = new System.Data.Common.DbParameter[7];

            string sqlInsert = @"Insert into XConfigPaymentMode(
                                               Id,
                                               PaymentKey,
                                               Description,
                                               IncrementDays,
                                               SyncStamp,
                                               PaymentModeType,                                              
                                               PaymentDay
                                              )values(
                                              @p_id,
                                              @p_paymentKey,
                                              @p_description,
                                              @p_incrementDays,
                                              @p_syncStamp,
                                              @p_paymentModeType,                                              
                                              @p_paymentDay 
                                              );";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", paymentMode.Id);
                parameters[1] = _currentDb.CreateParameter("@p_paymentKey", paymentMode.PaymentKey);
                parameters[2] = _currentDb.CreateParameter("@p_description", paymentMode.Description);
                parameters[3] = _currentDb.CreateParameter("@p_incrementDays", paymentMode.IncrementDays);
                // The stored stamp is always the current time; the entity's own SyncStamp value is
                // ignored.
                parameters[4] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                parameters[5] = _currentDb.CreateParameter("@p_paymentModeType", (int)paymentMode.PaymentModeType);
                parameters[6] = _currentDb.CreateParameter("@p_paymentDay", paymentMode.PaymentDay);

                // On MySQL the extended properties are saved before the row itself is inserted,
                // using the same Save call that Update makes.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<PaymentModeBE> propertiesProvider = new ExtendableObjectDataProvider<PaymentModeBE>(_currentDb);
                    propertiesProvider.Save(paymentMode, false);
                }

                _currentDb.ExecuteCommand(sqlInsert, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites every column except Id on the row whose Id matches, and refreshes SyncStamp
        /// to the current time.
        /// </summary>
        private void Update(PaymentModeBE paymentMode)
        {
            var parameters = new System.Data.Common.DbParameter[7];

            string sqlUpdate = @"Update XConfigPaymentMode   
                                    Set
                                        PaymentKey = @p_paymentKey,
                                        Description = @p_description,
                                        IncrementDays = @p_incrementDays,                                       
                                        SyncStamp =  @p_syncStamp,
                                        PaymentModeType = @p_paymentModeType,                                       
                                        PaymentDay = @p_paymentDay
                                    Where
                                        Id = @p_id; ";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", paymentMode.Id);
                parameters[1] = _currentDb.CreateParameter("@p_paymentKey", paymentMode.PaymentKey);
                parameters[2] = _currentDb.CreateParameter("@p_description", paymentMode.Description);
                parameters[3] = _currentDb.CreateParameter("@p_incrementDays", paymentMode.IncrementDays);
                parameters[4] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                parameters[5] = _currentDb.CreateParameter("@p_paymentModeType", (int)paymentMode.PaymentModeType);
                parameters[6] = _currentDb.CreateParameter("@p_paymentDay", paymentMode.PaymentDay);

                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    ExtendableObjectDataProvider<PaymentModeBE> propertiesProvider = new ExtendableObjectDataProvider<PaymentModeBE>(_currentDb);
                    propertiesProvider.Save(paymentMode, false);
                }

                _currentDb.ExecuteCommand(sqlUpdate, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public void Fill(PaymentModeBE Entity)
        {
        }

        /// <summary>
        /// Finds the mode whose IncrementDays equals the number of whole days between the two
        /// dates. Errors are logged and not thrown, so callers get null both when nothing matches
        /// and when the lookup fails.
        /// </summary>
        public PaymentModeBE GetPaymentModeByDates (DateTime startDate, DateTime endDate)
        {
            PaymentModeBE returnPaymentMode = null;
            // Dropping the time of day makes only calendar days count: a start late on one day and
            // an end early on the day after still differ by 1.
            startDate =  startDate.Date;
            endDate = endDate.Date;

            try
            {
                int difDays = 0;

                var paymentmodes = GetAll();
                  
                // The TimeSpan "dd" format gives the day count padded to at least two digits, for
                // example "30" for a 30-day span or "07" for a week, which then parses back to 30
                // or 7.
                if (int.TryParse((endDate - startDate).ToString("dd"), out difDays))
                    returnPaymentMode = paymentmodes.Where(o => o.IncrementDays == difDays).LastOrDefault();

            }
            catch (Exception ex)
            {
                Log.Write("Could not get payment mode : " + ex.ToString());
            }

            return returnPaymentMode;
        }

        /// <summary>
        /// Suggests one more than the largest Id, or 1 when the table is empty; with a largest Id
        /// of 7 it returns 8. It returns 0 when no row comes back, and query errors are not caught
        /// here.
        /// </summary>
        public int GetNextSugestedId()
        {
            string sqlQuery = @"select ifnull(max(id),0) + 1 as Id from XConfigPaymentMode";

            DataRow dataRow = _currentDb.GetDataRow(sqlQuery);

            if (dataRow != null)
            {
               return Convert.ToInt32(dataRow[0].ToString());
            }

            return 0;
        }

        /// <summary>
        /// Counts rows that point to this payment mode across four document header tables.
        /// </summary>
        public bool HasDocumentsAssociated(int paymentModeId)
        {
            try
            {
                var parameters = new System.Data.Common.DbParameter[1];

                // The Id is bound as text, and the same parameter is used in all four subqueries.
                parameters[0] = _currentDb.CreateParameter("@p_id", paymentModeId.ToString());

                string sqlQuery = @"select Count(Id) from ( 
	select Id from DocumentsHeaders where PaymentModeId = @p_id 
	 union all
	select        Id from docheaderscanceled where PaymentModeId = @p_id 
	 union all 
	select        Id from documentsheaderssub where PaymentModeId = @p_id 
	 union all 
	select Id from docheadersmanual where PaymentModeId = @p_id) as tab";

                // This throws if no row is returned; the catch below then maps that to true.
                int total = Convert.ToInt32(_currentDb.GetDataRow(sqlQuery, parameters)[0].ToString());
                if (total != 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // A failed query reports true, so an error reads as "this mode is in use".
                Log.Write(ex);
                return true;
            }

            
        }

        /// <summary>
        /// Returns false only when exactly one mode has zero IncrementDays; any other count,
        /// including none, returns true.
        /// </summary>
        public bool MoreThanOneZeroIncrementDays()
        {
            try
            {
                string sqlQuery = @"SELECT Count(Id) FROM xconfigpaymentmode where IncrementDays = 0";

                // Indexing the first column of a missing row throws, and the catch below then
                // reports false.
                int total = Convert.ToInt32(_currentDb.GetDataRow(sqlQuery)[0].ToString());
                if (total == 1)
                {
                    return false;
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
