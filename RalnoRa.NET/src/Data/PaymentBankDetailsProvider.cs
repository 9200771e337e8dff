/*
 * Reads and writes rows of the PaymentBankDetails table as PaymentBankDetail entities through one
 * DbUniversal connection chosen at construction. Reads build a parameterised SELECT over the same
 * fifteen columns and copy each column onto an entity property, converting text to Guid, int,
 * DateTime or decimal as needed. Writes go through Save, which sends new entities to a private
 * INSERT and existing ones to an UPDATE keyed by Guid, binding the fifteen values as named
 * parameters. Deletes work either by the entity's Guid or by the number, series and document-type
 * triple. Public methods log a failure with Log.Write and then rethrow it, so callers still see
 * the exception.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serves both the untyped provider contract and the String-keyed one, the latter through
    /// Get(string).
    /// </summary>
    public class PaymentBankDetailsProvider : IEntityProvider<PaymentBankDetail>, IEntityProvider<PaymentBankDetail, String>
    {
        /// <summary>
        /// Every query and command in the class runs against this one database object, set by
        /// whichever constructor was used and never replaced afterwards.
        /// </summary>
        DbUniversal _currentDb;
        public PaymentBankDetailsProvider()
        {
            // Without an explicit context the provider binds to the process-wide current database
            // at construction time, so a later change of Db.CurrentDatabase does not affect an
            // existing instance.
            _currentDb = Db.CurrentDatabase;
        }

        public PaymentBankDetailsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The key is the Guid as text; text that is not a Guid gives null.
        /// </summary>
        public PaymentBankDetail Get(string KeyId)
        {
            Guid guid;
            // Guid.TryParse also returns false for a null key, so a null key reaches the same null
            // result without touching the database.
            if (!Guid.TryParse(KeyId, out guid))
                return null;

            return Get(guid);
        }

        public PaymentBankDetail Get(Guid guid)
        {
            var parameters = new System.Data.Common.DbParameter[1];
            // The Guid column is matched as text, which is why the parameter below is built from
            // guid.ToString() rather than from the Guid value.
            var selectStatement = "Select Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId From PaymentBankDetails "
                                    + "Where Guid = @p_guid;";

            // Execute command
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid.ToString());

                // GetDataRow is treated as returning null when no row matches, in which case the
                // method returns null rather than an empty entity.
                var row = _currentDb.GetDataRow(selectStatement, parameters);
                PaymentBankDetail entity = null;
                if (row != null)
                {
                    entity = new PaymentBankDetail();
                    // Each column is copied only when it is not DBNull, so a null column leaves
                    // the entity property at its default value.
                    if (!row.IsNull("Guid")) entity.Guid = new Guid(row["Guid"].ToString());
                    // Each numeric column is turned into text and then parsed, so a value that is
                    // not an integer makes Convert.ToInt32 throw a FormatException, which is
                    // logged and rethrown below.
                    if (!row.IsNull("Number")) entity.Number = Convert.ToInt32(row["Number"].ToString());
                    if (!row.IsNull("SerieId")) entity.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    if (!row.IsNull("DocumentTypeId")) entity.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    if (!row.IsNull("PaymenttypeId")) entity.PaymenTypeId = Convert.ToInt32(row["PaymenttypeId"].ToString());
                    if (!row.IsNull("PaymentMechanism")) entity.PaymentMechanism = row["PaymentMechanism"].ToString();
                    // Convert.ToDateTime parses the text form of the column using the current
                    // culture, so the result depends on the culture the process runs under.
                    if (!row.IsNull("DeferredDate")) entity.DeferredDate = Convert.ToDateTime(row["DeferredDate"].ToString());
                    if (!row.IsNull("AccountNumber")) entity.AccountNumber = row["AccountNumber"].ToString();
                    if (!row.IsNull("CheckSequenceNumber")) entity.CheckSequenceNumber = row["CheckSequenceNumber"].ToString();
                    if (!row.IsNull("Amount")) entity.Amount = StringUtils.StringToDecimal(row["Amount"].ToString());
                    if (!row.IsNull("Observation")) entity.Observation = row["Observation"].ToString();
                    if (!row.IsNull("ImageGuid")) entity.ImageGuid = new Guid(row["ImageGuid"].ToString());
                    if (!row.IsNull("BankKeyId")) entity.BankKeyId = row["BankKeyId"].ToString();
                    if (!row.IsNull("BankDescription")) entity.BankDescription = row["BankDescription"].ToString();
                    if (!row.IsNull("BusinessAccountId")) entity.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString());
                }

                return entity;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Logging happens here before the exception leaves, so a caller that also logs
                // will record the same failure twice.
                throw ex;
            }
        }

        public List<PaymentBankDetail> GetAll()
        {
            // Kept as a thin wrapper so the interface method and the named select-all method
            // return identical lists.
            return PaymentBankDetailSelectAll();
        }

        public bool Delete(PaymentBankDetail bankDetail)
        {
            var parameters = new System.Data.Common.DbParameter[1];
            var deleteStatement = "delete from PaymentBankDetails "
                                + "where  "
                                + "    Guid = @p_guid;";

            try
            {
                // The value passed here is the entity's Guid property itself, and only that key is
                // read from the entity; the other properties have no effect on which row goes.
                parameters[0] = _currentDb.CreateParameter("@p_guid", bankDetail.Guid);
                // The value returned by ExecuteCommand is not read, so the method reports true
                // even when no row had the given Guid; only an exception signals failure.
                _currentDb.ExecuteCommand(deleteStatement, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes every row matching all three values at once, which may be several rows if the
        /// triple is not unique in the table.
        /// </summary>
        public bool Delete(int number, int serieId, int DocumentTypeId)
        {
            var parameters = new System.Data.Common.DbParameter[3];
            var deleteStatement = "delete from PaymentBankDetails "
                                + "where  "
                                + "    Number = @p_number and SerieId = @p_serieId and DocumentTypeId = @p_documentTypeId;";

            // Execute command
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_number", number);
                parameters[1] = _currentDb.CreateParameter("@p_serieId", serieId);
                parameters[2] = _currentDb.CreateParameter("@p_documentTypeId", DocumentTypeId);
                _currentDb.ExecuteCommand(deleteStatement, parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public bool Save(PaymentBankDetail Entity, bool isNew)
        {
            try
            {
                // The caller decides between insert and update; passing isNew as false for an
                // entity not yet stored runs an UPDATE that matches no row, so nothing is written
                // and no error is raised.
                if (isNew)
                {
                    this.Insert(Entity);
                }
                else
                {
                    this.Update(Entity);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Insert and Update do not log on their own, so this catch is where their failures
                // get written to the log before being rethrown.
                Log.Write(ex);
                throw ex;
            }
        }

        private void Insert(PaymentBankDetail bankDetail)
        {
            // The fifteen parameter slots line up one for one with the fifteen columns and
            // placeholders in the statement below; adding a column means growing the array and
            // both lists together.
            var parameters = new System.Data.Common.DbParameter[15];
            var insertStatement = "insert into PaymentBankDetails\r\n"
                                  + "  (\r\n"
                                  + "    Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId\r\n"
                                  + "  )\r\n"
                                  + "  values\r\n"
                                  + "  (\r\n"
                                  + "    @p_guid, @p_number, @p_serieId, @p_documentTypeId, @p_paymenttypeId, @p_paymentMechanism, @p_deferredDate, @p_accountNumber, @p_checkSequenceNumber, @p_amount,  @p_observation, @p_imageGuid, @p_bankKeyId, @p_bankDescription, @p_businessAccountId\r\n"
                                  + "  )";

            try
            {
                var _observation = bankDetail.Observation;
                // Observation is cut to its first 255 characters before binding, for example a
                // 300-character note is stored as characters 0 through 254, while null is passed
                // through unchanged.
                if (_observation != null && _observation.Length > 255)
                    _observation = _observation.Substring(0, 255);

                // The Guid is bound as text to match the text comparison used by Get and Update.
                parameters[0] = _currentDb.CreateParameter("@p_guid", bankDetail.Guid.ToString());
                parameters[1] = _currentDb.CreateParameter("@p_number", bankDetail.Number);
                parameters[2] = _currentDb.CreateParameter("@p_serieId", bankDetail.SerieId);
                parameters[3] = _currentDb.CreateParameter("@p_documentTypeId", bankDetail.DocumentTypeId);
                parameters[4] = _currentDb.CreateParameter("@p_paymenttypeId", bankDetail.PaymenTypeId);
                parameters[5] = _currentDb.CreateParameter("@p_paymentMechanism", bankDetail.PaymentMechanism);
                parameters[6] = _currentDb.CreateParameter("@p_deferredDate", bankDetail.DeferredDate);
                parameters[7] = _currentDb.CreateParameter("@p_accountNumber", bankDetail.AccountNumber);
                parameters[8] = _currentDb.CreateParameter("@p_checkSequenceNumber", bankDetail.CheckSequenceNumber);
                parameters[9] = _currentDb.CreateParameter("@p_amount", bankDetail.Amount);
                parameters[10] = _currentDb.CreateParameter("@p_observation", _observation);
                // ImageGuid is written as text in the same way, and Get reads it back with new
                // Guid on that text.
                parameters[11] = _currentDb.CreateParameter("@p_imageGuid", bankDetail.ImageGuid.ToString());
                parameters[12] = _currentDb.CreateParameter("@p_bankKeyId", bankDetail.BankKeyId);
                parameters[13] = _currentDb.CreateParameter("@p_bankDescription", bankDetail.BankDescription);
                parameters[14] = _currentDb.CreateParameter("@p_businessAccountId", bankDetail.BusinessAccountId);

                _currentDb.ExecuteCommand(insertStatement, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void Update(PaymentBankDetail bankDetail)
        {
            var parameters = new System.Data.Common.DbParameter[15];
            // Every column except Guid is overwritten from the entity, so properties left unset on
            // the entity replace whatever the row held.
            var updateStatement = "update PaymentBankDetails "
                                + "set "
                                + "    Number = @p_number, SerieId = @p_serieId, DocumentTypeId = @p_documentTypeId, "
                                + "    PaymenttypeId = @p_paymenttypeId, PaymentMechanism = @p_paymentMechanism, DeferredDate = @p_deferredDate, AccountNumber = @p_accountNumber, CheckSequenceNumber = @p_checkSequenceNumber, "
                                + "    Amount = @p_amount,  Observation = @p_observation, ImageGuid = @p_imageGuid, BankKeyId = @p_bankKeyId, BankDescription = @p_bankDescription , BusinessAccountId = @p_businessAccountId "
                                + "where  "
                                + "    Guid = @p_guid;";
            try
            {
                // Guid is only used in the WHERE clause to pick the row, so it cannot be changed
                // through this method.
                parameters[0] = _currentDb.CreateParameter("@p_guid", bankDetail.Guid.ToString());
                parameters[1] = _currentDb.CreateParameter("@p_number", bankDetail.Number);
                parameters[2] = _currentDb.CreateParameter("@p_serieId", bankDetail.SerieId);
                parameters[3] = _currentDb.CreateParameter("@p_documentTypeId", bankDetail.DocumentTypeId);
                parameters[4] = _currentDb.CreateParameter("@p_paymenttypeId", bankDetail.PaymenTypeId);
                parameters[5] = _currentDb.CreateParameter("@p_paymentMechanism", bankDetail.PaymentMechanism);
                parameters[6] = _currentDb.CreateParameter("@p_deferredDate", bankDetail.DeferredDate);
                parameters[7] = _currentDb.CreateParameter("@p_accountNumber", bankDetail.AccountNumber);
                parameters[8] = _currentDb.CreateParameter("@p_checkSequenceNumber", bankDetail.CheckSequenceNumber);
                parameters[9] = _currentDb.CreateParameter("@p_amount", bankDetail.Amount);
                parameters[10] = _currentDb.CreateParameter("@p_observation", bankDetail.Observation);
                parameters[11] = _currentDb.CreateParameter("@p_imageGuid", bankDetail.ImageGuid.ToString());
                parameters[12] = _currentDb.CreateParameter("@p_bankKeyId", bankDetail.BankKeyId);
                parameters[13] = _currentDb.CreateParameter("@p_bankDescription", bankDetail.BankDescription);
                parameters[14] = _currentDb.CreateParameter("@p_businessAccountId", bankDetail.BusinessAccountId);
                _currentDb.ExecuteCommand(updateStatement, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<PaymentBankDetail> PaymentBankDetailSelectAll()
        {
            // The statement has no WHERE and no ORDER BY, so it returns every row in whatever
            // order the database yields.
            var selectAllStatement = "Select Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId From PaymentBankDetails ";
            var entities = new List<PaymentBankDetail>();

            try
            {
                PaymentBankDetail entity;
                var table = _currentDb.GetDataTable(selectAllStatement);
                // A null table is treated like an empty one and produces an empty list rather than
                // an exception.
                if (table != null)
                {
                    for (var i = 0; i < table.Rows.Count; i++)
                    {
                        entity = new PaymentBankDetail();
                        // As in Get, a NULL column that cannot be parsed leaves the property at its
                        // default value, so the row is still read.
                        if (!table.Rows[i].IsNull("Guid")) entity.Guid = new Guid(table.Rows[i]["Guid"].ToString());
                        if (!table.Rows[i].IsNull("Number")) entity.Number = Convert.ToInt32(table.Rows[i]["Number"].ToString());
                        if (!table.Rows[i].IsNull("SerieId")) entity.SerieId = Convert.ToInt32(table.Rows[i]["SerieId"].ToString());
                        if (!table.Rows[i].IsNull("DocumentTypeId")) entity.DocumentTypeId = Convert.ToInt32(table.Rows[i]["DocumentTypeId"].ToString());
                        if (!table.Rows[i].IsNull("PaymenttypeId")) entity.PaymenTypeId = Convert.ToInt32(table.Rows[i]["PaymenttypeId"].ToString());
                        // This column and the other string columns read without an IsNull check
                        // get an empty string for a NULL value, because DBNull.Value.ToString()
                        // returns String.Empty, while Get leaves them null.
                        entity.PaymentMechanism = table.Rows[i]["PaymentMechanism"].ToString();
                        if (!table.Rows[i].IsNull("DeferredDate")) entity.DeferredDate = Convert.ToDateTime(table.Rows[i]["DeferredDate"].ToString());
                        entity.AccountNumber = table.Rows[i]["AccountNumber"].ToString();
                        entity.CheckSequenceNumber = table.Rows[i]["CheckSequenceNumber"].ToString();
                        // Amount is also read without an IsNull check, so a NULL amount reaches
                        // StringUtils.StringToDecimal as an empty string.
                        entity.Amount = StringUtils.StringToDecimal(table.Rows[i]["Amount"].ToString());
                        entity.Observation = table.Rows[i]["Observation"].ToString();
                        if (!table.Rows[i].IsNull("ImageGuid")) entity.ImageGuid = new Guid(table.Rows[i]["ImageGuid"].ToString());
                        entity.BankKeyId = table.Rows[i]["BankKeyId"].ToString();
                        entity.BankDescription = table.Rows[i]["BankDescription"].ToString();
                        if (!table.Rows[i].IsNull("BusinessAccountId")) entity.BusinessAccountId = Convert.ToInt32(table.Rows[i]["BusinessAccountId"].ToString());
                        // One entity is added per row in table order, so the list has exactly as
                        // many items as the table has rows.
                        entities.Add(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                RalnoRa.Utils.Log.Write(ex);
                // The bare throw rethrows the logged exception with its original stack trace
                // intact.
                throw;
            }
            // Returned only when reading succeeded; on any error the exception propagates instead
            // of a partial list.
            return (entities);
        }
    }
}
