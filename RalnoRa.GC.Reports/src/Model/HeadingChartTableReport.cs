/*
 * Builds an account-heading report that pairs a yearly table of monthly ledger totals with a line
 * chart for the row the user selects. SetupParams fills combo boxes from the global heading and
 * business account lists and adds check boxes for the budget and balance lines. Refresh runs
 * GetQuery against businessaccountledger, and GetValuesFromDataTable folds the per-month sums into
 * one HeadingTableData row per year. RefreshChart then runs GetChartQuery against
 * businessAccountBudget, and GetChartValuesFromDataTable builds actual, budget and cumulative
 * balance series from that result and from SelectedRow, so the table must be loaded and a row
 * selected before the chart shows actual amounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Linq;
using System.Reflection;
using System.Globalization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    //Tabla que muestra el resumen de todo y al clickear en la fila te muestra el gráfico con sus resultados para
    //el grupo de cuentas seleccionado
    [ReportDataType(typeof(HeadingTableData))]
    public class HeadingChartTableReport : ChartTableReport
    {
        /// <summary>
        /// _chartValues is swapped for a new list by RefreshChart and exposed through Series;
        /// _tableValues is swapped by Refresh or SetValues and exposed through Values.
        /// </summary>
        private List<ChartSeries> _chartValues = new List<ChartSeries>();
        private List<HeadingTableData> _tableValues = new List<HeadingTableData>();

        /// <summary>
        /// _accountHeading and _businessAccount feed the ledger where clause in GetQuery, and
        /// _accountHeading also picks the budget row in GetChartQuery.
        /// </summary>
        private ReportParameterList<int> _accountHeading;
        private ReportParameterList<int> _businessAccount;
        private ReportParameterList<int> _accountCategory;
        /// <summary>
        /// These two flags decide which of the budget and balance series
        /// GetChartValuesFromDataTable adds after the actual series.
        /// </summary>
        private ReportParameter<bool> _showBudgetLine;
        private ReportParameter<bool> _showBalanceLine;

        private ObservableCollection<Column> _columns;

        public HeadingChartTableReport() : base()
        {
            // SetupParams reads the global account lists once, here, so the combo boxes keep the
            // entries that existed when the report was constructed.
            this.SetupParams();
            this.AutoGenerate = false;
            // The column list is kept here, but the Columns property builds a new list from the
            // type on every call.
            _columns = typeof(HeadingTableData).GetColumns();
            this.VerifyAvailableContent();
        }

        private void VerifyAvailableContent()
        {
            // This only warns the user. The report is still built, with an empty heading list.
            if (GlobalVars.GlobalListAccountHeading.Count < 1)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning,
                    Utils.Localization.Language.Translate(Words.NoAccountHeadingAvailable),
                    Utils.Localization.Language.Translate(Words.Noinformationtodisplay));
            }
        }

        private void SetupParams()
        {
            // Value 1 selects heading Id 1 by default, whether or not that Id is in the list built
            // by populateAccountHeadings.
            _accountHeading = new ReportParameterList<int>
            {
                Name = "AccountHeading",
                Description = "",
                Caption = Language.Translate(Words.AccountHeading),
                CaptionWidth = 40,
                ParamHolder = "@accountHeading",
                Value = 1,
                Dynamic = false,
                ValueWidth = 130,
                ValueList = populateAccountHeadings(),
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };

            // Value 0 matches the 'All accounts' entry that populateBusinessAccount puts first,
            // which GetQuery reads as no business account filter.
            _businessAccount = new ReportParameterList<int>
            {
                Name = "BusinessAccount",
                Description = "",
                Caption = Language.Translate(Words.BusinessAccount),
                CaptionWidth = 40,
                ParamHolder = "@businessAccount",
                Value = 0,
                Dynamic = false,
                ValueWidth = 130,
                ValueList = populateBusinessAccount(),
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };

            _accountCategory = new ReportParameterList<int>
            {
                Name = "accountCategorys",
                Description = "",
                Caption = Language.Translate(Words.Account),
                CaptionWidth = 54,
                ParamHolder = "@accountCategory",
                Value = 0,
                Dynamic = false,
                ValueWidth = 120,
                ValueList = populateAccountCategory(),
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };

            _showBalanceLine = new ReportParameter<bool>
            {
                Name = "showBalanceLine",
                Description = Language.Translate(Words.AccountBalance),
                Caption = Language.Translate(Words.ShowAccountBalance),
                ParamHolder = "@showBalanceLine",
                Value = true,
                Dynamic = false
            };

            _showBudgetLine = new ReportParameter<bool>
            {
                Name = "showBudgetLine",
                Description = Language.Translate(Words.DefaultBudget),
                Caption = Language.Translate(Words.ShowDefaultBudget),
                ParamHolder = "@showBudgetLine",
                Value = true,
                Dynamic = false
            };

            // The groups are added in this order: heading, business account, then the two line
            // flags stacked vertically. Every ExecuteQuery call in this class receives all of
            // them.
            this.ParameterGroups.Add(new ReportParameterGroup("reportPArameterGroup")
            {
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal,
                Parameters = new List<ReportParameter>(1) { _accountHeading }
            });

            this.ParameterGroups.Add(new ReportParameterGroup("BusinessAccontParameterGroup")
            {
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal,
                Parameters = new List<ReportParameter>(1) { _businessAccount}
            });            

            this.ParameterGroups.Add(new ReportParameterGroup("ChartLinesConfigGroup")
            {
                Orientation = ReportParameterGroup.ItemOrientation.Vertical,
                Parameters = new List<ReportParameter>(2) { _showBudgetLine, _showBalanceLine }
            });

        }


        /// <summary>
        /// Maps each global heading to an Id/Name pair in list order. No 'All' entry with key 0 is
        /// added here, so the heading filter in GetQuery is never skipped. An empty global list
        /// gives an empty combo while Value stays 1.
        /// </summary>
        private List<KeyValuePair<int, string>> populateAccountHeadings()
        {
            List<KeyValuePair<int, string>> _returnValues = new List<KeyValuePair<int, string>>();
            foreach (AccountHeadingBE item in GlobalVars.GlobalListAccountHeading)
            {
                _returnValues.Add(new KeyValuePair<int, string>(item.Id, item.Name));
            }
            return _returnValues;
        }

        /// <summary>
        /// Key 0 stands for all accounts and is placed first; category Ids follow in the order of
        /// the global list.
        /// </summary>
        private List<KeyValuePair<int, string>> populateAccountCategory()
        {
            List<KeyValuePair<int, string>> _returnValues = new List<KeyValuePair<int, string>>();

            _returnValues.Add(new KeyValuePair<int, string>(0, Language.Translate(Words.AllAccounts)));
            foreach (AccountCategoriesBE item in GlobalVars.GlobalListAccountCategories)
            {
                _returnValues.Add(new KeyValuePair<int, string>(item.Id, item.Name));
            }
            return _returnValues;
        }

        /// <summary>
        /// Built like populateAccountCategory from the global business account list; key 0 is the
        /// default that GetQuery treats as unfiltered.
        /// </summary>
        private List<KeyValuePair<int, string>> populateBusinessAccount()
        {
            List<KeyValuePair<int, string>> _returnValues = new List<KeyValuePair<int, string>>();
            _returnValues.Add(new KeyValuePair<int, string>(0, Language.Translate(Words.AllAccounts)));
            foreach (var item in GlobalVars.GlobalListBusinessAccount)
            {
                _returnValues.Add(new KeyValuePair<int, string>(item.Id, item.Name));
            }
            return _returnValues;
        }

        public override string ChartName
        {
            get
            {
                return Utils.Localization.Language.Translate(Words.BusinessAccountLedger);
            }
        }

        public override DiagramType DiagramType
        {
            get
            {
                return DiagramType.XYDiagram;
            }
        }

        public override SeriesType SeriesType
        {
            get
            {
                return SeriesType.Line;
            }
        }

        /// <summary>
        /// The chart plots HeadingChartData points, whose Month holds the localized month name and
        /// Total the amount, matching these two member names.
        /// </summary>
        public override string ArgumentDataMember
        {
            get
            {
                return "Month";
            }
        }

        public override string ValueDataMember
        {
            get
            {
                return "Total";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Rubrica";
            }
        }

        /// <summary>
        /// Returns whichever list the latest RefreshChart assigned, so callers holding an older
        /// reference do not see new series.
        /// </summary>
        public override List<ChartSeries> Series { get { return _chartValues; } }

        public override MyNumericFormat MyNumericFormat { get { return MyNumericFormat.Currency; } }

        public override bool ShowSeriesLabel
        {
            get
            {
                return false;
            }
        }

        public override MyPointView MyPointView { get { return MyPointView.ArgumentAndValues; } }

        public override string Name
        {
            get
            {
                return Language.Translate(Words.AccountHeadingBalance);
            }
        }

        public override IList Values
        {
            get
            {
                return _tableValues;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(HeadingTableData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return typeof(HeadingTableData).GetColumns();
            }
        }

        /// <summary>
        /// Runs the budget query and rebuilds the series. If the provider returns null the previous
        /// series stay, but ReportChartRefreshed is still raised.
        /// </summary>
        public override void RefreshChart()
        {
            DataTable data =
                ReportDataProvider.GetInstance().ExecuteQuery(this.GetChartQuery(), this.ParameterGroups);
            if (data != null)
                _chartValues = (List<ChartSeries>)GetChartValuesFromDataTable(data);

            if (ReportChartRefreshed != null)
                ReportChartRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same pattern for the table: a null result keeps the previous rows, and ReportRefreshed
        /// is raised either way.
        /// </summary>
        public override void Refresh()
        {
            DataTable data =
                ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            if (data != null)
                _tableValues = (List<HeadingTableData>)GetValuesFromDataTable(data);

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {                    
            // A value of 0 means "All accounts" and adds no filter. Any other value is
            // concatenated into the SQL as text.
            string businessAccountFilter = this._businessAccount.Value == 0 ? " " : " AND BusinessAccountId = " + this._businessAccount.ParamValue + "";

                // Rows are grouped by year and month of CreationDate, giving one TotalMonth per
                // month: BalanceType 2 adds Amount, BalanceType 1 subtracts it, any other type
                // adds 0. For example amounts of 100 (type 2) and 30 (type 1) in March give 70.
                // Sql holds the WHERE_CLAUSE marker ahead of group by, and WhereClause carries the
                // heading filter plus the optional business account filter.
                var _query = new ReportQuery()
                {
                Sql = @"Select 
                        AccountHeadingId as Id, 
                        Month(CreationDate) as Month, 
                        Year(CreationDate) as Year, 
                        sum(case
                            when BalanceType = 2 then Amount 
                            when BalanceType = 1 then -1 * Amount 
                            else 0.000
                        end) AS TotalMonth
                    from businessaccountledger " + ReportQuery.WHERE_CLAUSE + "group by " +
                                                          @"Year(CreationDate),
                        Month(CreationDate)",
                WhereClause =
                    " where(" +
                    " ( AccountHeadingId = " + this._accountHeading.ParamValue + " )" + businessAccountFilter +
                    " )",
                DataTableName = "businessAccountLedger"
            };
            return _query;
        }

        /// <summary>
        /// Builds the budget query for the chart. Each budget row carries twelve amounts M1 to M12
        /// and twelve type flags T1 to T12, which GetChartValuesFromDataTable reads by those names.
        /// </summary>
        public ReportQuery GetChartQuery()
        {
            // With no selected row the where clause adds no year or entity filter, so every
            // 'AccountHeadings' budget row is returned.
            var _year = (HeadingTableData)this.SelectedRow != null ? " and Year = " + ((HeadingTableData)this.SelectedRow).Year.ToString() + " " : " ";
            // The budget row is matched on EntityId against the chosen account heading, not on the
            // selected row's Id.
            _year += (HeadingTableData)this.SelectedRow != null ? " and EntityId = " + this._accountHeading.ParamValue + " " : " ";
            // Only rows with EntityDescription 'AccountHeadings' are read; from the selected row
            // only its Year is used.
            return new ReportQuery
            {
                Sql = @"Select EntityId as Id, Year,    M1,T1, M2,T2, M3,T3, M4,T4, M5,T5, M6,T6,   M7,T7, M8,T8, M9,T9, M10,T10, M11,T11, M12,T12  from businessAccountBudget " + ReportQuery.WHERE_CLAUSE,
                WhereClause =
                    " where (  EntityDescription = 'AccountHeadings' " + _year + " )",
                DataTableName = "businessAccountBudget"
            };
        }

        /// <summary>
        /// Pivots the ledger result: each input row is one month of one year, and the output has
        /// one HeadingTableData per year with its M properties set and Total as their sum. For
        /// example rows (2023, 1, 50) and (2023, 3, 20) yield one 2023 row with M1 = 50, M3 = 20
        /// and Total = 70.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<HeadingTableData> returnList = new List<HeadingTableData>();
            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // item is created for every row but is only added to the list when its year
                    // has not been seen before.
                    HeadingTableData item = new HeadingTableData();
                    DataRow row = data.Rows[i];
                    if (!row.IsNull("TotalMonth") && !row.IsNull("Month") && !row.IsNull("Year"))
                    {
                        // Month and Year come from the SQL Month() and Year() results. TotalMonth
                        // is turned into text and parsed back with Convert.ToDecimal, which uses
                        // the current culture's number format.
                        int _month = Convert.ToInt32(row["Month"]);
                        int _year = Convert.ToInt32(row["Year"]);
                        // Rows missing the total, month or year are skipped, so those amounts
                        // never reach Total.
                        decimal _value = Convert.ToDecimal(row["TotalMonth"].ToString());

                        // All months of one year share one row. The first month seen creates the
                        // row, and later months fill their M property and add to Total.
                        if (returnList.Exists(x => x.Year == _year))
                        {
                            // Exists has just found a match, so FirstOrDefault returns a row here
                            // and not null.
                            var _oldValue = returnList.FirstOrDefault(x => x.Year == _year);
                            // The row is removed and added again, so a year moves to the end of
                            // the list each time a month is added to it.
                            returnList.Remove(_oldValue);
                            // The property is looked up by name, so Month must be 1 to 12 to match
                            // M1..M12. Any other value makes GetProperty return null and the call
                            // throws.
                            typeof(HeadingTableData).GetProperty("M" + _month.ToString()).SetValue(_oldValue, _value);
                            // A repeated month within one year would overwrite its M value but
                            // still add to Total; the query's group by on year and month keeps
                            // each pair unique.
                            _oldValue.Total += _value;
                            returnList.Add(_oldValue);
                        }
                        else
                        {
                            // A new year takes the same reflection path, so the Month 1 to 12 rule
                            // applies here as well.
                            typeof(HeadingTableData).GetProperty("M" + _month.ToString()).SetValue(item, _value);
                            item.Year = _year;
                            item.Total += _value;
                            returnList.Add(item);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The exception is logged and then rethrown. "throw ex" resets the stack trace to
                // this point.
                throw ex;
            }
            return returnList;
        }

        /// <summary>
        /// Merges every budget row into one HeadingTableData, then builds up to three twelve-point
        /// series from it and from SelectedRow: actual, budget and cumulative balance. A month no
        /// row has a value for keeps whatever HeadingTableData starts with.
        /// </summary>
        public override IList GetChartValuesFromDataTable(DataTable data)
        {
            List<ChartSeries> returnList = new List<ChartSeries>();

            // _budgetData gathers the budget across all returned rows; _selectedData is the table
            // row picked by the user and may be null.
            HeadingTableData _budgetData = new HeadingTableData();
            HeadingTableData _selectedData = (HeadingTableData)this.SelectedRow;
            for (int i = 0; i < data.Rows.Count; i++)
            {
                DataRow row = data.Rows[i];
                // Each M column is parsed from its text with StringUtils.StringToDecimal and only
                // when not null, so a null month keeps the value from an earlier row.
                if (!row.IsNull("M1"))
                    _budgetData.M1 = StringUtils.StringToDecimal(row["M1"].ToString());
                if (!row.IsNull("M2"))
                    _budgetData.M2 = StringUtils.StringToDecimal(row["M2"].ToString());
                if (!row.IsNull("M3"))
                    _budgetData.M3 = StringUtils.StringToDecimal(row["M3"].ToString());
                if (!row.IsNull("M4"))
                    _budgetData.M4 = StringUtils.StringToDecimal(row["M4"].ToString());
                if (!row.IsNull("M5"))
                    _budgetData.M5 = StringUtils.StringToDecimal(row["M5"].ToString());
                if (!row.IsNull("M6"))
                    _budgetData.M6 = StringUtils.StringToDecimal(row["M6"].ToString());
                if (!row.IsNull("M7"))
                    _budgetData.M7 = StringUtils.StringToDecimal(row["M7"].ToString());
                if (!row.IsNull("M8"))
                    _budgetData.M8 = StringUtils.StringToDecimal(row["M8"].ToString());
                if (!row.IsNull("M9"))
                    _budgetData.M9 = StringUtils.StringToDecimal(row["M9"].ToString());
                if (!row.IsNull("M10"))
                    _budgetData.M10 = StringUtils.StringToDecimal(row["M10"].ToString());
                if (!row.IsNull("M11"))
                    _budgetData.M11 = StringUtils.StringToDecimal(row["M11"].ToString());
                if (!row.IsNull("M12"))
                    _budgetData.M12 = StringUtils.StringToDecimal(row["M12"].ToString());

                // This pass runs after the M columns of the same row are read, so the sign is
                // applied to this row's values. When several rows come back, a later row
                // overwrites earlier months it has values for.
                for (int j = 1; j <= 12; j++)
                {
                    if (!row.IsNull("T" + j.ToString()))
                    {
                        PropertyInfo currentMonth = typeof(HeadingTableData).GetProperty("M" + j.ToString());
                        decimal currentValue = (decimal) currentMonth.GetValue(_budgetData);
                        // A T column holding "2" flips the sign of that month's budget, so "2"
                        // months are charted as negative amounts.
                        if (row["T" + j.ToString()].ToString() == "2") //Debe
                            currentMonth.SetValue(_budgetData, -currentValue);
                    }
                }
            }

            // The actual series takes the selected year's M1 to M12 from the table row, one point
            // per month labelled with the localized month name.
            if (_selectedData != null)
            {
                ChartSeries _series = new ChartSeries(); //Linea con todos las cuentas existentes
                _series.DisplayName = Language.Translate(Words.Actually);
                _series.ArgumentDataMember = this.ArgumentDataMember;
                _series.ValueDataMember = this.ValueDataMember;
                for (int i = 1; i <= 12; i++)
                {
                    PropertyInfo currentMonth =typeof(HeadingTableData).GetProperty("M" + i.ToString());
                    HeadingChartData serieData = new HeadingChartData();
                    // GetMonthName follows the current culture, so the chart's argument labels
                    // change with the UI language.
                    serieData.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                    serieData.Total = (decimal)currentMonth.GetValue(_selectedData);                                            
                    _series.Values.Add(serieData);
                }
                returnList.Add(_series);

                // The budget series is built whenever either line is on, because the balance line
                // is derived from it even when the budget line itself is hidden.
                if(_showBudgetLine.Value || _showBalanceLine.Value)
                { 
                    // The budget series reads the merged budget in the same month order as the
                    // actual series, which the balance pass below depends on.
                    ChartSeries _budgetSeries = new ChartSeries(); //Linea de presupuesto
                    _budgetSeries.DisplayName = Language.Translate(Words.DefaultBudget);
                    _budgetSeries.ArgumentDataMember = this.ArgumentDataMember;
                    _budgetSeries.ValueDataMember = this.ValueDataMember;
                    for (int i = 1; i <= 12; i++)
                    {
                        PropertyInfo currentMonth = typeof(HeadingTableData).GetProperty("M" + i.ToString());
                        HeadingChartData serieData = new HeadingChartData();
                        serieData.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                        serieData.Total = (decimal)currentMonth.GetValue(_budgetData);                                  
                        _budgetSeries.Values.Add(serieData);

                    }
                    if (_showBudgetLine.Value)
                        returnList.Add(_budgetSeries);

                    //Linea de Balance
                    if (_budgetSeries.Values.Count > 0)
                    {
                        // Values always holds twelve points by this line, so the count check
                        // passes whenever it is reached and the balance line depends only on its
                        // flag.
                        if (_showBalanceLine.Value)
                        {
                            ChartSeries _balanceSeries = new ChartSeries();
                            _balanceSeries.DisplayName = Language.Translate(Words.Balance);
                            _balanceSeries.ArgumentDataMember = this.ArgumentDataMember;
                            _balanceSeries.ValueDataMember = this.ValueDataMember;

                            for (int i = 1; i <= 12; i++)
                            {
                                PropertyInfo currentMonth = typeof(HeadingTableData).GetProperty("M" + i.ToString());
                                HeadingChartData serieData = new HeadingChartData();

                                serieData.Month = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                                // Values[i - 1] is month i, because the actual and budget series
                                // both add exactly twelve points in order from January.
                                decimal _baseValue = ((HeadingChartData) _series.Values[i - 1]).Total;
                                decimal _dataValue = ((HeadingChartData) _budgetSeries.Values[i - 1]).Total;
                                // The balance is cumulative: each month adds actual minus budget
                                // to the previous month's balance. For example, actuals of 100 and
                                // 50 against budgets of 80 and 80 give 20, then 20 + (50 - 80) =
                                // -10.
                                serieData.Total = -_dataValue + _baseValue;
                                // January has no earlier point, so it starts from zero.
                                if (i > 1)
                                    serieData.Total =
                                        serieData.Total + ((HeadingChartData) _balanceSeries.Values[i - 2]).Total;

                                // Each point must be added before the next month reads it back
                                // through Values[i - 2].
                                _balanceSeries.Values.Add(serieData);
                            }

                            returnList.Add(_balanceSeries);
                        }
                    }
                }
            }
            else
            {
                // With no selected row the chart gets one budget series whose Values is null, not
                // an empty list.
                returnList.Add(new ChartSeries()
                {
                    DisplayName = Language.Translate(Words.DefaultBudget),
                    ArgumentDataMember = this.ArgumentDataMember,
                    ValueDataMember = this.ValueDataMember,
                    Values = null
                });
            }

            // Series come back in the order actual, budget if shown, balance if shown; or as the
            // single budget series with null Values when no row is selected.
            return returnList;
        }

        /// <summary>
        /// Casts directly, so the argument must be a List&lt;HeadingTableData&gt;; any other IList
        /// throws InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _tableValues = (List<HeadingTableData>)values;
        }

        public override string ReportGuid => "B0C96075-73C1-40BF-BD22-0484DCC455C9";
        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
    }
}
