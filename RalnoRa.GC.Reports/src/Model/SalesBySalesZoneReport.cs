/*
 * Builds a report of sales per sales zone over a date range. The constructor builds the columns
 * and the filter parameters, and the selection handlers keep the hidden initial and final dates in
 * step with the chosen mode, year and month. Refresh formats those dates, runs the SQL from
 * GetQuery through ReportDataProvider, and turns the rows into SalesBySalesZoneData objects. The
 * SQL signs each document line by its cashier flow, then sums sales and cost per zone.
 */
namespace RalnoRa.GC.Reports.Model
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Globalization;
	using System.Linq;

	using RalnoRa.Entities;
	using RalnoRa.Framework;
	using RalnoRa.GC.Reports.Data;
	using RalnoRa.Utils;
	using RalnoRa.Utils.Localization;

	[ReportDataType(typeof(SalesBySalesZoneData))]
	[ClassTranslation(35322)]
	public class SalesBySalesZoneReport : ReportBase
	{
		#region Local Variables

		private const int terminalFilterType_General = 1;
		private const int terminalFilterType_ByTerminal = 2;
		private const int terminalFilterType_AllTerminals = 3;
		/// <summary>
		/// Starts empty, so Values returns an empty list until Refresh succeeds; Refresh replaces
		/// the whole list rather than adding to it.
		/// </summary>
		private List<SalesBySalesZoneData> _values = new List<SalesBySalesZoneData>();
		private ReportParameterList<int> _taxes;
		private ReportParameterList<int> _totals;
		private ReportParameterList<int> _anualTotals;
		private ReportParameterList<int> _monthlyTotals;
		private ObservableCollection<Column> _columns;
		private ReportParameter<Date> _initialDate;
		private ReportParameter<Date> _finalDate;
		private ReportParameterGroup _viewBy;

		/// <summary>
		/// Follows the _taxes selection and is read only when GetQuery builds the SQL, so a change
		/// takes effect on the next Refresh.
		/// </summary>
		private bool _withTaxes;

		#endregion

		public SalesBySalesZoneReport()
		{
			this._columns = Extensions.GetColumns(typeof(SalesBySalesZoneData));
			// Must run after the fields above, because SetupParams subscribes handlers on these
			// parameter objects.
			this.SetupParams();
		}

		public List<KeyValuePair<int, string>> populateTerminal()
		{
			List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
			foreach (var item in GlobalVars.GlobalListTerminals) {
				// The label shows the id followed by the description in brackets, so id 3 with
				// description Bar becomes "3 [Bar]".
				values.Add(new KeyValuePair<int, string>(item.Id, item.Id + " [" + item.Description + "]"));
			}

			return values;
		}

		public List<KeyValuePair<int, string>> populateMonthNames() {
			List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
			// MonthNames has 13 entries, the last being empty for 12-month calendars, so the loop
			// stops at index 11 and keys month names 1 to 12.
			for (int i = 0; i <= 11; i++){
				values.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i]));
			}

			return values;
		}

		public List<KeyValuePair<int, string>> populateLastXYears(int years)
		{
			List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
			// The loop includes both ends, so it yields years + 1 entries, newest first:
			// populateLastXYears(10) lists the current year and the ten before it.
			for (int i = 0; i <= years; i++){
				values.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
			}

			return values;
		}		

		private void SetupParams()
		{
			this._taxes = new ReportParameterList<int>
			{
				Name = "TaxIncluded",
				Description = "",
				Caption = Language.Translate(32978),
				ParamHolder = "@widthTaxes",
				Value = 0,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>()
					{
						new KeyValuePair<int, string>(1, Language.Translate(32986)),
						new KeyValuePair<int, string>(0, Language.Translate(32987)),
					}
			};

			// The tax choice is not bound as an SQL value: the handler sets _withTaxes, and
			// GetQuery writes the matching amount expression into the SQL text.
			this._taxes.SelectionChanged += this.taxesTypeSelectionChanged;

			this._totals = new ReportParameterList<int>
			{
				Name = "Totais",
				Description = "",
				Caption = Language.Translate(32979),
				ParamHolder = "@totals",
				Value = 1,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>()
					{
						new KeyValuePair<int, string>(1, Language.Translate(32980)),
						new KeyValuePair<int, string>(2, Language.Translate(32981)),
						new KeyValuePair<int, string>(3, Language.Translate(32982)),
					}
			};
			// Mode 1 filters by month and year, mode 2 by the whole year, and mode 3 shows the
			// explicit date pickers; the handler switches which parameters are visible.
			this._totals.SelectionChanged += this.totalsTypeSelectionChanged;

			this._monthlyTotals = new ReportParameterList<int>
			{
				Name = "Month",
				Description = Language.Translate(32983),
				Caption = Language.Translate(32984),
				ParamHolder = "@month",
				ValueList = populateMonthNames(),
				Value = DateTime.Today.Month,
				Dynamic = false
			};
			this._monthlyTotals.SelectionChanged += this.monthlyTotalsTypeSelectionChanged;

			this._anualTotals = new ReportParameterList<int>()
			{
				Name = "AnualTotals",
				Description = "",
				Caption = Language.Translate(32985),
				ParamHolder = "@monthlytotals",
				Value = DateTime.Now.Year,
				Dynamic = false,
				ValueList = populateLastXYears(10)
			};

			this._anualTotals.SelectionChanged += this.anualTotalsTypeSelectionChanged;

			// Require Params
			this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
			{
				Parameters = new List<ReportParameter>(2)
				{
					this._taxes,
					this._totals,
				}
			});

			this._initialDate = new ReportParameter<Date>()
			{
				Name = "InitialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				Value = new DateTime(DateTime.Now.Year, 1, 1),
				ParamHolder = "@initialDate",
				IsVisible = false,
				Dynamic = false
			};

			this._finalDate = new ReportParameter<Date>
			{
				Name = "EndDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				Value = new DateTime(DateTime.Now.Year, 12, 31),
				ParamHolder = "@finalDate",
				IsVisible = false,
				Dynamic = false
			};

			// The two date parameters are always present in this group, even when hidden, because
			// the WHERE clause reads their placeholders in every mode.
			this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = new List<ReportParameter>(2)
				{
					this._initialDate,
					this._finalDate,					
					this._anualTotals,					
					this._monthlyTotals
				}
			});

			// Sets the starting dates from the defaults: mode 1, the current year and today's
			// month, which give the first to the last day of the current month.
			this.anualTotalsTypeSelectionChanged(null, null);
		}

		private void taxesTypeSelectionChanged(object sender, EventArgs e)
		{
			this._withTaxes = this._taxes.Value == 1;
		}

		private void totalsTypeSelectionChanged(object sender, EventArgs e)
		{
			if (this._totals.Value == 1) {
				this._monthlyTotals.IsVisible = true;
				this._anualTotals.IsVisible = true;
				this._initialDate.IsVisible = false;
				this._finalDate.IsVisible = false;
				this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
				// The final day comes from Date.DaysInMonth for the chosen year and month, so
				// month 2 gives day 29 in a leap year and day 28 otherwise.
				this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
			}

			else if (this._totals.Value == 2) {
				this._monthlyTotals.IsVisible = false;
				this._anualTotals.IsVisible = true;
				this._initialDate.IsVisible = false;
				this._finalDate.IsVisible = false;
				this._initialDate.Value = new DateTime(this._anualTotals.Value, 1, 1);
				this._finalDate.Value = new DateTime(this._anualTotals.Value, 12, 31);
			}

			else {
				// Any mode other than 1 or 2 lands here and resets the range to the current
				// calendar year, whatever year was selected before.
				this._monthlyTotals.IsVisible = false;
				this._anualTotals.IsVisible = false;
				this._initialDate.IsVisible = true;
				this._finalDate.IsVisible = true;
				this._initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
				this._finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
			}
		}

		private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
		{
			this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
			this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
		}

		private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
		{
			// Any mode other than 1 gives the whole selected year, so changing the hidden year
			// list in mode 3 also overwrites the pickers.
			if (this._totals.Value == 1) {
				this._initialDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, 1);
				this._finalDate.Value = new Date(this._anualTotals.Value, this._monthlyTotals.Value, Date.DaysInMonth(this._anualTotals.Value, this._monthlyTotals.Value));
			} else {
				this._initialDate.Value = new DateTime(this._anualTotals.Value, 1, 1);
				this._finalDate.Value = new DateTime(this._anualTotals.Value, 12, 31);
			}
		}

		public override string Name
		{
			get { return Language.Translate(35322); }
		}

		public override IList Values
		{
			get
			{
				return this._values;
			}
		}

		public override Type ValuesType
		{
			get
			{
				return typeof(SalesBySalesZoneData);
			}
		}

		public override ObservableCollection<Column> Columns
		{
			get
			{
				return this._columns;
			}
		}

		public override void Refresh()
		{
			try
			{
				// The dates are passed as yyyy-MM-dd strings, which the date() calls in the WHERE
				// clause compare.
				this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
				this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

				DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

				if (dataTable != null)
				{
					// The cast holds because GetValuesFromDataTable always returns a
					// List<SalesBySalesZoneData>; a null table keeps the previous values.
					this._values = (List<SalesBySalesZoneData>)this.GetValuesFromDataTable(dataTable);
				}

				if (this.ReportRefreshed != null)
				{
					this.ReportRefreshed(this, EventArgs.Empty);
				}
			}
			catch (Exception e)
			{
				// An exception is only logged, and ReportRefreshed is not raised for that attempt.
				Log.Write(e);
			}
		}

		public override ReportQuery GetQuery()
		{
			// Cost uses the item's current purchase price times the signed quantity, not a cost
			// stored on the document line.
			string itemCost = " Items.PurchaseNetPrice ";
			string total = " (documentsbodys.TotalNetAmount * documentsbodys.CurrencyRate) ";
			string totalWithTaxes = this._withTaxes ? " (documentsbodys.Total * documentsbodys.CurrencyRate)  " : total;

			ReportQuery query = new ReportQuery();
			// Rows with no entity or no zone collapse into one group with id 0 and a fixed name.
			// Lines whose item is missing are dropped by the inner join to items. Only the first
			// five columns are read back, and the margins are recomputed in code.
			query.Sql = $@"select
			        	IF(view1.EntitySalesZoneId IS NULL, 0,view1.EntitySalesZoneId),
			        	IF(view1.SaleZoneName IS NULL, 'Sem Zona',view1.SaleZoneName),
			        	sum(view1.TotalAmount) as TotalSales,
			        	sum(view1.Quantity * {itemCost}) as TotalCost,
			        	sum(view1.TotalAmount - (view1.Quantity * {itemCost})) as ProfitValue,
			            (sum(view1.TotalAmount - (view1.Quantity * {itemCost})) / Sum(view1.Quantity * {itemCost}) * 100) as CostMargin,
			            (Sum(view1.TotalAmount - (view1.Quantity * {itemCost})) / Sum(view1.TotalAmount) * 100) as SalesMargin
			        from (
			        	select
			        		documentsbodys.ItemKeyID as ItemKeyID,
	                        documentsbodys.CurrencyRate as CurrencyRate,
                            entities.SalesZoneId as EntitySalesZoneId,
                            saleszone.Description as SaleZoneName,
			        		case
			        		when xconfigdocumentstypes.CashierFlow = 1 then round({totalWithTaxes}, 2)
			        		when xconfigdocumentstypes.CashierFlow = 2 then -round({totalWithTaxes}, 2)
			        		else 0
			        		end as TotalAmount,
			        		case
			        		when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.Quantity, 2)
			        		when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.Quantity, 2)
			        		else 0
			        		end AS Quantity,
                            case
			        		when xconfigdocumentstypes.CashierFlow = 1 then round({total}, 2)
			        		when xconfigdocumentstypes.CashierFlow = 2 then -round({total}, 2)
			        		else 0
			        		end as totalWithoutTaxes
                            from 
                            	documentsbodys
			        				inner join
			        		xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
			        				left join
			        		entities on entities.KeyId = documentsbodys.EntityKeyId
			        				left join
			        		saleszone on saleszone.Id = entities.SalesZoneId
                            {ReportQuery.WHERE_CLAUSE}
				        ) as view1
				        		inner join
				        items on items.KeyId = view1.ItemKeyID
				        group by view1.EntitySalesZoneId";

			// CloseDate is checked against the start date with its time included, but only its
			// date part is checked against the end date, so lines closed at any time on the final
			// day are kept. The clause names tables of the inner subquery, where the WHERE_CLAUSE
			// marker sits.
			query.WhereClause = @"where
				        		    xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.Cashierflow <> 0
				        		    	and
                            	    documentsbodys.CloseDate >= date(" + this._initialDate.ParamHolder + ") and date(documentsbodys.CloseDate) <= date(" + this._finalDate.ParamHolder + ")";
			query.DataTableName = "SalesBySalesZoneData";

			return query;
		}

		public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
		{
			List<SalesBySalesZoneData> values = new List<SalesBySalesZoneData>(dataTable.Rows.Count);
			decimal totalProfit;

			try
			{
				for(int i = 0; i < dataTable.Rows.Count; i++)
				{
					DataRow row = dataTable.Rows[i];
					SalesBySalesZoneData data = new SalesBySalesZoneData();

					// Columns are read by position and must match the select order in GetQuery;
					// null cells leave the property at its default.
					if (!row.IsNull(0)) { data.SaleZoneId = Convert.ToInt32(row[0]); }
					if (!row.IsNull(1)) { data.SaleZoneName = row[1].ToString(); }
					if (!row.IsNull(2)) { data.TotalSales = Convert.ToDecimal(row[2]); }
					if (!row.IsNull(3)) { data.TotalCost = Convert.ToDecimal(row[3]); }

					if (!row.IsNull(4))
					{
						totalProfit = Convert.ToDecimal(row[4]);
					}
					else
					{
						totalProfit = new decimal(0);
					}

					data.TotalProfit = totalProfit;
					if (data.TotalCost != new decimal(0))
					{
						// For example, sales 150 and cost 100 give profit 50, a cost margin of 50
						// and a sales margin of about 33.33; a zero divisor leaves the margin at
						// its default.
						data.CostMargin = data.TotalProfit / data.TotalCost * 100;
					}

					if (data.TotalSales != new decimal(0))
					{
						data.SalesMargin = data.TotalProfit / data.TotalSales * 100;
					}

					values.Add(data);
				}
			}
			catch (Exception)
			{
			}

			return values;
		}

		public override string ColumnGenerator
		{
			get
			{
				return "columnGeneratorStyleWithWidth";
			}
		}

		public override void SetValues(IList values)
		{
			// Throws InvalidCastException unless the list is a List<SalesBySalesZoneData>.
			this._values = (List<SalesBySalesZoneData>)values;
		}

		public override string ReportGuid
		{
			get
			{
				return "CADF630F-B4B5-4D81-8E64-A5708C37469A";
			}
		}

	}
}
