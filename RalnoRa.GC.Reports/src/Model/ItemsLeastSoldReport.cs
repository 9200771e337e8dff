/*
 * Defines a row type and a report that lists items whose quantity sold since a cutoff date is at
 * or below a limit, with each item's last sale date and group. The constructor builds the columns
 * and three parameters split into a dates group and an amount group. Refresh formats the cutoff
 * date, runs GetQuery through the report data provider, maps the rows into ItemsLeastSoldData and
 * raises ReportRefreshed. The show-unsold flag changes the WHERE text, and the quantity limit
 * always goes into HAVING. Exceptions are logged and swallowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// One result row per item; LastSellingDate is DateTime.MinValue when the item had no counted
	/// sale after the cutoff.
	/// </summary>
	public class ItemsLeastSoldData
	{
		#region Properties

		/// <summary>
		/// The key text is shown as a link that opens the item.
		/// </summary>
		[DisplayNameLocalized(35124)]
		[ColumnWidth(150)]
		[EntityLinkCellTemplate(typeof(ItemBE))]
		public string ItemKeyId { get; set; }

		[DisplayNameLocalized(35125)]
		[ColumnWidth(250)]
		public string ItemDescription { get; set; }

		[DisplayNameLocalized(35128)]
		[QuantityCellTemplate]
		public decimal Quantity { get; set; }

		/// <summary>
		/// The group id is shown as a link to the item group; it stays 0 when the item has no
		/// group.
		/// </summary>
		[DisplayNameLocalized(35126)]
		[ColumnWidth(60)]
		[EntityLinkCellTemplate(typeof(ItemGroupBE))]
		public int ItemGroupId { get; set; }

		[DisplayNameLocalized(35127)]
		[ColumnWidth(150)]
		public string ItemGroupDescription { get; set; }

		[DisplayNameLocalized(31167)]
		public DateTime LastSellingDate { get; set; }

		#endregion
	}

	/// <summary>
	/// Artigos com menor saídas
	/// </summary>
	[ClassTranslation(43161)]
	public class ItemsLeastSoldReport : ReportBase
	{
		#region Members

		private ObservableCollection<Column> _columns = null;

		/// <summary>
		/// Only the date limit, the quantity limit and the show-unsold flag are created and
		/// registered below; the query reads just those three.
		/// </summary>
		private ReportParameter<DateTime> _dateLimit;
		private ReportParameter<decimal> _minPurchasedAmount;
		private ReportParameter<decimal> _minTotalIncomePercent;
		private ReportParameter<int> _minQuantatySelled;
		private ReportParameter<bool> _showItemNotSoldOnce;

		private ReportParameterGroup _datesParamGroup;
		private ReportParameterGroup _amountParamGroup;

		private bool _withTaxes;

		private ReportParameterList<int> _taxes;
		private ReportParameterGroup _taxesParamGroup;


		private List<ItemsLeastSoldData> _values = new List<ItemsLeastSoldData>();

		#endregion

		public ItemsLeastSoldReport()
		{
			// Built once here; Columns returns this field as it is, with no lazy rebuild.
			_columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemsLeastSoldData));

			// Defaults to the first day of the current year; only sale lines that close strictly
			// after that date are counted.
			this._dateLimit = new ReportParameter<DateTime>()
			{
				Name = "NoSalesDate",
				Description = Language.Translate(43158),
				Caption = Language.Translate(43159),
				ParamHolder = "@noSalesDate",
				Value = new Date(Date.Today.Year, 1, 1),
				Dynamic = false,
				ShowOnWidget = true
			};

			// Default 100: items that sold 100 or fewer units after the cutoff are listed.
			this._minQuantatySelled = new ReportParameter<int>()
			{
				Name = "MinQuantatySelled",
				Description = Language.Translate(43160),
				Caption = Language.Translate(43160) + ":",
				ParamHolder = "@minQuantatySelled",
				Value = 100,
				Dynamic = false,
				ShowOnWidget = true
			};

			// While true, items with no sales stay in the list; while false, GetQuery adds
			// "Quantity <> 0" to the WHERE clause.
			this._showItemNotSoldOnce = new ReportParameter<bool>()
			{
				Name = "ShowItemNotSoldOnce",
				Description = Language.Translate(43162),
				Caption = Language.Translate(43162) + ":",
				ParamHolder = "@showItemNotSoldOnce",
				Value = true,
				Dynamic = false,
				ShowOnWidget = true
			};

			this._datesParamGroup = new ReportParameterGroup("DatesParameterGroup");
			this._datesParamGroup.Parameters = new List<ReportParameter>();
			this._datesParamGroup.Parameters.Add((ReportParameter)_dateLimit);

			this._amountParamGroup = new ReportParameterGroup("AmountParameterGroup");
			this._amountParamGroup.Parameters = new List<ReportParameter>();
			this._amountParamGroup.Parameters.Add((ReportParameter)this._minQuantatySelled);
			this._amountParamGroup.Parameters.Add((ReportParameter)this._showItemNotSoldOnce);

			// Both groups must be in ParameterGroups for ExecuteQuery to get their values.
			this.ParameterGroups.Add(_datesParamGroup);
			this.ParameterGroups.Add(_amountParamGroup);

		}

		#region Properties

		public override string Name
		{
			get
			{
				return Language.Translate(43161);
			}
		}

		public override IList Values
		{
			get { return this._values; }
		}

		public override Type ValuesType
		{
			get { return typeof(ItemsLeastSoldData); }
		}

		public override ObservableCollection<Column> Columns
		{
			get
			{
				return _columns;
			}
		}

		#endregion

		#region Methods


		public override ReportQuery GetQuery()
		{
			// Empty when unsold items are wanted; otherwise the extra condition removes rows with
			// a zero quantity.
			string inItems = !this._showItemNotSoldOnce.Value ? "and Quantity <> 0" : "";
			ReportQuery q = new ReportQuery();
			// Items are left joined to sale lines after the cutoff, so unsold items still get a
			// row with quantity 0.000 and a null last date. The group join is also a left join, so
			// items without a group keep a row with null group fields.
			q.Sql = @"Select 
	                        items.KeyId as ItemKeyId,
	                        items.Description as ItemDescription,
                            sum(Case 
		                        when Quantity then Quantity
                                else 0.000
                                end ) as Quantity,
	                        (Case
		                        when documentsbodys.CloseDate then max(documentsbodys.CloseDate)
                                else null
                             end) as LastSellingDate,
                            itemsgroups.Id as ItemGroupId,
                            itemsgroups.Description as ItemGroupDescription
                        from 
	                        items
                        left join documentsbodys on
	                        (items.KeyId = documentsbodys.ItemKeyId and Date(documentsbodys.CloseDate) > Date('" + this._dateLimit.ParamValue + @"')
	                        and documentsbodys.DocumentTypeId in (select DT.Id from xconfigdocumentstypes DT where DT.DocumentType = 0 and DT.CashierFlow <> 0) )
                        left join xconfigdocumentstypes DocType ON 
	                        (DocType.Id = documentsbodys.DocumentTypeId )
	                        and DocType.DocumentType = 0 
                            and DocType.CashierFlow <> 0  
                        left join itemsgroups on 
	                        items.GroupId = itemsgroups.Id
                        " + ReportQuery.WHERE_CLAUSE + @"    
                        group by items.KeyId
                        " + ReportQuery.OTHER_CLAUSES + @" 
                        ;";
			// Always excludes item type 15; for example, with the flag false the clause reads
			// "items.ItemType <> 15 and Quantity <> 0".
			q.WhereClause = @" 
                    Where 
	                    items.ItemType <> 15 "+inItems+" ";
			// Unlike the groups report, this HAVING is always added, so a limit of 0 keeps only
			// items with a summed quantity of 0 or less.
			q.OtherClauses = @" 
                    Having
	                    Quantity <= " + this._minQuantatySelled.ParamHolder + " ";
			q.DataTableName = "ItemsLeastSold";
			return q;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// Filled locally and returned, so the field changes only when Refresh assigns the
			// result.
			List<ItemsLeastSoldData> _values = new List<ItemsLeastSoldData>();
			for (int rowIndex = 0; rowIndex < data.Rows.Count; rowIndex++) {
				DataRow row = data.Rows[rowIndex];
				if (row != null) {
					ItemsLeastSoldData value = new ItemsLeastSoldData();

					if (!row.IsNull("ItemKeyId")) {
						value.ItemKeyId = (string)row["ItemKeyId"];
					}
					if (!row.IsNull("ItemDescription")) {
						value.ItemDescription = (string)row["ItemDescription"];
					}
					if (!row.IsNull("Quantity")) {
						value.Quantity = Convert.ToDecimal(row["Quantity"]);
					}
					if (!row.IsNull("LastSellingDate")) {
						value.LastSellingDate = Convert.ToDateTime(row["LastSellingDate"]);
					} else {
						// Set explicitly so that rows without any sale all carry the same "never
						// sold" date.
						value.LastSellingDate = DateTime.MinValue;
					}
					if (!row.IsNull("ItemGroupId")) {
						value.ItemGroupId = Convert.ToInt32(row["ItemGroupId"]);
					}
					if (!row.IsNull("ItemGroupDescription")) {
						value.ItemGroupDescription = (string)row["ItemGroupDescription"];
					}

					_values.Add(value);
				}
			}
			return _values;
		}

		public override void Refresh()
		{
			try {
				// Must run before GetQuery, which puts this text into the SQL Date() call.
				this._dateLimit.ParamValue = this._dateLimit.Value.ToString("yyyy-MM-dd");
				DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

				// A null table keeps the earlier values, and the event is still raised afterwards.
				if (data != null) {
					this._values = (List<ItemsLeastSoldData>)this.GetValuesFromDataTable(data);
				}
				if (this.ReportRefreshed != null) {
					this.ReportRefreshed((object)this, EventArgs.Empty);
				}
			}
			catch (Exception ex) {
				Log.Write(ex);
			}
		}

		public override void SetValues(IList values)
		{
			// Requires a List<ItemsLeastSoldData>; any other IList fails the cast.
			this._values = (List<ItemsLeastSoldData>)values;
		}

		#endregion
	}
}
