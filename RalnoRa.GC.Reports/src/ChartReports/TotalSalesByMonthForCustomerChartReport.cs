/*
 * Builds a stacked-bar chart of monthly totals, with one series per year over a configurable
 * number of recent years, optionally limited to one customer. The main constructor creates three
 * widget parameters for document type, year count and tax flag, and the WithTax and Years
 * properties read and write those parameter objects directly. Refresh has ReportDataProvider run
 * the SQL from GetQuery, then GetValuesFromDataTable turns the rows into year series, and these
 * back both Values and Series. GetQuery rereads the document-type parameter on each call, so a
 * widget change takes effect on the next refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ClassTranslation(32935)]
    [ReportDataType(typeof(TotalSalesByMonthForCustomerData))]
    public class TotalSalesByMonthForCustomerChartReport : ChartReport
    {
        bool _showSeriesLabel;
        /// <summary>
        /// Kept in step with the DocType parameter: the typed constructor sets it, and each
        /// GetQuery call overwrites it from _docTypeParam.Value.
        /// </summary>
        EDocumentType _docType;

        ReportParameterList<int> _docTypeParam;
        ReportParameter<int> _years;
        ReportParameter<bool> _withTax;

        /// <summary>
        /// Chains through this(null); null cannot convert to EDocumentType, so the string
        /// constructor runs, which leaves no customer filter and excludes tax.
        /// </summary>
        public TotalSalesByMonthForCustomerChartReport()
            : this(null)
        {
        }

        /// <summary>
        /// Runs the string constructor first through this(null) so the parameter objects exist,
        /// then overwrites the document type, tax flag and title. Byrdocuments picks title text
        /// 38626 and every other type picks 32938, both filled with the year count, which is 3 at
        /// this point.
        /// </summary>
        public TotalSalesByMonthForCustomerChartReport(EDocumentType docType, bool withTax)
            : this(null)
        {
            _docType = docType;
            _docTypeParam.Value = (int)_docType;
            _withTax.Value = withTax;
            if (_docType == EDocumentType.Byrdocuments)
                _chartName = Language.Translate(38626, Years.ToString());
            else
                _chartName = Language.Translate(32938, Years.ToString());
        }

        /// <summary>
        /// Every other constructor ends here. The parameters must be built before WithTax and Years
        /// are assigned, because those properties write straight into _withTax and _years and would
        /// throw NullReferenceException while the fields are null.
        /// </summary>
        public TotalSalesByMonthForCustomerChartReport(string customerKeyId = null, bool withTax = false)
        {
	        AutoGenerate = true;

	        // Starts from the default EDocumentType value, since _docType is still unassigned
	        // here; the list offers only the values 0 and 1.
	        _docTypeParam = new ReportParameterList<int>
	        {
		        Name = "DocType",
		        Value = (int)_docType,
		        Caption = Language.Translate(30980),
		        ValueList = new List<KeyValuePair<int, string>>
		        {
			        new KeyValuePair<int, string>(0, Language.Translate(10167)),
			        new KeyValuePair<int, string>(1, Language.Translate(32097))
		        },
		        ShowOnWidget = true
	        };

	        _years = new ReportParameter<int>
	        {
		        Name = "Years",
		        Value = 3,
		        Caption = Language.Translate(43441),
		        ShowOnWidget = true
	        };

	        _withTax = new ReportParameter<bool>
	        {
		        Name = "WithTax",
		        Value = false,
		        Caption = Language.Translate(43442),
		        ShowOnWidget = true
	        };

	        ParameterGroups.Add(new ReportParameterGroup(Language.Translate(4185))
	        {
		        Parameters = new List<ReportParameter>
		        {
			        _docTypeParam,
			        _years,
			        _withTax
		        }
	        });

	        // A null key means all customers, and GetQuery then adds no customer condition.
	        CustomerKeyId = customerKeyId;
	        WithTax = withTax;
	        Years = 3;

	        // Replaces the field-initializer title (text 32935) with text 32938 filled with the
	        // year count; Name keeps returning 32935.
	        _chartName = Language.Translate(32938, Years.ToString());
        }

        /// <summary>
        /// Compared with documentsbodys.EntityKeyId as a SQL string literal.
        /// </summary>
        public string CustomerKeyId { get; set; }

        public bool WithTax
        {
            get { return _withTax.Value; }
            set { _withTax.Value = value; }
        }

        /// <summary>
        /// Number of years, the current one included, that the query filters on and that
        /// GetValuesFromDataTable builds series for.
        /// </summary>
        public int Years
        {
            get { return _years.Value; }
            set { _years.Value = value; }
        }


        #region IReport Members

        string _chartName = Language.Translate(32935);

        public override string ChartName
        {
            get { return _chartName; }
        }

        string _description = "TotalSalesByMonthPerYear";

        public override string Description
        {
            get { return _description; }
        }

        DiagramType _diagramType = DiagramType.XYDiagram;

        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        SeriesType _seriesType = SeriesType.StackedBar;

        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        string _argumentDataMember = "Month";

        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        string _valueDataMember = "Total";

        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        string _displayName = Language.Translate(31604);

        public override string DisplayName
        {
            get { return _displayName; }
        }

        bool _showLegend = true;

        public override bool ShowLegend
        {
            get { return _showLegend; }
        }

        MyNumericFormat _myNumericFormat = MyNumericFormat.Currency;

        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        public override bool ShowSeriesLabel
        {
            get { return _showSeriesLabel; }
        }

        MyPointView _myPointView = MyPointView.Bar;

        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        public override string Name
        {
            get { return Language.Translate(32935); }
        }

        /// <summary>
        /// Shared backing list for Values and Series; Refresh and SetValues replace the list rather
        /// than changing it in place.
        /// </summary>
        List<ChartSeries> _values = new List<ChartSeries>();

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(TotalSalesByMonthForCustomerData); }
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns => null;

        /// <summary>
        /// When the provider returns null, the previous series stay and ReportRefreshed is still
        /// raised. When anything throws, the exception is logged and swallowed, and the event is
        /// not raised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (data != null)
                    _values = (List<ChartSeries>)GetValuesFromDataTable(data);

                if (ReportRefreshed != null)
                    ReportRefreshed(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override ReportQuery GetQuery()
        {
            var docColumnName = string.Empty;
            var docRevColumnName = "-";
            var clauseDocId = " ";

			// Amounts are converted with CurrencyRate; the tax flag chooses gross TotalAmount or
			// TotalNetAmount.
			string totalAll = WithTax ? "documentsbodys.TotalAmount * documentsbodys.CurrencyRate" : "documentsbodys.TotalNetAmount * documentsbodys.CurrencyRate";

            // Backslashes and single quotes are doubled inside the literal, so the key ab'c
            // becomes 'ab''c'.
            var customerId = CustomerKeyId != null ? " and documentsbodys.EntityKeyId = '" + CustomerKeyId.Replace("\\", "\\\\").Replace("'", "''") + "' " : " ";

			// Each document amount is rounded to the global currency's decimal places before
			// summing.
			var decimalPlaces = GlobalVars.GlobalCurrency.DecimalPlaces.ToString();
	        _docType = (EDocumentType) _docTypeParam.Value;
			// Sign prefixes: by default CashierFlow 1 adds and flow 2 subtracts, and for
			// Byrdocuments they swap. A flow-2 document of 50 therefore counts -50 normally and
			// +50 for Byrdocuments. EDocumentType.All adds no document-type condition and keeps
			// the default signs.
			if (_docType != EDocumentType.All)
            {
                clauseDocId = " and xconfigdocumentstypes.DocumentType = " + (int)_docType + " ";
                if (_docType == EDocumentType.Byrdocuments)
                {
                    docColumnName = "-";
                    docRevColumnName = "";
                }
            }

            // Returns one row per year and month in ascending order, with Year, Month and Total
            // columns that GetValuesFromDataTable reads by name. The filter sits in WhereClause,
            // apart from Sql, which carries the WHERE_CLAUSE marker where a where clause belongs.
            // With Years = 3 the condition is year(CloseDate) >= year(now()) - 2, which covers the
            // current year and the two before it; documents with CashierFlow 0 are left out.
            var query = new ReportQuery
            {
                Sql = @"select
	                    	year(documentsbodys.CloseDate) as Year,
	                    	month(documentsbodys.CloseDate) as Month,
	                    	sum(case
	                    		when xconfigdocumentstypes.CashierFlow = 1 then " + docColumnName + @"round(" + totalAll + @", " + decimalPlaces + @")
	                    		when xconfigdocumentstypes.CashierFlow = 2 then " + docRevColumnName + @"round(" + totalAll + @", " + decimalPlaces + @")
	                    		else 0
	                    		end) as Total
	                    from
	                    	documentsbodys
	                    		inner join 
	                    	xconfigdocumentstypes ON xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
	                    " + ReportQuery.WHERE_CLAUSE + @"
	                    group by Year, Month
	                    order by Year, Month",
                WhereClause = @"where xconfigdocumentstypes.CashierFlow <> 0 and year(documentsbodys.CloseDate) >= year(now()) - "
				+ (Years - 1)
				+ clauseDocId + customerId,
                DataTableName = "TotalSalesByMonthReportChart"
            };

            return query;

        }

        /// <summary>
        /// Returns one ChartSeries per year, oldest first, each holding twelve month points; query
        /// rows overwrite the matching zero placeholders.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var listChartSeries = new List<ChartSeries>();

	        for (var i = 0; i < Years; i++)
	        {
		        // The year offset simplifies to i - Years + 1. With Years = 3, i = 0, 1, 2 gives
		        // -2, -1, 0, so the series are named for two years ago, last year and the current
		        // year.
		        var series = new ChartSeries
		        {
			        DisplayName = DateTime.Now.AddYears(Years - ((Years * 2) - i - 1)).Year.ToString(),
			        ArgumentDataMember = ArgumentDataMember,
			        ValueDataMember = ValueDataMember
		        };

				//preenche a series com os 12 meses e os valores 0, para aparecerem todos os meses no grafico
				for (var j = 1; j <= 12; j++)
				{
					var t = new TotalSalesByMonthForCustomerData();
					// Month names come from the current culture, the same lookup used for query
					// rows, so the names line up when rows are merged.
					t.Month = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(j);
					t.Total = 0;
					series.Values.Add(t);
				}

		        listChartSeries.Add(series);
			}

			try
			{
				for (var i = 0; i < data.Rows.Count; i++)
				{
					var dtRow = data.Rows[i];

					// A year outside the built series leaves item null, and that row is dropped.
					var key = dtRow["Year"].ToString();
					ChartSeries item = null;

					//procura se o ano da iteração está disponível na seriesChart
					for (var j = 0; j < listChartSeries.Count; j++)
					{
						if (listChartSeries[j].DisplayName.Equals(key))
						{
							item = listChartSeries[j];
							break;
						}
					}

					var row = new TotalSalesByMonthForCustomerData();
					if (!dtRow.IsNull("Month"))
					{
						// The unboxing casts need Month returned as int and Total as decimal. Any
						// other type throws InvalidCastException, which is logged and rethrown.
						row.Month = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)dtRow["Month"]);
					}
					if (!dtRow.IsNull("Total"))
					{
						row.Total = (decimal)dtRow["Total"];
					}
					
					//procura se o mês da iteração está disponivel na seriesChart
					if (item != null)
					{
						for (int j = 0; j < item.Values.Count; j++)
						{
							// A row with a null Month matches no placeholder and is ignored. A
							// match replaces the placeholder at its index, so the points keep
							// month order 1 to 12.
							if (((TotalSalesByMonthForCustomerData)item.Values[j]).Month.Equals(row.Month))
							{
								item.Values[j] = row;
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				throw ex;
			}

			return listChartSeries;
        }

        #endregion

        #region Series chart
        public override List<ChartSeries> Series { get { return _values; } }

        /// <summary>
        /// Casts to List&lt;ChartSeries&gt;; any other IList type throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ChartSeries>)values;
        }
        #endregion

        #region BI20
        /// <summary>
        /// Specification BI19 - guid of this report
        /// </summary>
        public override string ReportGuid => "8BB32864-0C30-4BD3-A7E7-4A4CFCE78B6D";
        #endregion BI20
    }
}
