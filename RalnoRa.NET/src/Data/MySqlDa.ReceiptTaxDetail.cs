/*
 * Reads and writes ReceiptsTaxDetails rows, each tied to one receipt body line through IdBody and
 * holding columns for a first and a second tax together with currency and amount totals. Insert,
 * update and delete bind the entity's values as parameters and return what ExecuteCommand reports.
 * Two selects map rows into ReceiptTaxDetailBE: one fetches a single row by Id, the other every
 * row belonging to one ReceiptBodyBE. In both selects a NULL column becomes 0 or 0m rather than
 * failing, and exceptions inside the try blocks are logged and rethrown.
 */
namespace RalnoRa.Data {
	using Entities;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Utils;

	/// <summary>
	/// MySqlDA.ReceiptTaxDetail.cs
	/// MySQL specific data access methods
	/// Contains ReceiptTaxDetail Table methods
	/// </summary>
	public partial class MySqlDA : ISqlDA {
		#region ReceiptTaxDetailInsert

		/// <summary>
		/// The column list names fourteen columns and leaves out Id, so the stored Id is not taken
		/// from receiptTaxDetail, and nothing is written back into the entity after the insert.
		/// </summary>
		public int ReceiptTaxDetailInsert(ReceiptTaxDetailBE receiptTaxDetail) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[15];
			string mySql = @"insert into ReceiptsTaxDetails
                  (
                    IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue
                  )
                  values
                  (
                    @p_idBody, @p_taxId, @p_taxValue, @p_currencyId, @p_currencyRate, @p_totalIncome, @p_totalTaxes, @p_netAmount, @p_dueValue, @p_total, @p_taxAmount, @p_secondTaxAmount, @p_secondTaxId, @p_secondTaxValue
                  )";
			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_id", receiptTaxDetail.Id);
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_idBody", receiptTaxDetail.IdBody);
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_taxId", receiptTaxDetail.TaxId);
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_taxValue", receiptTaxDetail.TaxValue);
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_currencyId", receiptTaxDetail.CurrencyId);
				commandParameters[5] = new MySqlConnector.MySqlParameter("@p_currencyRate", receiptTaxDetail.CurrencyRate);
				commandParameters[6] = new MySqlConnector.MySqlParameter("@p_totalIncome", receiptTaxDetail.TotalIncome);
				commandParameters[7] = new MySqlConnector.MySqlParameter("@p_totalTaxes", receiptTaxDetail.TotalTaxes);
				commandParameters[8] = new MySqlConnector.MySqlParameter("@p_netAmount", receiptTaxDetail.NetAmount);
				commandParameters[9] = new MySqlConnector.MySqlParameter("@p_dueValue", receiptTaxDetail.DueValue);
				commandParameters[10] = new MySqlConnector.MySqlParameter("@p_total", receiptTaxDetail.Total);
				commandParameters[11] = new MySqlConnector.MySqlParameter("@p_taxAmount", receiptTaxDetail.TaxAmount);
				commandParameters[12] = new MySqlConnector.MySqlParameter("@p_secondTaxAmount", receiptTaxDetail.SecondTaxAmount);
				commandParameters[13] = new MySqlConnector.MySqlParameter("@p_secondTaxId", receiptTaxDetail.SecondTaxId);
				commandParameters[14] = new MySqlConnector.MySqlParameter("@p_secondTaxValue", receiptTaxDetail.SecondTaxValue);

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion

		#region ReceiptTaxDetailUpdate

