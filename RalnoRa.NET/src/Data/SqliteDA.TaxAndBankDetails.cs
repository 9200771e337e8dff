/*
 * Stores and reads three kinds of records in SQLite through the ExecuteCommand, GetDataRow and
 * GetDataTable helpers that the partial SqliteDA class shares: receipt tax details keyed by an
 * integer Id and grouped under a receipt body by IdBody, payment bank details keyed by a Guid kept
 * as text, and a read-only list of regions joined to their countries. Every insert, update and
 * delete binds its values as named SqliteParameter objects and hands back whatever int
 * ExecuteCommand returns. Reads turn each column to text and convert it back to the entity's type.
 * Most methods log a failure with Log.Write and rethrow it; the region list has no handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using Mono.Data.Sqlite;
using RalnoRa.Utils;
using System.Collections.Concurrent;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        #region Receipt TaxDetail

        /// <summary>
        /// Adds one tax-detail row for a receipt body, carrying up to two taxes
        /// (TaxId/TaxValue/TaxAmount and the Second* trio) plus currency and total figures, all
        /// taken as they stand from receiptTaxDetail.
        /// </summary>
        public int ReceiptTaxDetailInsert(ReceiptTaxDetailBE receiptTaxDetail)
        {
            // Fifteen slots: one for each of the fourteen inserted columns, plus @p_id in slot 0.
            SqliteParameter[] parameters = new SqliteParameter[15];

            // Id is not among the inserted columns, so this statement does not write
            // receiptTaxDetail.Id; each remaining column has a placeholder of the same name.
            string sql = @"insert into ReceiptsTaxDetails
                  (
                    IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue
                  )
                  values
                  (
                    @p_idBody, @p_taxId, @p_taxValue, @p_currencyId, @p_currencyRate, @p_totalIncome, @p_totalTaxes, @p_netAmount, @p_dueValue, @p_total, @p_taxAmount, @p_secondTaxAmount, @p_secondTaxId, @p_secondTaxValue
                  )";

            try
            {
                parameters[0] = new SqliteParameter("@p_id", receiptTaxDetail.Id);
                parameters[1] = new SqliteParameter("@p_idBody", receiptTaxDetail.IdBody);
                parameters[2] = new SqliteParameter("@p_taxId", receiptTaxDetail.TaxId);
                parameters[3] = new SqliteParameter("@p_taxValue", receiptTaxDetail.TaxValue);
                parameters[4] = new SqliteParameter("@p_currencyId", receiptTaxDetail.CurrencyId);
                parameters[5] = new SqliteParameter("@p_currencyRate", receiptTaxDetail.CurrencyRate);
                parameters[6] = new SqliteParameter("@p_totalIncome", receiptTaxDetail.TotalIncome);
                parameters[7] = new SqliteParameter("@p_totalTaxes", receiptTaxDetail.TotalTaxes);
                parameters[8] = new SqliteParameter("@p_netAmount", receiptTaxDetail.NetAmount);
                parameters[9] = new SqliteParameter("@p_dueValue", receiptTaxDetail.DueValue);
                parameters[10] = new SqliteParameter("@p_total", receiptTaxDetail.Total);
                parameters[11] = new SqliteParameter("@p_taxAmount", receiptTaxDetail.TaxAmount);
                parameters[12] = new SqliteParameter("@p_secondTaxAmount", receiptTaxDetail.SecondTaxAmount);
                parameters[13] = new SqliteParameter("@p_secondTaxId", receiptTaxDetail.SecondTaxId);
                parameters[14] = new SqliteParameter("@p_secondTaxValue", receiptTaxDetail.SecondTaxValue);


                // The int from ExecuteCommand is passed straight back to the caller with no check
                // here.
                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                // The exception is logged first and then rethrown, so callers still see the
                // failure.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites all fourteen data columns of the row whose Id equals receiptTaxDetail.Id; any
        /// property left at its default is written as that default.
        /// </summary>
        public int ReceiptTaxDetailUpdate(ReceiptTaxDetailBE receiptTaxDetail)
        {
            SqliteParameter[] parameters = new SqliteParameter[15];
            // Rows are matched on Id only, so a detail whose Id matches no row changes nothing and
            // raises no error here.
            string sql = @"update ReceiptsTaxDetails
                  set
                    IdBody = @p_idBody, TaxId = @p_taxId, TaxValue = @p_taxValue, CurrencyId = @p_currencyId, 
					CurrencyRate = @p_currencyRate, TotalIncome = @p_totalIncome, TotalTaxes = @p_totalTaxes, 
					NetAmount = @p_netAmount, DueValue = @p_dueValue,Total = @p_total, TaxAmount = @p_taxAmount , SecondTaxAmount = @p_secondTaxAmount,
					SecondTaxId = @p_secondTaxId, SecondTaxValue = @p_secondTaxValue
                  Where Id = @p_id;";

            try
            {
                parameters[0] = new SqliteParameter("@p_id", receiptTaxDetail.Id);
                parameters[1] = new SqliteParameter("@p_idBody", receiptTaxDetail.IdBody);
                parameters[2] = new SqliteParameter("@p_taxId", receiptTaxDetail.TaxId);
                parameters[3] = new SqliteParameter("@p_taxValue", receiptTaxDetail.TaxValue);
                parameters[4] = new SqliteParameter("@p_currencyId", receiptTaxDetail.CurrencyId);
                parameters[5] = new SqliteParameter("@p_currencyRate", receiptTaxDetail.CurrencyRate);
                parameters[6] = new SqliteParameter("@p_totalIncome", receiptTaxDetail.TotalIncome);
                parameters[7] = new SqliteParameter("@p_totalTaxes", receiptTaxDetail.TotalTaxes);
                parameters[8] = new SqliteParameter("@p_netAmount", receiptTaxDetail.NetAmount);
                parameters[9] = new SqliteParameter("@p_dueValue", receiptTaxDetail.DueValue);
                parameters[10] = new SqliteParameter("@p_total", receiptTaxDetail.Total);
                parameters[11] = new SqliteParameter("@p_taxAmount", receiptTaxDetail.TaxAmount);
                parameters[12] = new SqliteParameter("@p_secondTaxAmount", receiptTaxDetail.SecondTaxAmount);
                parameters[13] = new SqliteParameter("@p_secondTaxId", receiptTaxDetail.SecondTaxId);
                parameters[14] = new SqliteParameter("@p_secondTaxValue", receiptTaxDetail.SecondTaxValue);


                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes the row with receiptTaxDetail.Id; no other property of the argument is read.
        /// </summary>
        public int ReceiptTaxDetailDelete(ReceiptTaxDetailBE receiptTaxDetail)
        {
            SqliteParameter[] parameters = new SqliteParameter[1];

            string sql = @"delete from ReceiptsTaxDetails
                  Where Id = @p_id;";

            try
            {

                parameters[0] = new SqliteParameter("@p_id", receiptTaxDetail.Id);

                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one tax detail by Id and returns null when GetDataRow finds no row.
        /// </summary>
        public ReceiptTaxDetailBE ReceiptTaxDetailSelect(int id)
        {
            SqliteParameter[] parameters = new SqliteParameter[1];
            DataRow dr;
            ReceiptTaxDetailBE b;

            // Id is not selected because the caller already supplies it and it is copied onto the
            // result further down.
            string sql = @"select
                    IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue
                  from ReceiptsTaxDetails
                  Where Id = @p_id";

            try
            {

        		parameters[0] = new SqliteParameter ("@p_id", id);
		        // A null DataRow is taken to mean no matching row, which this method turns into a
		        // null result.
		        dr = GetDataRow(sql,  parameters);

                if (dr != null)
                {
                    b = new ReceiptTaxDetailBE();
                    // Id comes from the argument, not from the row, since the select list leaves
                    // it out.
                    b.Id = id;
                    // Each field follows one pattern: a database NULL becomes 0, and otherwise the
                    // value is turned into text and parsed back. For example, a stored IdBody of
                    // 42 becomes "42" and then 42, while a NULL TaxId gives TaxId 0.
                    if (!dr.IsNull("IdBody")) { b.IdBody = Convert.ToInt32(dr["IdBody"].ToString()); } else { b.IdBody = 0; }
                    if (!dr.IsNull("TaxId")) { b.TaxId = Convert.ToInt32(dr["TaxId"].ToString()); } else { b.TaxId = 0; }
                    // Decimal columns are parsed with StringUtils.StringToDecimal rather than
                    // Convert, so their parsing rules are set by that helper.
                    if (!dr.IsNull("TaxValue")) { b.TaxValue = StringUtils.StringToDecimal(dr["TaxValue"].ToString()); } else { b.TaxValue = 0; }
                    if (!dr.IsNull("CurrencyId")) { b.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString()); } else { b.CurrencyId = 0; }
                    if (!dr.IsNull("CurrencyRate")) { b.CurrencyRate = StringUtils.StringToDecimal(dr["CurrencyRate"].ToString()); } else { b.CurrencyRate = 0; }
                    if (!dr.IsNull("TotalIncome")) { b.TotalIncome = StringUtils.StringToDecimal(dr["TotalIncome"].ToString()); } else { b.TotalIncome = 0; }
                    if (!dr.IsNull("TotalTaxes")) { b.TotalTaxes = StringUtils.StringToDecimal(dr["TotalTaxes"].ToString()); } else { b.TotalTaxes = 0; }
                    if (!dr.IsNull("NetAmount")) { b.NetAmount = StringUtils.StringToDecimal(dr["NetAmount"].ToString()); } else { b.NetAmount = 0; }
                    if (!dr.IsNull("DueValue")) { b.DueValue = StringUtils.StringToDecimal(dr["DueValue"].ToString()); } else { b.DueValue = 0; }
                    if (!dr.IsNull("Total")) { b.Total = StringUtils.StringToDecimal(dr["Total"].ToString()); } else { b.Total = 0; }
                    if (!dr.IsNull("TaxAmount")) { b.TaxAmount = StringUtils.StringToDecimal(dr["TaxAmount"].ToString()); } else { b.TaxAmount = 0; }
                    if (!dr.IsNull("SecondTaxAmount")) { b.SecondTaxAmount = StringUtils.StringToDecimal(dr["SecondTaxAmount"].ToString()); } else { b.SecondTaxAmount = 0; }
                    if (!dr.IsNull("SecondTaxId")) { b.SecondTaxId = Convert.ToInt32(dr["SecondTaxId"].ToString()); } else { b.SecondTaxId = 0; }
                    if (!dr.IsNull("SecondTaxValue")) { b.SecondTaxValue = StringUtils.StringToDecimal(dr["SecondTaxValue"].ToString()); } else { b.SecondTaxValue = 0; }

                    return b;
                }
                else
                    return null;                
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }            
        }

        /// <summary>
        /// Loads every tax detail that belongs to the given receipt body, one entity per matching
        /// row, in the order GetDataTable returns them.
        /// </summary>
        public List<ReceiptTaxDetailBE> ReceiptTaxDetailSelect(ReceiptBodyBE body)
        {
            List<ReceiptTaxDetailBE> retVal = new List<ReceiptTaxDetailBE>();
            ReceiptTaxDetailBE b;

            DataTable dt;

            // The body's Id is joined straight into the SQL text rather than bound as a parameter.
            // body.Id is read here, before the try, so a null body throws without going through
            // Log.Write.
            string sql = "select Id, IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue from ReceiptsTaxDetails where IdBody = "+body.Id.ToString()+";";

            try
            {

                dt = GetDataTable(sql);
                // A null DataTable is treated like no rows, so the method still returns an empty
                // list.
                if (dt != null)
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        b = new ReceiptTaxDetailBE();
                        // Id is converted without a NULL check, unlike the other fields.
                        b.Id = Convert.ToInt32(dr["Id"].ToString());
                        // IdBody is taken from body.Id instead of the row; the where clause makes
                        // the two equal.
                        b.IdBody = body.Id;
                        if (!dr.IsNull("TaxId")) { b.TaxId = Convert.ToInt32(dr["TaxId"].ToString()); } else { b.TaxId = 0; }
                        if (!dr.IsNull("TaxValue")) { b.TaxValue = StringUtils.StringToDecimal(dr["TaxValue"].ToString()); } else { b.TaxValue = 0; }
                        if (!dr.IsNull("CurrencyId")) { b.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString()); } else { b.CurrencyId = 0; }
                        if (!dr.IsNull("CurrencyRate")) { b.CurrencyRate = StringUtils.StringToDecimal(dr["CurrencyRate"].ToString()); } else { b.CurrencyRate = 0; }
                        if (!dr.IsNull("TotalIncome")) { b.TotalIncome = StringUtils.StringToDecimal(dr["TotalIncome"].ToString()); } else { b.TotalIncome = 0; }
                        if (!dr.IsNull("TotalTaxes")) { b.TotalTaxes = StringUtils.StringToDecimal(dr["TotalTaxes"].ToString()); } else { b.TotalTaxes = 0; }
                        if (!dr.IsNull("NetAmount")) { b.NetAmount = StringUtils.StringToDecimal(dr["NetAmount"].ToString()); } else { b.NetAmount = 0; }
                        if (!dr.IsNull("DueValue")) { b.DueValue = StringUtils.StringToDecimal(dr["DueValue"].ToString()); } else { b.DueValue = 0; }
                        if (!dr.IsNull("Total")) { b.Total = StringUtils.StringToDecimal(dr["Total"].ToString()); } else { b.Total = 0; }
                        if (!dr.IsNull("TaxAmount")) { b.TaxAmount = StringUtils.StringToDecimal(dr["TaxAmount"].ToString()); } else { b.TaxAmount = 0; }
                        if (!dr.IsNull("SecondTaxAmount")) { b.SecondTaxAmount = StringUtils.StringToDecimal(dr["SecondTaxAmount"].ToString()); } else { b.SecondTaxAmount = 0; }
                        if (!dr.IsNull("SecondTaxId")) { b.SecondTaxId = Convert.ToInt32(dr["SecondTaxId"].ToString()); } else { b.SecondTaxId = 0; }
                        if (!dr.IsNull("SecondTaxValue")) { b.SecondTaxValue = StringUtils.StringToDecimal(dr["SecondTaxValue"].ToString()); } else { b.SecondTaxValue = 0; }

                        retVal.Add(b);
                    }

                // The list is never null: no matching rows gives an empty list.
                return retVal;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }


        }

        #endregion


        #region PaymentBankDetail

        /// <summary>
        /// Adds one bank-payment record identified by its Guid, with the document it belongs to
        /// given by Number, SerieId and DocumentTypeId. Each parameter is declared with an explicit
        /// DbType before its value is set.
        /// </summary>
        public int PaymentBankDetailInsert(PaymentBankDetail bankDetail)
        {
            SqliteParameter[] parameters = new SqliteParameter[15];

            string sql = @"insert into PaymentBankDetails
                  (
                    Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId
                  )
                  values
                  (
                    @p_guid, @p_number, @p_serieId, @p_documentTypeId, @p_paymenttypeId, @p_paymentMechanism, @p_deferredDate, @p_accountNumber, @p_checkSequenceNumber, @p_amount,  @p_observation, @p_imageGuid, @p_bankKeyId, @p_bankDescription, @p_businessAccountId
                  )";

            try
            {
		        // Placeholders are matched by name, so the order of this array does not have to
		        // follow the column list.
		        parameters[0] = new SqliteParameter ("@p_guid", DbType.String);
		        // The Guid is stored as its string form; PaymentBankDetailSelect looks rows up by
		        // that same string form.
		        parameters[0].Value = bankDetail.Guid.ToString ();

		        parameters[1] = new SqliteParameter ("@p_number", DbType.Int32);
		        parameters[1].Value = bankDetail.Number;

		        parameters[2] = new SqliteParameter ("@p_serieId", DbType.Int32);
		        parameters[2].Value = bankDetail.SerieId;

		        parameters[3] = new SqliteParameter ("@p_documentTypeId", DbType.Int32);
		        parameters[3].Value = bankDetail.DocumentTypeId;

		        parameters[4] = new SqliteParameter ("@p_paymenttypeId", DbType.Int32);
		        // The property PaymenTypeId feeds the column PaymenttypeId; the two spellings
		        // differ.
		        parameters[4].Value = bankDetail.PaymenTypeId;

		        parameters[5] = new SqliteParameter ("@p_paymentMechanism", DbType.String);
		        parameters[5].Value = bankDetail.PaymentMechanism;

		        // DeferredDate is bound as a DateTime; reading it back goes through text and
		        // Convert.ToDateTime.
		        parameters[6] = new SqliteParameter ("@p_deferredDate", DbType.DateTime);
		        parameters[6].Value = bankDetail.DeferredDate;

		        parameters[7] = new SqliteParameter ("@p_accountNumber", DbType.String);
		        parameters[7].Value = bankDetail.AccountNumber;

		        parameters[8] = new SqliteParameter ("@p_checkSequenceNumber", DbType.String);
		        parameters[8].Value = bankDetail.CheckSequenceNumber;

		        // Amount is bound as Decimal and read back through StringUtils.StringToDecimal.
		        parameters[9] = new SqliteParameter ("@p_amount", DbType.Decimal);
		        parameters[9].Value = bankDetail.Amount;

		        parameters[10] = new SqliteParameter ("@p_observation", DbType.String);
		        parameters[10].Value = bankDetail.Observation;

		        parameters[11] = new SqliteParameter ("@p_imageGuid", DbType.String);
		        // ImageGuid is also stored as text, and the select parses it back with new Guid.
		        parameters[11].Value = bankDetail.ImageGuid.ToString ();

		        parameters[12] = new SqliteParameter ("@p_bankKeyId", DbType.String);
		        parameters[12].Value = bankDetail.BankKeyId;

		        parameters[13] = new SqliteParameter ("@p_bankDescription", DbType.String);
		        parameters[13].Value = bankDetail.BankDescription;

		        parameters[14] = new SqliteParameter ("@p_businessAccountId", DbType.Int32);
		        parameters[14].Value = bankDetail.BusinessAccountId;

                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites the record with the same Guid, replacing all fourteen other columns with the
        /// values in bankDetail.
        /// </summary>
        public int PaymentBankDetailUpdate(PaymentBankDetail bankDetail)
        {
            SqliteParameter[] parameters = new SqliteParameter[15];
            // Guid is used only in the where clause and is never changed, so a record's Guid stays
            // fixed once inserted.
            string sql = @"
                    update PaymentBankDetails
                    set
                        Number = @p_number, SerieId = @p_serieId, DocumentTypeId = @p_documentTypeId, 
                        PaymenttypeId = @p_paymenttypeId, PaymentMechanism = @p_paymentMechanism, DeferredDate = @p_deferredDate, AccountNumber = @p_accountNumber, CheckSequenceNumber = @p_checkSequenceNumber, Amount = @p_amount,  Observation = @p_observation, ImageGuid = @p_imageGuid, BankKeyId = @p_bankKeyId, BankDescription = @p_bankDescription, BusinessAccountId = @p_businessAccountId
                    where  
                        Guid = @p_guid;";

            try
            {
		        // The Guid is bound in the same string form the insert used, so the where clause
		        // can match the stored text.
		        parameters[0] = new SqliteParameter ("@p_guid", DbType.String);
		        parameters[0].Value = bankDetail.Guid.ToString ();

		        parameters[1] = new SqliteParameter ("@p_number", DbType.Int32);
		        parameters[1].Value = bankDetail.Number;

		        parameters[2] = new SqliteParameter ("@p_serieId", DbType.Int32);
		        parameters[2].Value = bankDetail.SerieId;

		        parameters[3] = new SqliteParameter ("@p_documentTypeId", DbType.Int32);
		        parameters[3].Value = bankDetail.DocumentTypeId;

		        parameters[4] = new SqliteParameter ("@p_paymenttypeId", DbType.Int32);
		        parameters[4].Value = bankDetail.PaymenTypeId;

		        parameters[5] = new SqliteParameter ("@p_paymentMechanism", DbType.String);
		        parameters[5].Value = bankDetail.PaymentMechanism;

		        parameters[6] = new SqliteParameter ("@p_deferredDate", DbType.DateTime);
		        parameters[6].Value = bankDetail.DeferredDate;

		        parameters[7] = new SqliteParameter ("@p_accountNumber", DbType.String);
		        parameters[7].Value = bankDetail.AccountNumber;

		        parameters[8] = new SqliteParameter ("@p_checkSequenceNumber", DbType.String);
		        parameters[8].Value = bankDetail.CheckSequenceNumber;

		        parameters[9] = new SqliteParameter ("@p_amount", DbType.Decimal);
		        parameters[9].Value = bankDetail.Amount;

		        parameters[10] = new SqliteParameter ("@p_observation", DbType.String);
		        parameters[10].Value = bankDetail.Observation;

		        parameters[11] = new SqliteParameter ("@p_imageGuid", DbType.String);
		        parameters[11].Value = bankDetail.ImageGuid.ToString ();

		        parameters[12] = new SqliteParameter ("@p_bankKeyId", DbType.String);
		        parameters[12].Value = bankDetail.BankKeyId;

		        parameters[13] = new SqliteParameter ("@p_bankDescription", DbType.String);
		        parameters[13].Value = bankDetail.BankDescription;

		        parameters[14] = new SqliteParameter ("@p_businessAccountId", DbType.Int32);
		        parameters[14].Value = bankDetail.BusinessAccountId;

                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes every bank-payment row for one document, identified by Number, SerieId and
        /// DocumentTypeId together. If several rows share that three-part key, all of them are
        /// removed.
        /// </summary>
        public int PaymentBankDetailDelete(int number, int serieId, int DocumentTypeId)
        {
            SqliteParameter[] parameters = new SqliteParameter[3];

            string sql = @"
                    delete from PaymentBankDetails
                    where  
                        Number = @p_number and SerieId = @p_serieId and DocumentTypeId = @p_documentTypeId;";

            try
            {

                // All three values are bound as Int32 and must all match for a row to be deleted.
                parameters[0] = new SqliteParameter("@p_number", DbType.Int32);
                parameters[0].Value = number;

                parameters[1] = new SqliteParameter("@p_serieId", DbType.Int32);
                parameters[1].Value = serieId;

                parameters[2] = new SqliteParameter("@p_documentTypeId", DbType.Int32);
                parameters[2].Value = DocumentTypeId;

                return ExecuteCommand(sql,  parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the single record whose Guid column matches bankDetail.Guid; no other property
        /// is read.
        /// </summary>
        public int PaymentBankDetailDelete(PaymentBankDetail bankDetail)
        {
            SqliteParameter[] parameters = new SqliteParameter[1];

            string sql = @"
                    delete from PaymentBankDetails
                    where  
                        Guid = @p_guid;";

            try
            {

                parameters[0] = new SqliteParameter("@p_guid", DbType.String);
                // The Guid property itself is set as the value, with the parameter declared as
                // DbType.String.
                parameters[0].Value = bankDetail.Guid;

                return ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one bank-payment record by Guid, or returns null when no row matches.
        /// </summary>
        public PaymentBankDetail PaymentBankDetailSelect(Guid guid)
        {
            SqliteParameter[] parameters = new SqliteParameter[1];

            string sql = @"Select Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId From PaymentBankDetails Where Guid = @p_guid;";

            try
            {
		        // The Guid is turned into its string form so it compares against the text written
		        // by the insert.
		        parameters[0] = new SqliteParameter ("@p_guid", guid.ToString());

		        DataRow dr = GetDataRow(sql,  parameters);

                // bd starts as null and is only created when a row comes back, which gives the
                // null result for a missing Guid.
                PaymentBankDetail bd = null;
                if (dr != null)
                {
                    bd = new PaymentBankDetail();

                    // A NULL column leaves the property as the constructor set it; it is not reset
                    // to 0 as in ReceiptTaxDetailSelect. new Guid throws FormatException if the
                    // stored text is not a valid Guid, and that exception is logged and rethrown.
                    if (!dr.IsNull("Guid")) { bd.Guid = new Guid(dr["Guid"].ToString()); }

                    if (!dr.IsNull("Number")) { bd.Number = Convert.ToInt32(dr["Number"].ToString()); }

                    if (!dr.IsNull("SerieId")) { bd.SerieId = Convert.ToInt32(dr["SerieId"].ToString()); }

                    if (!dr.IsNull("DocumentTypeId")) { bd.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString()); }

                    if (!dr.IsNull("PaymenttypeId")) { bd.PaymenTypeId = Convert.ToInt32(dr["PaymenttypeId"].ToString()); }

                    if (!dr.IsNull("PaymentMechanism")) { bd.PaymentMechanism = dr["PaymentMechanism"].ToString(); }

                    // Convert.ToDateTime on a string parses with the current culture, so the text
                    // form of the stored date must be one that culture accepts.
                    if (!dr.IsNull("DeferredDate")) { bd.DeferredDate = Convert.ToDateTime(dr["DeferredDate"].ToString()); }

                    if (!dr.IsNull("AccountNumber")) { bd.AccountNumber = dr["AccountNumber"].ToString(); }

                    if (!dr.IsNull("CheckSequenceNumber")) { bd.CheckSequenceNumber = dr["CheckSequenceNumber"].ToString(); }

                    // The amount goes through text and StringUtils.StringToDecimal, the same as
                    // the receipt tax fields.
                    if (!dr.IsNull("Amount")) { bd.Amount = StringUtils.StringToDecimal(dr["Amount"].ToString()); }

                    if (!dr.IsNull("Observation")) { bd.Observation = dr["Observation"].ToString(); }

                    // ImageGuid is parsed the same way as Guid, so malformed stored text fails the
                    // whole read.
                    if (!dr.IsNull("ImageGuid")) { bd.ImageGuid = new Guid(dr["ImageGuid"].ToString()); }

                    if (!dr.IsNull("BankKeyId")) { bd.BankKeyId = dr["BankKeyId"].ToString(); }

                    if (!dr.IsNull("BankDescription")) { bd.BankDescription = dr["BankDescription"].ToString(); }

                    if (!dr.IsNull("BusinessAccountId")) { bd.BusinessAccountId = Convert.ToInt32(dr["BusinessAccountId"].ToString()); }


                }
                // Returns either the filled entity or null, never an empty object.
                return bd;
		        
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion



         #region XConfigMaster

    		/// <summary>
    		/// Builds the full list of regions, each carrying its country's description in
    		/// CountryDescriptionHolder.
    		/// </summary>
    		public List <XConfigRegionBE> GetXConfigRegionList()
    		{
        		List <XConfigRegionBE> retVal = new List <XConfigRegionBE>();

        		DataTable dt;
        		// The left join keeps regions whose CountryId matches no country, and those rows
        		// have no country description. Rows come back sorted by region Id in ascending
        		// order.
        		string sql = "select XConfigRegions.Id as Id,XConfigRegions.KeyId as KeyId,XConfigRegions.CountryId as CountryId,XConfigRegions.Description as Description, XConfigCountries.Description as CountryDescriptionHolder from XConfigRegions left join XConfigCountries on XConfigRegions.CountryId = XConfigCountries.Id order by Id;";

        		// There is no try/catch in this method, so any failure from GetDataTable or a
        		// conversion goes straight to the caller without being logged.
        		dt = GetDataTable(sql);
        		
        		XConfigRegionBE configRegionBE = null;
        		
        		// When GetDataTable returns null, the loop is skipped and an empty list is
        		// returned.
        		if (dt != null){
            		for (int i = 0; i < dt.Rows.Count; i++) {
                		// A new object is made for each row, so every list entry is separate even
                		// though the variable is declared outside the loop.
                		configRegionBE = new XConfigRegionBE();
                		configRegionBE.Id=Convert.ToInt32(dt.Rows[i]["Id"].ToString());
                		configRegionBE.KeyId =dt.Rows[i]["KeyId"].ToString();
                		configRegionBE.Description =dt.Rows[i]["Description"].ToString();
                		// CountryId goes through text and Convert.ToInt32, the same as Id.
                		configRegionBE.CountryId =Convert.ToInt32(dt.Rows[i]["CountryId"].ToString());
                		configRegionBE.CountryDescriptionHolder =dt.Rows[i]["CountryDescriptionHolder"].ToString();
                		
                		retVal.Add(configRegionBE);
                		
            		}
        		}
        		
        		return retVal;
    		}

    #endregion


    }
}
