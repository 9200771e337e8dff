/*
 * Builds a sales report that totals document lines by customer postal code. The constructor runs
 * SetupParams, which creates the user parameters and wires their SelectionChanged handlers, and
 * reads the grid columns from TotalByPostalCodeData. The handlers keep _withTaxes,
 * terminalFilterSelected and the date range in step with the user's choices. Refresh turns the
 * dates into parameter strings, runs the SQL built by GetQuery through ReportDataProvider, maps
 * the returned rows with GetValuesFromDataTable and raises ReportRefreshed. GetQuery reads those
 * handler-maintained fields, so a choice only reaches the SQL once its handler has run.
 */
namespace RalnoRa.GC.Reports.Model
{
	using Utils = RalnoRa.Utils;
	using RalnoRa.Utils;
	using static RalnoRa.Utils.Extensions;
	using RalnoRa.Utils.Localization;
	using RalnoRa.Framework;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Globalization;
	using System.Linq;
	using RalnoRa.GC.Reports.Data;
    using RalnoRa.Business;

	[ClassTranslation(37275)]
	[ReportDataType(typeof(TotalByPostalCodeData))]
	public class TotalByPostalCode : ReportBase
	{
		/// <summary>
		/// SetupParams runs first so the parameter fields and groups exist before anything reads
		/// them.
		/// </summary>
		public TotalByPostalCode()
		{
			this.SetupParams();
			_columns = RalnoRa.Utils.Extensions.GetColumns(typeof(TotalByPostalCodeData));
		}

		#region Properties

		public override String ColumnGenerator
        {
            get
            {
				return "columnGeneratorStyleWithWidth";
			}
		}

		public override String Name
		{
			get
			{
				return Language.Translate(37275);
			}
		}

		public override IList Values
		{
			get
			{
				return _values;
			}
		}

		public override Type ValuesType
		{
			get
			{
				return typeof(TotalByPostalCodeData);
			}
		}

		public override System.Collections.ObjectModel.ObservableCollection<RalnoRa.Framework.Column> Columns
		{
			get
			{
				return _columns;
			}
		}

		#endregion Properties

		#region Methods

		public override void Refresh()
		{
			// The date parameters get only the date part. The two time parameters in _extraParams
			// get the time of day of the same Date values.
			_initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
			_finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
			_initialTime.ParamValue = _initialDate.Value.ToString("HH:mm:ss");
			_finalTime.ParamValue = _finalDate.Value.ToString("HH:mm:ss");

			//Get data from data layer.
			DataTable resultSet = RalnoRa.GC.Reports.Data.ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups, _extraParams);
			//Adapt data table to Model
			if (resultSet != null)
			{
				// This cast holds because the override below builds a List<TotalByPostalCodeData>.
				// When resultSet is null, _values keeps the previous results.
				_values = (List<TotalByPostalCodeData>)GetValuesFromDataTable(resultSet);
			};
			// The event is raised even when no result set came back.
			if (this.ReportRefreshed != null)
			{
				this.ReportRefreshed(this, new EventArgs());
			}
		}