		/// <summary>
		/// Every data column of the row whose Id matches is overwritten from receiptTaxDetail, so
		/// the caller should pass a fully loaded entity: a property left at its default, such as
		/// TaxAmount 0m, replaces the stored value. IdBody is also rewritten, which can move the
		/// row to another body line.
		/// </summary>
		public int ReceiptTaxDetailUpdate(ReceiptTaxDetailBE receiptTaxDetail) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[15];
			string mySql = @"update ReceiptsTaxDetails
                  set
                    IdBody = @p_idBody, TaxId = @p_taxId, TaxValue = @p_taxValue, CurrencyId = @p_currencyId, 
					CurrencyRate = @p_currencyRate, TotalIncome = @p_totalIncome, TotalTaxes = @p_totalTaxes, 
					NetAmount = @p_netAmount, DueValue = @p_dueValue, Total = @p_total, TaxAmount = @p_taxAmount, SecondTaxAmount = @p_secondTaxAmount, 
					SecondTaxId = @p_secondTaxId, SecondTaxValue = @p_secondTaxValue
                  Where Id = @p_id;";
			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_id", receiptTaxDetail.Id);
				commandParameters[1] = new MySqlConnector.MySqlParameter("@p_idBody", receiptTaxDetail.IdBody);
				commandParameters[2] = new MySqlConnector.MySqlParameter("@p_taxId", receiptTaxDetail.TaxId);
				commandParameters[3] = new MySqlConnector.MySqlParameter("@p_taxValue", receiptTaxDetail.TaxValue);
				commandParameters[4] = new MySqlConnector.MySqlParameter("@p_currencyId", receiptTaxDetail.CurrencyId);
				commandParameters[5] = new MySqlConnector.MySqlParameter("@p_currencyRate", receiptTaxDetail.CurrencyRate);
				commandParameters[6] = new MySqlConnector.MySqlParameter("@p_totalIncome", receiptTaxDetail.TotalIncome);
				commandParameters[7] = new MySqlConnector.MySqlParameter("@p_totalTaxes", receiptTaxDetail.TotalTaxes);
				commandParameters[8] = new MySqlConnector.MySqlParameter("@p_netAmount", receiptTaxDetail.NetAmount);
				commandParameters[9] = new MySqlConnector.MySqlParameter("@p_dueValue", receiptTaxDetail.DueValue);
				commandParameters[10] = new MySqlConnector.MySqlParameter("@p_total", receiptTaxDetail.Total);
				commandParameters[11] = new MySqlConnector.MySqlParameter("@p_taxAmount", receiptTaxDetail.TaxAmount);
				commandParameters[12] = new MySqlConnector.MySqlParameter("@p_secondTaxAmount", receiptTaxDetail.SecondTaxAmount);
				commandParameters[13] = new MySqlConnector.MySqlParameter("@p_secondTaxId", receiptTaxDetail.SecondTaxId);
				commandParameters[14] = new MySqlConnector.MySqlParameter("@p_secondTaxValue", receiptTaxDetail.SecondTaxValue);

				// A null receiptTaxDetail fails on the first property read inside the try and is
				// logged and rethrown.
				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion

		#region ReceiptTaxDetailDelete

