using System;

namespace RalnoRa.GC.Widgets
{
	/// <summary>
	/// One row per bar for a session date, filled from BarTransactionsReport.
	/// </summary>
	public class BarTransactionsData
	{
		public DateTime SessionDate { get; set; }
		public int Bar { get; set; }
		public decimal Quantity { get; set; }
		public decimal TotalInternal { get; set; }
		public decimal TotalOffers { get; set; }
		public decimal Total { get; set; }
		/// <summary>
		/// TotalNet is Total minus TotalOffers (Total already leaves internal lines out), computed
		/// in code rather than read from the query.
		/// </summary>
		public decimal TotalNet { get; set; }
		/// <summary>
		/// BarRatio is this bar's fraction of all bars' Total, from 0 to 1, and 0 when the grand
		/// total is zero.
		/// </summary>
		public decimal BarRatio { get; set; }
	}
}
