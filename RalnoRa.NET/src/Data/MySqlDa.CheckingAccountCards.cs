/*
 * Reads one checkingaccountcards row by Id into a CheckingAccountCardsBE, turning each NULL column
 * into a fixed default, returning null when no row is found, and logging then rethrowing any
 * failure.
 */
namespace RalnoRa.Data {
	using Entities;
	using System;
	using System.Data;
	using Utils;

	/// <summary>
	/// MySqlDA.CheckingAccountCards.cs
	/// MySQL specific data access methods
	/// Contains CheckingAccounCards Table methods
	/// </summary>
	#region CheckingAccountCardsSelect
	public partial class MySqlDA : ISqlDA {
		/// <summary>
		/// Returns null when GetDataRow yields no row; otherwise each selected column is copied,
		/// with NULL mapped to 0, an empty string, 0m or a date default.
		/// </summary>
		public CheckingAccountCardsBE CheckingAccountCardsSelect(int id) {
			MySqlConnector.MySqlParameter[] commandParameters = new MySqlConnector.MySqlParameter[1];
			DataRow myDataRow;
			CheckingAccountCardsBE myCheckingAccountCards;
			string mySql = @"select 
				CardNumber, CreationDate, Description, Flow, FlowType, Amount, ExpirationDate
		          from checkingaccountcards
		          Where Id = @p_id;";

			try {
				commandParameters[0] = new MySqlConnector.MySqlParameter("@p_id", id);
				myDataRow = GetDataRow(mySql, commandParameters);
				if (myDataRow != null) {
					myCheckingAccountCards = new CheckingAccountCardsBE();
					// Id is not in the select list, so it is taken from the argument.
					myCheckingAccountCards.Id = id;
					if (!myDataRow.IsNull("CardNumber")) { myCheckingAccountCards.CardNumber = Convert.ToInt32(myDataRow["CardNumber"].ToString()); } else { myCheckingAccountCards.CardNumber = 0; }
					// The two dates use different NULL defaults: CreationDate becomes 1 January
					// 1900 while ExpirationDate becomes DateTime.MinValue, so code testing for a
					// missing date must check the matching value.
					if (!myDataRow.IsNull("CreationDate")) { myCheckingAccountCards.CreationDate = Convert.ToDateTime(myDataRow["CreationDate"].ToString()); } else { myCheckingAccountCards.CreationDate = new DateTime(1900, 1, 1); }
					if (!myDataRow.IsNull("Description")) { myCheckingAccountCards.Description = myDataRow["Description"].ToString(); } else { myCheckingAccountCards.Description = ""; }
					if (!myDataRow.IsNull("Flow")) { myCheckingAccountCards.Flow = Convert.ToInt32(myDataRow["Flow"].ToString()); } else { myCheckingAccountCards.Flow = 0; }
					if (!myDataRow.IsNull("FlowType")) { myCheckingAccountCards.FlowType = myDataRow["FlowType"].ToString(); } else { myCheckingAccountCards.FlowType = ""; }
					if (!myDataRow.IsNull("Amount")) { myCheckingAccountCards.Amount = StringUtils.StringToDecimal(myDataRow["Amount"].ToString()); } else { myCheckingAccountCards.Amount = 0m; }
					if (!myDataRow.IsNull("ExpirationDate")) { myCheckingAccountCards.ExpirationDate = Convert.ToDateTime(myDataRow["ExpirationDate"].ToString()); } else { myCheckingAccountCards.ExpirationDate = DateTime.MinValue; }
					return myCheckingAccountCards;
				} else {
					return null;
				}
			} catch (Exception ex) {
				Log.Write(ex);
				// The exception is written to the log before it propagates to the caller.
				throw ex;
			} finally {
			}
		}
    #endregion
	}
}