		/// <summary>
		/// Only the entity's Id is used; its other properties are ignored.
		/// </summary>
		public int ReceiptTaxDetailDelete(ReceiptTaxDetailBE receiptTaxDetail) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[1];
			string mySql = @"delete from ReceiptsTaxDetails
                  Where Id = @p_id;";
			try {

				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_id", receiptTaxDetail.Id);

				return ExecuteCommand(mySql, commandParameters);
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion
		#region ReceiptTaxDetailSelect

		/// <summary>
		/// Returns null when GetDataRow finds no row for id. The select list omits Id, so the
		/// returned entity takes it from the argument.
		/// </summary>
		public ReceiptTaxDetailBE ReceiptTaxDetailSelect(int id) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[1];
			DataRow myDataRow;
			ReceiptTaxDetailBE myReceiptTaxDetail;
			string mySql = @"select
                    IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue
                  from ReceiptsTaxDetails
                  Where Id = @p_id";

			try {
				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_id", id);
				myDataRow = GetDataRow(mySql, commandParameters);
				if (myDataRow != null) {
					myReceiptTaxDetail = new ReceiptTaxDetailBE();
					myReceiptTaxDetail.Id = id;
					// Each column is tested with IsNull before conversion. Integer columns fall
					// back to 0, and decimal columns, parsed from their text form through
					// StringUtils.StringToDecimal, fall back to 0m; a row with TaxId NULL
					// therefore yields TaxId 0.
					if (!myDataRow.IsNull("IdBody")) { myReceiptTaxDetail.IdBody = Convert.ToInt32(myDataRow["IdBody"].ToString()); } else { myReceiptTaxDetail.IdBody = 0; }
					if (!myDataRow.IsNull("TaxId")) { myReceiptTaxDetail.TaxId = Convert.ToInt32(myDataRow["TaxId"].ToString()); } else { myReceiptTaxDetail.TaxId = 0; }
					if (!myDataRow.IsNull("TaxValue")) { myReceiptTaxDetail.TaxValue = StringUtils.StringToDecimal(myDataRow["TaxValue"].ToString()); } else { myReceiptTaxDetail.TaxValue = 0m; }
					if (!myDataRow.IsNull("CurrencyId")) { myReceiptTaxDetail.CurrencyId = Convert.ToInt32(myDataRow["CurrencyId"].ToString()); } else { myReceiptTaxDetail.CurrencyId = 0; }
					if (!myDataRow.IsNull("CurrencyRate")) { myReceiptTaxDetail.CurrencyRate = StringUtils.StringToDecimal(myDataRow["CurrencyRate"].ToString()); } else { myReceiptTaxDetail.CurrencyRate = 0; }
					if (!myDataRow.IsNull("TotalIncome")) { myReceiptTaxDetail.TotalIncome = StringUtils.StringToDecimal(myDataRow["TotalIncome"].ToString()); } else { myReceiptTaxDetail.TotalIncome = 0m; }
					if (!myDataRow.IsNull("TotalTaxes")) { myReceiptTaxDetail.TotalTaxes = StringUtils.StringToDecimal(myDataRow["TotalTaxes"].ToString()); } else { myReceiptTaxDetail.TotalTaxes = 0m; }
					if (!myDataRow.IsNull("NetAmount")) { myReceiptTaxDetail.NetAmount = StringUtils.StringToDecimal(myDataRow["NetAmount"].ToString()); } else { myReceiptTaxDetail.NetAmount = 0m; }
					if (!myDataRow.IsNull("DueValue")) { myReceiptTaxDetail.DueValue = StringUtils.StringToDecimal(myDataRow["DueValue"].ToString()); } else { myReceiptTaxDetail.DueValue = 0m; }
					// No arithmetic relation among the amount columns is checked or computed here;
					// each value is copied as stored.
					if (!myDataRow.IsNull("Total")) { myReceiptTaxDetail.Total = StringUtils.StringToDecimal(myDataRow["Total"].ToString()); } else { myReceiptTaxDetail.Total = 0m; }
					if (!myDataRow.IsNull("TaxAmount")) { myReceiptTaxDetail.TaxAmount = StringUtils.StringToDecimal(myDataRow["TaxAmount"].ToString()); } else { myReceiptTaxDetail.TaxAmount = 0m; }
					if (!myDataRow.IsNull("SecondTaxAmount")) { myReceiptTaxDetail.SecondTaxAmount = StringUtils.StringToDecimal(myDataRow["SecondTaxAmount"].ToString()); } else { myReceiptTaxDetail.SecondTaxAmount = 0m; }
					if (!myDataRow.IsNull("SecondTaxId")) { myReceiptTaxDetail.SecondTaxId = Convert.ToInt32(myDataRow["SecondTaxId"].ToString()); } else { myReceiptTaxDetail.SecondTaxId = 0; }
					if (!myDataRow.IsNull("SecondTaxValue")) { myReceiptTaxDetail.SecondTaxValue = StringUtils.StringToDecimal(myDataRow["SecondTaxValue"].ToString()); } else { myReceiptTaxDetail.SecondTaxValue = 0m; }
					return myReceiptTaxDetail;
				} else {
					return null;
				}
			} catch (Exception ex) {
				Log.Write(ex);
				// The exception is logged here and rethrown, so callers still see the failure.
				throw ex;
			} finally {
			}
		}
		#endregion

		#region ReceiptTaxDetailSelect

