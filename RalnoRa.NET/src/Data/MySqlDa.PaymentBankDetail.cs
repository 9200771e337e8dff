/*
 * Inserts a payment bank detail record into PaymentBankDetails, binding each of the fifteen
 * columns from the matching PaymentBankDetail property and returning what ExecuteCommand reports;
 * failures are logged and rethrown.
 */
namespace RalnoRa.Data {
	using Entities;
	using System;
	using Utils;

	/// <summary>
	/// MySqlDA.PaymentBankDetail.cs
	/// MySQL specific data access methods
	/// Contains PaymentBankDetail Table methods
	/// </summary>
	public partial class MySqlDA : ISqlDA {
		#region PaymentBankDetailInsert

		/// <summary>
		/// Parameters are filled in the same order as the column list, and the placeholder names in
		/// the SQL must match the names given here. Guid and ImageGuid are sent as strings, while
		/// the other values, including DeferredDate and Amount, are handed to the driver as they
		/// are.
		/// </summary>
		public int PaymentBankDetailInsert(PaymentBankDetail bankDetail) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[15];
			string mySql = @"insert into PaymentBankDetails
                  (
                    Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId
                  )
                  values
                  (
                    @p_guid, @p_number, @p_serieId, @p_documentTypeId, @p_paymenttypeId, @p_paymentMechanism, @p_deferredDate, @p_accountNumber, @p_checkSequenceNumber, @p_amount,  @p_observation, @p_imageGuid, @p_bankKeyId, @p_bankDescription, @p_businessAccountId
                  )";
			try {

				// If bankDetail is null, this first member read throws inside the try, so the
				// failure is logged and rethrown before any database call.
				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_guid", bankDetail.Guid.ToString());
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_number", bankDetail.Number);
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_serieId", bankDetail.SerieId);
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_documentTypeId", bankDetail.DocumentTypeId);
				// The property is spelled PaymenTypeId while the parameter and column use
				// PaymenttypeId; only the parameter name has to match the SQL text.
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_paymenttypeId", bankDetail.PaymenTypeId);
				commandParameters[5] = new MySqlConnector.MySqlParameter("@p_paymentMechanism", bankDetail.PaymentMechanism);
				commandParameters[6] = new MySqlConnector.MySqlParameter("@p_deferredDate", bankDetail.DeferredDate);
				commandParameters[7] = new MySqlConnector.MySqlParameter("@p_accountNumber", bankDetail.AccountNumber);
				commandParameters[8] = new MySqlConnector.MySqlParameter("@p_checkSequenceNumber", bankDetail.CheckSequenceNumber);
				commandParameters[9] = new MySqlConnector.MySqlParameter("@p_amount", bankDetail.Amount);
				commandParameters[10] = new MySqlConnector.MySqlParameter("@p_observation", bankDetail.Observation);
				commandParameters[11] = new MySqlConnector.MySqlParameter("@p_imageGuid", bankDetail.ImageGuid.ToString());
				commandParameters[12] = new MySqlConnector.MySqlParameter("@p_bankKeyId", bankDetail.BankKeyId);
				commandParameters[13] = new MySqlConnector.MySqlParameter("@p_bankDescription", bankDetail.BankDescription);
				commandParameters[14] = new MySqlConnector.MySqlParameter("@p_businessAccountId", bankDetail.BusinessAccountId);

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion
	}
}
