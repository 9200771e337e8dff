/*
 * Lists item groups whose summed sold quantity since a cutoff date stays at or below a limit, with
 * each group's last sale date. The constructor builds the columns and the two parameters in one
 * group. Refresh formats the date into ParamValue first, because GetQuery writes that text
 * straight into the SQL. It then runs the query with the parameter groups, maps the rows through
 * GetValuesFromDataTable and raises ReportRefreshed. Any exception is logged and swallowed, so the
 * previous values stay in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
	/// <summary>
	/// Itens com menor saída por grupo de artigos
	/// </summary>
	[ReportDataType(typeof(ItemsGroupsLeastSoldData))]
	[ClassTranslation(43157)]
	public class ItemsGroupsLeastSoldReport : ReportBase
	{
		#region Members

		/// <summary>
		/// Column list made from the attributes of ItemsGroupsLeastSoldData; Columns rebuilds it if
		/// it is ever null.
		/// </summary>
		private ObservableCollection<Column> _columns = null;

		private ReportParameter<DateTime> _dateLimit;
		/// <summary>
		/// A value of 0 turns off the quantity filter in GetQuery; any other value caps the summed
		/// quantity.
		/// </summary>
		private ReportParameter<int> _minQuantatySelled;


		private ReportParameterGroup _mainParameterGroup;


		/// <summary>
		/// Replaced as a whole by Refresh or SetValues, never edited in place.
		/// </summary>
		private List<ItemsGroupsLeastSoldData> _values = new List<ItemsGroupsLeastSoldData>();

		#endregion

		public ItemsGroupsLeastSoldReport()
		{
			_columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemsGroupsLeastSoldData));
			SetupParams();
		}

		private void SetupParams()
		{
			// Defaults to the first day of the current year, and the query uses a strict "greater
			// than", so sales on that day itself are not counted.
			this._dateLimit = new ReportParameter<DateTime>()
			{
				Name = "NoSalesDate",
				Description = Language.Translate(43158),
				Caption = Language.Translate(43159),
				ParamHolder = "@noSalesDate",
				Value = new RalnoRa.Framework.Date(RalnoRa.Framework.Date.Today.Year,1,1),
				Dynamic = false,
				ShowOnWidget = true
			};


			// The default of 10000 keeps every group whose summed quantity is 10000 or less; the
			// ParamHolder text is what GetQuery writes into the HAVING clause.
			this._minQuantatySelled = new ReportParameter<int>()
			{
				Name = "MinQuantatySelled",
				Description = Language.Translate(43160),
				Caption = Language.Translate(43160) + ":",
				ParamHolder = "@minQuantatySelled",
				Value = 10000,
				Dynamic = false,
				ShowOnWidget = true
			};

			this._mainParameterGroup = new ReportParameterGroup("MainParameterGroup");
			this._mainParameterGroup.Parameters = new List<ReportParameter>();
			this._mainParameterGroup.Parameters.Add((ReportParameter)_dateLimit);
			this._mainParameterGroup.Parameters.Add((ReportParameter)_minQuantatySelled);

			// Only parameters registered in ParameterGroups are passed to ExecuteQuery along with
			// the query.
			ParameterGroups.Add(this._mainParameterGroup);
		}

		#region Properties

		public override string Name
		{
			get
			{
				return Language.Translate(43157);
			}
		}

		public override IList Values
		{
			get { return this._values; }
		}

		public override Type ValuesType
		{
			get { return typeof(ItemsGroupsLeastSoldData); }
		}

		public override ObservableCollection<Column> Columns
		{
			get
			{
				// Lazy rebuild, so Columns never returns null, even if the field was cleared.
				if (_columns == null) {
					_columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemsGroupsLeastSoldData));
				}
				return _columns;
			}
		}

		#endregion

		#region Methods


		public override ReportQuery GetQuery()
		{
			// MINIMUM AMOUNT
			var minAmountToCalc = this._minQuantatySelled.Value == 0 ? " " : "Having Quantity <= " + this._minQuantatySelled.ParamHolder + " ";
			ReportQuery q = new ReportQuery();
			// The left join keeps groups with no qualifying sale lines, and the CASE turns their
			// quantity into 0.000. Lines only count if they close after the cutoff and their
			// document type is a sale type with a nonzero cashier flow.
			q.Sql = @"
                    Select 
	                    ItemsGroups.Id as ItemGroupsKeyId,
	                    ItemsGroups.Description as ItemGroupsDescription,
                        sum(Case 
		                    when Quantity then Quantity
                            else 0.000
                            end ) as Quantity,
	                    (Case
		                    when documentsbodys.CloseDate then max(documentsbodys.CloseDate)
                            else null
                            end) as LastSellingDate
                    from 
	                    ItemsGroups
                    left join documentsbodys on
	                    (ItemsGroups.Id = documentsbodys.ItemGroupId or documentsbodys.ItemGroupId = null)
	                    and (Date(documentsbodys.CloseDate) > Date('" + this._dateLimit.ParamValue + @"') or documentsbodys.CloseDate =null)
	                    and documentsbodys.DocumentTypeId in (select SaleType.Id from xconfigdocumentstypes SaleType where SaleType.DocumentType = 0 and SaleType.CashierFlow <> 0)
                    left join xconfigdocumentstypes DocType ON 
	                    (DocType.Id = documentsbodys.DocumentTypeId )
	                    and (DocType.DocumentType = 0 )
                        and (DocType.CashierFlow <> 0 ) 
                    " + ReportQuery.WHERE_CLAUSE + @"
                    group by ItemsGroups.Id
                    " + ReportQuery.OTHER_CLAUSES + @" ;
                    ";
			// No extra filter; every group enters the grouping.
			q.WhereClause = @"";
			q.OtherClauses = minAmountToCalc;
			q.DataTableName = "ItemsGroupsLeastSold";
			return q;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// A new local list, so a failed mapping never leaves the field half filled.
			List<ItemsGroupsLeastSoldData> _values = new List<ItemsGroupsLeastSoldData>();
			for (int rowIndex = 0; rowIndex < data.Rows.Count; rowIndex++) {
				DataRow row = data.Rows[rowIndex];
				if (row != null) {
					ItemsGroupsLeastSoldData value = new ItemsGroupsLeastSoldData();

					// Each column is checked for DBNull; a null column leaves the property at its
					// default, so a group with no sales keeps DateTime.MinValue as its last sale
					// date.
					if (!row.IsNull("ItemGroupsKeyId")) {
						value.ItemGroupId = Convert.ToInt32(row["ItemGroupsKeyId"]);
					}
					if (!row.IsNull("ItemGroupsDescription")) {
						value.ItemGroupDescription = (string)row["ItemGroupsDescription"];
					}
					if (!row.IsNull("Quantity")) {
						value.Quantity = Convert.ToDecimal(row["Quantity"]);
					}
					if (!row.IsNull("LastSellingDate")) {
						value.LastSellingDate = Convert.ToDateTime(row["LastSellingDate"]);
					}

					_values.Add(value);
				}
			}
			return _values;
		}

		public override void Refresh()
		{
			try {
				// The "yyyy-MM-dd" text is what the SQL Date() call gets for the cutoff; it must
				// be set before GetQuery runs.
				this._dateLimit.ParamValue = this._dateLimit.Value.ToString("yyyy-MM-dd");
				DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

				// A null table keeps the earlier values, but the event below is still raised.
				if (data != null) {
					this._values = (List<ItemsGroupsLeastSoldData>)this.GetValuesFromDataTable(data);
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
			// The argument must be a List<ItemsGroupsLeastSoldData>; any other IList fails the
			// cast.
			this._values = (List<ItemsGroupsLeastSoldData>)values;
		}

		#endregion
	}
}
