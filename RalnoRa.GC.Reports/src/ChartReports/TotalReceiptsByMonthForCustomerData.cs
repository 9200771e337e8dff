/*
 * Declares two plain data shapes for monthly receipts. One is a month-and-total point tied to a
 * customer entity; the other is a yearly record with an amount per calendar month plus a total.
 * They hold no logic, so whatever fills them decides the values.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using Language = RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.ChartReports
{
	public class TotalReceiptsByMonthForCustomerData
	{
		public string Month { get; set; }
		public decimal Total { get; set; }

		[EntityType(typeof(Entities.Entity), "EntityKeyId", true)]
		public string Customer { get; set; }
	}

	/// <summary>
	/// One row per Year with twelve monthly columns. Total is a separate property and is not
	/// computed from the months here.
	/// </summary>
	public class TotalReceiptsByMonthForCustomerRecordData
	{
		public int Year { get; set; }
		public decimal January { get; set; }
		public decimal February { get; set; }
		public decimal March { get; set; }
		public decimal April { get; set; }
		public decimal May { get; set; }
		public decimal June { get; set; }
		public decimal July { get; set; }
		public decimal August { get; set; }
		public decimal September { get; set; }
		public decimal October { get; set; }
		public decimal November { get; set; }
		public decimal December { get; set; }
		public decimal Total { get; set; }
	}
}