		/// <summary>
		/// Returns every tax detail row whose IdBody equals body.Id, as an empty list when there
		/// are none. The id is written into the SQL text instead of being passed as a parameter, so
		/// for body.Id 7 the command ends with "where IdBody = 7;", and GetDataTable is called
		/// without parameters.
		/// </summary>
		public List<ReceiptTaxDetailBE> ReceiptTaxDetailSelect(ReceiptBodyBE body) {
			List<ReceiptTaxDetailBE> retVal = new List<ReceiptTaxDetailBE>();
			ReceiptTaxDetailBE myReceiptTaxDetail;
			DataTable myDataTable;
			// The string is built before the try, so a null body throws here without passing
			// through Log.Write.
			string mySql = $"select Id, IdBody, TaxId, TaxValue, CurrencyId, CurrencyRate, TotalIncome, TotalTaxes, NetAmount, DueValue, Total, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue from ReceiptsTaxDetails where IdBody = { body.Id };";

			try {
				myDataTable = GetDataTable(mySql);
				// A null table is handled like an empty result.
				if (myDataTable != null) {
					foreach (DataRow myDataRow in myDataTable.Rows) {
						myReceiptTaxDetail = new ReceiptTaxDetailBE();
						// Id is read for each row, because rows here are located by body rather
						// than by Id.
						myReceiptTaxDetail.Id = Convert.ToInt32(myDataRow["Id"].ToString());
						// IdBody is selected but not read from the row; the WHERE clause makes it
						// equal to body.Id, so the value is taken from the argument.
						myReceiptTaxDetail.IdBody = body.Id;
						// The remaining columns use the same NULL-to-zero mapping as the
						// single-row select, so both overloads produce entities with the same
						// values for the same row.
						if (!myDataRow.IsNull("TaxId")) { myReceiptTaxDetail.TaxId = Convert.ToInt32(myDataRow["TaxId"].ToString()); } else { myReceiptTaxDetail.TaxId = 0; }
						if (!myDataRow.IsNull("TaxValue")) { myReceiptTaxDetail.TaxValue = StringUtils.StringToDecimal(myDataRow["TaxValue"].ToString()); } else { myReceiptTaxDetail.TaxValue = 0m; }
						if (!myDataRow.IsNull("CurrencyId")) { myReceiptTaxDetail.CurrencyId = Convert.ToInt32(myDataRow["CurrencyId"].ToString()); } else { myReceiptTaxDetail.CurrencyId = 0; }
						if (!myDataRow.IsNull("CurrencyRate")) { myReceiptTaxDetail.CurrencyRate = StringUtils.StringToDecimal(myDataRow["CurrencyRate"].ToString()); } else { myReceiptTaxDetail.CurrencyRate = 0; }
						if (!myDataRow.IsNull("TotalIncome")) { myReceiptTaxDetail.TotalIncome = StringUtils.StringToDecimal(myDataRow["TotalIncome"].ToString()); } else { myReceiptTaxDetail.TotalIncome = 0m; }
						if (!myDataRow.IsNull("TotalTaxes")) { myReceiptTaxDetail.TotalTaxes = StringUtils.StringToDecimal(myDataRow["TotalTaxes"].ToString()); } else { myReceiptTaxDetail.TotalTaxes = 0m; }
						if (!myDataRow.IsNull("NetAmount")) { myReceiptTaxDetail.NetAmount = StringUtils.StringToDecimal(myDataRow["NetAmount"].ToString()); } else { myReceiptTaxDetail.NetAmount = 0m; }
						if (!myDataRow.IsNull("DueValue")) { myReceiptTaxDetail.DueValue = StringUtils.StringToDecimal(myDataRow["DueValue"].ToString()); } else { myReceiptTaxDetail.DueValue = 0m; }
						if (!myDataRow.IsNull("Total")) { myReceiptTaxDetail.Total = StringUtils.StringToDecimal(myDataRow["Total"].ToString()); } else { myReceiptTaxDetail.Total = 0m; }
						if (!myDataRow.IsNull("TaxAmount")) { myReceiptTaxDetail.TaxAmount = StringUtils.StringToDecimal(myDataRow["TaxAmount"].ToString()); } else { myReceiptTaxDetail.TaxAmount = 0m; }
						if (!myDataRow.IsNull("SecondTaxAmount")) { myReceiptTaxDetail.SecondTaxAmount = StringUtils.StringToDecimal(myDataRow["SecondTaxAmount"].ToString()); } else { myReceiptTaxDetail.SecondTaxAmount = 0m; }
						if (!myDataRow.IsNull("SecondTaxId")) { myReceiptTaxDetail.SecondTaxId = Convert.ToInt32(myDataRow["SecondTaxId"].ToString()); } else { myReceiptTaxDetail.SecondTaxId = 0; }
						if (!myDataRow.IsNull("SecondTaxValue")) { myReceiptTaxDetail.SecondTaxValue = StringUtils.StringToDecimal(myDataRow["SecondTaxValue"].ToString()); } else { myReceiptTaxDetail.SecondTaxValue = 0m; }
						retVal.Add(myReceiptTaxDetail);
					}
				}
				// The list is created before the query, so the caller receives an empty list
				// rather than null when nothing matches.
				return retVal;
			} catch (Exception ex) {
				Log.Write(ex);
				throw ex;
			} finally {
			}
		}
		#endregion
	}
}