		public override ReportQuery GetQuery()
		{
            // This is the currency's decimal places, and every SQL round() call uses it; with 2,
            // each call becomes round(x, 2).
            int cd = RalnoRa.Utils.GlobalVars.GlobalCurrency.DecimalPlaces;

            // Net line amount plus the payment-division percentage of TotalIncome, converted by
            // CurrencyRate. With rate 1, TotalNetAmount 100, TotalIncome 50,
            // PaymentDivisionDiscount 10 and cd 2, this is 100 + round(5, 2) = 105.
            String withouttaxes = " (db.CurrencyRate * (db.TotalNetAmount + round(db.TotalIncome * db.PaymentDivisionDiscount / 100, " + cd + "))) ";

            // Without taxes, the amount expression stays the net one, so Total, TotalCredit and
            // TotalDebit then use the same value as TotalWithoutTaxes.
            String withtaxes = withouttaxes;
            if (_withTaxes)
            {
                withtaxes = " (db.CurrencyRate * (db.TotalAmount + round(db.Total * db.PaymentDivisionDiscount / 100, " + cd + "))) ";
            }

            // The unit cost behind the Cost column is either the average or the last cost price,
            // depending on an advanced flag.
            String costPriceToUserColumnName = RalnoRa.Business.FlagSettingsManager.HasFlag(RalnoRa.Entities.AdvancedFlags.UseAveragPriceForProfitCalculations) ? "db.CurrencyRate * db.AverageCostPrice" : "db.CurrencyRate * db.LastCostPrice";

            String discountColumn = String.Empty;
            if (_withTaxes)
            {
                // With taxes, the discount is the gross list value minus the amount charged. When
                // prices include tax, the list value is RetailPrice × quantity; otherwise the
                // line's tax is added to NetPrice × quantity. With rate 1, RetailPrice 10,
                // quantity 3 and TotalAmount 27, this is 3.
                discountColumn = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 1 THEN
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) + (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalAmount), {0})
                                      END";
            }
            else
            {
                // Without taxes, the discount is measured on net values: tax-included prices have
                // TotalTaxAmount taken off before subtracting TotalNetAmount.
                discountColumn = @"CASE
                                            WHEN dh.HasTaxIncludedPrices = 0 THEN
                                                    Round((db.CurrencyRate * db.NetPrice * db.quantity) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                            ELSE
                                                    Round((db.CurrencyRate * db.RetailPrice * db.quantity) - (db.CurrencyRate * db.TotalTaxAmount) - (db.CurrencyRate * db.TotalNetAmount), {0})
                                      END";
            }

            // This is the payment-division share of the line total. Without taxes it is divided by
            // 1 + TaxValue/100, so Total 121, discount 10 and TaxValue 21 give 12.1 / 1.21 = 10.
            String paymentDivisionColumn = _withTaxes ? "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100" : "db.CurrencyRate * db.Total * db.PaymentDivisionDiscount / 100 / (1+ (db.TaxValue/100))";
            // Fills the {0} rounding placeholders with the currency decimal places before the CASE
            // text is spliced into the SQL.
            discountColumn = String.Format(discountColumn, cd);

            // Terminal filter modes. By terminal adds an equality condition on the chosen
            // terminal. All terminals adds db.terminal to the GROUP BY, giving one row per postal
            // code and terminal. General selects a constant 0 as Terminal, so every terminal falls
            // into one row.
            String terminalConditionAux = terminalFilterSelected == terminalFilterType_ByTerminal ? " AND db.TERMINAL = " + _terminal.ParamHolder : "";
            String terminalColumnGroup = terminalFilterSelected == terminalFilterType_AllTerminals ? " , db.terminal " : " ";
            String terminalColumn = terminalFilterSelected == terminalFilterType_General ? " 0 AS Terminal, " : " db.Terminal, ";

            // Column order is a contract with GetValuesFromDataTable, which reads by index 0–9:
            // Qnt, TotalDiscounts, TotalCredit, TotalDebit, Total, Cost, CurrencyId, Terminal,
            // PostalCode, TotalWithoutTaxes. CashierFlow 1 adds a line and 2 subtracts it.
            // Quantity and cost count only lines that meet the ItemType/ParentGuid test. The outer
            // String.Format puts cd in the remaining {0}s. The <<...>> markers are replaced below,
            // and WhereClause fills ReportQuery.WHERE_CLAUSE.
            var query = new ReportQuery
            {
                Sql         =   String.Format(@"Select 
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * db.Quantity
                                    else 0.000
                                end) as Qnt,
                            sum(case                                
                                    when db.DiscountValue = db.PaymentDivisionDiscount and db.DiscountValue > 0 then 0
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then round(" + discountColumn + " - round(" + paymentDivisionColumn + @", {0}), {0})
                                    when DocType.CashierFlow = 1 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then " + discountColumn + @"
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount > 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -round(" + discountColumn + " - round(" + paymentDivisionColumn + @", {0}), {0})
                                    when DocType.CashierFlow = 2 and db.PaymentDivisionDiscount <= 0 AND (items.TaxOverProfit = 0 || (items.TaxOverProfit = 1 AND db.ParentGuid <> '00000000-0000-0000-0000-000000000000')) then -" + discountColumn + @"
                                else 0
                            end) as TotalDiscounts,
                            sum(case
	                            when DocType.CashierFlow = 1 then " + withtaxes + @"
	                            else 0.000
                            end) AS TotalCredit,
                            sum(case
	                            when DocType.CashierFlow = 2 then " + withtaxes + @"
	                            else 0.000
                            end) AS TotalDebit,
                            sum(case
                                    when DocType.CashierFlow = 1 then " + withtaxes + @"
                                    when DocType.CashierFlow = 2 then -1 * " + withtaxes + @"
                                    else 0.000
                                end) AS Total,
                            sum(case
                                    when DocType.CashierFlow = 1 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPriceToUserColumnName + @" * db.Quantity
                                    when DocType.CashierFlow = 2 and (db.ItemType = 15 || db.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPriceToUserColumnName + @" * -db.Quantity
                                    else 0.000
                                end) as Cost,
                            db.CurrencyId," + terminalColumn + @"<<GROUPNUMBERCONDITION>>,
                            sum(case
                                    when DocType.CashierFlow = 1 then " + withouttaxes + @"
                                    when DocType.CashierFlow = 2 then -1 * " + withouttaxes + @"
                                    else 0.000
                                end) AS TotalWithoutTaxes
                    	FROM documentsbodys as db
                                inner join
                             documentsheaders as dh ON dh.Guid = db.DocumentGuid
                                inner join 
                             items on db.ItemKeyId = items.KeyId
                                left join
                             Entities AS Entity On db.EntityKeyId = Entity.KeyId 
                                left join 
                             xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
                        <<GROUPBYPECONDITION>>" + terminalColumnGroup + @"ORDER BY PostalCode", cd),
                WhereClause =   "WHERE DocType.DocumentType = 0 AND db.ItemKeyId <> '9000' AND items.InformativeTax = 0 " +
                                "AND (DATE(db.CloseDate ) >= DATE(" + _initialDate.ParamHolder + ") " +
                                " AND   DATE( db.CloseDate ) <= DATE(" + _finalDate.ParamHolder + ")" + terminalConditionAux + ")",

                DataTableName = "TotalByPostalCode"
            };
				
			// Group number 0 groups by the full postal code. N groups by its first N characters,
			// so with N = 2, "1234-567" and "1299-001" share the row "12".
			if (_groupNumber.Value == 0)
			{
				query.Sql	= query.Sql.Replace("<<GROUPNUMBERCONDITION>>", " Entity.PostalCode as PostalCode ");
				query.Sql	= query.Sql.Replace("<<GROUPBYPECONDITION>>", "GROUP BY PostalCode");
			}
			else
			{
				query.Sql	= query.Sql.Replace("<<GROUPNUMBERCONDITION>>", " substring(Entity.PostalCode, 1, " + _groupNumber.Value.ToString() + ") as PostalCode ");
				query.Sql	= query.Sql.Replace("<<GROUPBYPECONDITION>>", "Group By substring(PostalCode, 1, " + _groupNumber.Value.ToString() + ")");
			}

			// This is a prefix match. A value of "12" keeps "1234-567", and a null or empty value
			// adds no condition.
			if (!String.IsNullOrEmpty(_postalCode.Value))
			{
				query.WhereClause += " AND PostalCode LIKE CONCAT(" + _postalCode.ParamHolder + ", '%') ";
			}

			// The translated entry inserted at the head of the country list means no country
			// filter. It is detected by comparing the translated text.
			if (_countries.Value != Language.Translate(37283))
			{
				query.WhereClause += " AND Entity.Country = " + _countries.ParamHolder + " ";
            }
            
            return query;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// Columns are read by position, and a NULL leaves the property at its default of zero
			// or null. Column 9 (TotalWithoutTaxes) goes to profitmargin instead of a property.
			List<TotalByPostalCodeData> listData = new List<TotalByPostalCodeData>(data.Rows.Count);
			decimal profitmargin = decimal.Zero;
            
            for (int i = 0; i < data.Rows.Count; i++)
			{
				var rrow = data.Rows[i];
				TotalByPostalCodeData row = new TotalByPostalCodeData();
				if (!rrow.IsNull(0)) row.Qnt = Convert.ToDecimal(rrow[0]);
				if (!rrow.IsNull(1)) row.TotalDiscounts = Convert.ToDecimal(rrow[1]);
				if (!rrow.IsNull(2)) row.TotalCredit = Convert.ToDecimal(rrow[2]);
				if (!rrow.IsNull(3)) row.TotalDebit = Convert.ToDecimal(rrow[3]);
				if (!rrow.IsNull(4)) row.Total = Convert.ToDecimal(rrow[4]);
				if (!rrow.IsNull(5)) row.Cost = Convert.ToDecimal(rrow[5]);
				if (!rrow.IsNull(6)) row.CurrencyId = Convert.ToInt32(rrow[6]);
				if (!rrow.IsNull(7)) row.Terminal = Convert.ToInt32(rrow[7]);
				if (!rrow.IsNull(8)) row.PostalCode = rrow[8].ToString();
				if (!rrow.IsNull(9)) profitmargin = Convert.ToDecimal(rrow[9]);

				// Profit is the untaxed total minus cost: 150 − 100 = 50. That gives a CostMargin
				// of 50 / 100 × 100 = 50 and, with Total 200, a SalesMargin of 25. The zero checks
				// skip the margins, which stay 0, because dividing a decimal by zero throws
				// DivideByZeroException.
				row.Profit = profitmargin - row.Cost;

				if (row.Cost != decimal.Zero)
				{
					row.CostMargin = (row.Profit / row.Cost) * 100;
				}

				if (row.Total != decimal.Zero)
				{
					row.SalesMargin = (row.Profit / row.Total) * 100;
				}

				listData.Add(row);
			}

			return listData;
		}

		public override void SetValues(IList values)
		{
			// Throws InvalidCastException unless the list really is a List<TotalByPostalCodeData>.
			_values = (List<TotalByPostalCodeData>)values;
		}

		#endregion Methods

		#region Private Properties

		private List<TotalByPostalCodeData> _values = new List<TotalByPostalCodeData>();

		public override string ReportGuid
		{
			get
			{
				return "B11F0565-19DC-4CC3-AE33-267501080A57";
			}
		}

		#endregion Private Properties

		#region Private Methods

		/// <summary>
		/// Creates the parameters and adds their groups in display order: postal code, taxes and
		/// totals, dates, then view-by. It finishes by calling the annual handler, which with the
		/// default monthly mode moves the dates from the whole current year to the first and last
		/// day of the current month.
		/// </summary>
		private void SetupParams()
        {
            #region PostalCodeGroup Params
            _postalCode = new ReportParameter<String>
			{
				Name = "PostalCode",
				Description = "",
				Caption = Language.Translate(37277),
				ParamHolder = "@postalCode",
				Dynamic = false,
				ValueWidth = 150.0
			};

			var listGroupNumber = new List<KeyValuePair<int, string>>();
			listGroupNumber.Add(new KeyValuePair<int, string>(0, Language.Translate(37278)));
			listGroupNumber.Add(new KeyValuePair<int, string>(1, "1"));
			listGroupNumber.Add(new KeyValuePair<int, string>(2, "2"));
			listGroupNumber.Add(new KeyValuePair<int, string>(3, "3"));
			listGroupNumber.Add(new KeyValuePair<int, string>(4, "4"));
            // Grouping by five characters is offered only when the licence's client country code
            // is 34.
            if(Utils.XDLicence.ClientCountryCode == 34)
            {
                listGroupNumber.Add(new KeyValuePair<int, string>(5, "5"));
            }
            _groupNumber = new ReportParameterList<int>
			{
				Name = "GroupNumber",
				Description = "",
				Caption = Language.Translate(37279),
				ParamHolder = "@groupNumber",
				Value = 0,
				Dynamic = false,
				ValueList = listGroupNumber
			};

			// Index 0 is the "no filter" sentinel, with the same translated text as key and label.
			// The default value is the licence's country code, so a country filter applies until
			// the user picks the sentinel.
			var countries = Localization.GetISO31661Alpha2().ToList();
			countries.Insert(0, new KeyValuePair<string, string>(Language.Translate(37283), Language.Translate(37283)));
			_countries = new ReportParameterList<string>
			{
				Name = "Country",
				Description = "",
				Caption = Language.Translate(40713),
				ParamHolder = "@country",
				Value = RalnoRa.Utils.Localization.Localization.GetCountryCode(RalnoRa.Utils.XDLicence.ClientCountryCode),
				Dynamic = false,
				ValueList = countries
			};


			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(37276))
			{
				Parameters = new List<ReportParameter>() { _postalCode, _groupNumber, _countries }
			});
			#endregion

			#region Taxes

			// Default 0 means without taxes, matching the initial _withTaxes = false. The handler
			// converts later choices into _withTaxes.
			_taxes = new ReportParameterList<int>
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
					new KeyValuePair<int, string>(0, Language.Translate(32987))
				}
			};
			_taxes.SelectionChanged += new EventHandler<EventArgs>(this.taxesTypeSelectionChanged);
			#endregion

			#region Totals
			var list = new List<KeyValuePair<int, String>>
			{
				new KeyValuePair<int, string>(1, Language.Translate(32980)),
				new KeyValuePair<int, string>(2, Language.Translate(32981)),
				new KeyValuePair<int, string>(3, Language.Translate(32982))
			};

			// Value 1 means monthly, 2 annual and 3 a free date range, as
			// totalsTypeSelectionChanged reads them; the default is monthly.
			_totals = new ReportParameterList<int>
			{
				Name = "Totais",
				Description = "",
				Caption = Language.Translate(32979),
				ParamHolder = "@totals",
				Value = 1,
				Dynamic = false,
				ValueList = list
			};

			_totals.SelectionChanged += new EventHandler<EventArgs>(this.totalsTypeSelectionChanged);

			// Keys are month numbers 1–12, defaulting to the current month.
			_monthlyTotals = new ReportParameterList<int>
			{
				Name = "Month",
				Description = Language.Translate(32983),
				Caption = Language.Translate(32984),
				ParamHolder = "@month",
				ValueList = populateMonthNames(),
				Value = DateTime.Today.Month,
				Dynamic = false
			};
			_monthlyTotals.SelectionChanged += new EventHandler<EventArgs>(this.monthlyTotalsTypeSelectionChanged);

			// Offers the current year and the ten before it, defaulting to the current year.
			_anualTotals = new ReportParameterList<int>
			{
				Name = "AnualTotals",
				Description = "",
				Caption = Language.Translate(32985),
				ParamHolder = "@monthlytotals",
				Value = DateTime.Now.Year,
				Dynamic = false,
				ValueList = populateLastXYears(10)
			};
			_anualTotals.SelectionChanged += new EventHandler<EventArgs>(this.anualTotalsTypeSelectionChanged);
			#endregion

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
			{
				Parameters = new List<ReportParameter>() {
					_taxes,
					_totals
				}
			});

			#region Dates
			// The explicit dates start hidden; only the free-range totals mode shows them.
			_initialDate = new ReportParameter<RalnoRa.Framework.Date> { Name = "InitialDate", Description = Language.Translate(32989), Caption = Language.Translate(32970), Value = new Date(DateTime.Now.Year, 1, 1), ParamHolder = "@initialDate", IsVisible = false, Dynamic = false };
			_finalDate = new ReportParameter<RalnoRa.Framework.Date> { Name = "EndDate", Description = Language.Translate(32990), Caption = Language.Translate(32971), Value = new Date(DateTime.Now.Year, 12, 31), ParamHolder = "@finalDate", IsVisible = false, Dynamic = false };

			// These ParamValue strings are provisional, because Refresh rewrites them from the
			// dates each time.
			_initialTime = new ReportParameter<DateTime> { ParamHolder = "@initialTime", ParamValue = _initialDate.Value.ToString("HH:mm:ss"), Dynamic = false };
			_finalTime = new ReportParameter<DateTime> { ParamHolder = "@finalTime", ParamValue = _finalDate.Value.ToString("HH:mm:ss"), Dynamic = false };

			#endregion

			// The terminal filter starts in General mode, matching the initial
			// terminalFilterSelected.
			_terminalFilterType = new ReportParameterList<int>
			{
				Name = "Terminals",
				Description = "",
				Caption = Language.Translate(32994),
				ParamHolder = "@terminalsFilterType",
				CaptionWidth = 75.0,
				Value = terminalFilterType_General,
				Dynamic = false,
				ValueList = new List<KeyValuePair<int, string>>()
					{
					new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(32995)),
					new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(32996)),
					new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(32997))
				},
				ValueWidth = 130.0,
				ValueHeight = 53.0,
				ViewType = ReportParameter.ParameterViewType.ListBox
			};
			_terminalFilterType.SelectionChanged += new EventHandler<EventArgs>(this.terminalFilterTypeSelectionChanged);

			// The terminal list is shown only while the filter mode is "by terminal", and its
			// ParamHolder is the one spliced into the terminal condition in GetQuery.
			_terminal = new ReportParameterList<int>
			{
				Name = "terminals",
				Description = "",
				Caption = Language.Translate(32998),
				CaptionWidth = 75.0,
				ParamHolder = "@terminals",
				Value = 1,
				Dynamic = false,
				ValueWidth = 150.0,
				ValueHeight = 53.0,
				ValueList = populateTerminal(),
				ViewType = ReportParameter.ParameterViewType.ListBox
			};

			// The time parameters sit in no visible group and reach ExecuteQuery only through this
			// list.
			_extraParams = new List<ReportParameter>()
			{
				_initialTime,
				_finalTime
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals, _monthlyTotals } });

			_viewBy = new ReportParameterGroup(Language.Translate(33013)) { Parameters = new List<ReportParameter>(), Orientation = ReportParameterGroup.ItemOrientation.Horizontal };
			_viewBy.Parameters.Add(_terminalFilterType);
			_viewBy.Parameters.Add(_terminal);
			ParameterGroups.Add(_viewBy);
			// Called directly so the initial dates follow the default totals mode and period.
			anualTotalsTypeSelectionChanged(null, null);
		}

        /// <summary>
        /// Key is the terminal Id, and the label is the Id followed by the description in brackets,
        /// such as 3 [Description].
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            var list = new List<KeyValuePair<int, string>>();
            foreach (var item in GlobalVars.GlobalListTerminals)
            {
				list.Add(new KeyValuePair<int, string>(item.Id, item.Id + " [" + item.Description + "]"));
            }
            return list;
        }

        public List<KeyValuePair<int, string>> populateMonthNames()
		{
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
			// DateTimeFormat.MonthNames has 13 entries, so only the first 12 are taken, keyed
			// 1–12.
			for (int i = 0; i <= 11; i++)
			{
				list.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i] ?? ""));
			}
			return list;
		}

		public List<KeyValuePair<int, String>> populateLastXYears(int years)
		{
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
			// The loop is inclusive, so years = 10 yields 11 entries, from the current year back
			// to ten years earlier.
			for (int i = 0; i <= years; i++)
			{
				list.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
			}
			return list;
		}

		/// <summary>
		/// Copies the chosen mode into terminalFilterSelected for GetQuery and shows the terminal
		/// list only for the by-terminal mode.
		/// </summary>
		private void terminalFilterTypeSelectionChanged(object sender, EventArgs e)
		{
			switch (_terminalFilterType.Value)
			{
				case terminalFilterType_General:
				{
					_terminal.IsVisible = false;
						terminalFilterSelected = terminalFilterType_General;
					break;
				}
				case terminalFilterType_ByTerminal:
				{
					_terminal.IsVisible = true;
						terminalFilterSelected = terminalFilterType_ByTerminal;
						break;
				}
					case terminalFilterType_AllTerminals:
					{
						_terminal.IsVisible = false;
						terminalFilterSelected = terminalFilterType_AllTerminals;
						break;
					}
				}
			}

		private void taxesTypeSelectionChanged(object sender, EventArgs e)
		{
			// Key 1 is the with-taxes entry, and any other value means without taxes.
			if (_taxes.Value == 1)
			{
				_withTaxes = true;
			}
			else
			{
				_withTaxes = false;
			}
		}

		/// <summary>
		/// Switches which period controls are visible and resets the dates to match. Monthly runs
		/// from the first to the last day of the chosen month (month 2 of a leap year ends on day
		/// 29). Annual runs from 1 January to 31 December of the chosen year. Free range resets to
		/// the current calendar year.
		/// </summary>
		private void totalsTypeSelectionChanged(object sender, EventArgs e)
		{
			if (_totals.Value == 1)
			{
				_monthlyTotals.IsVisible = true;
				_anualTotals.IsVisible = true;
				_initialDate.IsVisible = false;
				_finalDate.IsVisible = false;
				_initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
				_finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
			}
			else
			{
				if (_totals.Value == 2)
				{
					_monthlyTotals.IsVisible = false;
					_anualTotals.IsVisible = true;
					_initialDate.IsVisible = false;
					_finalDate.IsVisible = false;
					_initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
					_finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
				}
				else
				{
					_monthlyTotals.IsVisible = false;
					_anualTotals.IsVisible = false;
					_initialDate.IsVisible = true;
					_finalDate.IsVisible = true;
					_initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
					_finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
				}
			}
		}

		/// <summary>
		/// Recomputes the month range whatever the mode; the month control is visible only in
		/// monthly mode.
		/// </summary>
		private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
		{
			_initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
			_finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
		}

		/// <summary>
		/// Any mode other than monthly gets the whole chosen year.
		/// </summary>
		private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
		{
			if (_totals.Value == 1)
			{
				_initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
				_finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
			}
			else
			{
				_initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
				_finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
			}
		}

		#endregion Private Methods

		#region Fields
		private ReportParameterList<int> _taxes;
		private ReportParameterList<int> _totals;
		private ReportParameterList<int> _anualTotals;
		private ReportParameterList<int> _monthlyTotals;
		private ReportParameter<Date> _initialDate;
		private ReportParameter<Date> _finalDate;
		private ReportParameter<DateTime> _initialTime;
		private ReportParameter<DateTime> _finalTime;
		private ReportParameter<String> _postalCode;
		private ReportParameterList<int> _groupNumber;
		private ReportParameterList<String> _countries;

		private ReportParameterList<int> _terminalFilterType;
		/// <summary>
		/// Mirrors _terminalFilterType.Value and is set only by its handler; GetQuery reads it.
		/// </summary>
		private int terminalFilterSelected = terminalFilterType_General;
		private ReportParameterList<int> _terminal;
		private ReportParameterGroup _viewBy;

		// Reflect for columns
		private System.Collections.ObjectModel.ObservableCollection<RalnoRa.Framework.Column> _columns;

		private List<ReportParameter> _extraParams;
		/// <summary>
		/// Set only by taxesTypeSelectionChanged, and it switches the amount and discount
		/// expressions in GetQuery.
		/// </summary>
		private Boolean _withTaxes	= false;
		/// <summary>
		/// These are the keys of the terminal filter list and the cases in its handler.
		/// </summary>
		private const int terminalFilterType_General		= 1;
		private const int terminalFilterType_ByTerminal      = 2;
		private const int terminalFilterType_AllTerminals		= 3;



		#endregion Private Fields
	}
}
