/*
 * Plain data holder for one user's sales: the creating user's id and name, totals for sales,
 * taxes, net amount, discounts, paid and items, and a sales_ratio held as double rather than
 * decimal.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
	public class DaySalesmanTransactionData
	{
		public int creationUserId { get; set; }
		public string user_name { get; set; }
		public decimal total_sales { get; set; }
		public decimal total_taxes { get; set; }
		public decimal total_netamount { get; set; }
		public decimal total_discounts { get; set; }
		public decimal total_paid { get; set; }
		public decimal total_items { get; set; }
		public double sales_ratio { get; set; }
	}
}
