/*
 * Builds a month-by-month report of one entity's document totals for the current year and each of
 * the four years before it. A sales variant and a purchases variant share it and differ only in
 * the entity kind passed to the base constructor. The constructor sets the title, document type
 * and parameters, and writes year captions onto the columns. Refresh copies parameter values into
 * their ParamValue slots, runs the SQL from GetQuery through ReportDataProvider, and turns the
 * returned table into rows with GetValuesFromDataTable. Selecting a row rebuilds the five-point
 * summary from that row's yearly amounts, labelled with the year strings the constructor stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public abstract class TotalMonthlyByEntityReport : ReportBase
    {
        /// <summary>
        /// 0 for the sales variant and 1 for purchases. It is compared with DocType.DocumentType in
        /// the WHERE clause, and when it is 1 GetQuery negates every yearly sum.
        /// </summary>
        private int _docType;
        private string _title;
        private List<TotalMonthlyByEntityReportData> _values;
        /// <summary>
        /// Chooses which amount column GetQuery sums. Only the tax parameter's SelectionChanged
        /// handler changes it, so it starts false, matching that parameter's initial Value of 0.
        /// </summary>
        private bool _withTaxes;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;

        private ObservableCollection<Column> _columns;

        private ReportParameterLookup<string, Entity> _customer;
        private ReportParameter<string> _customerName;

        private ComparisonLast5YearsSummary _summary;
        private TotalMonthlyByEntityReportData _selectedItem;

        /// <summary>
        /// Year labels for the current year (n) and the one to four years before it. Each is filled
        /// only when its matching column is found in the constructor loop, and SelectedItem reuses
        /// them as summary keys.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;

        protected TotalMonthlyByEntityReport(EntityBaseType baseType)
        {
            _values = new List<TotalMonthlyByEntityReportData>();
            _summary = new ComparisonLast5YearsSummary();

            // Any base type other than Suplier gets the sales document type and title.
            if (baseType == EntityBaseType.Suplier)
            {
                _docType = 1;
                _title = Language.Translate(46212);
            }
            else
            {
                _docType = 0;
                _title = Language.Translate(39389);
            }

            SetupParams(baseType);

            // The column list is read from TotalMonthlyByEntityReportData. The loop below then
            // replaces the year and variation captions with year numbers taken from the local
            // clock at construction time.
            _columns = typeof(TotalMonthlyByEntityReportData).GetColumns();

            foreach (Column c in _columns)
            {
                switch (c.FieldName)
                {
                    case "Year_n1":
                        _year_n1 = DateTime.Now.AddYears(-1).Year.ToString();
                        c.FieldCaption = _year_n1;
                        break;
                    case "Year_n2":
                        _year_n2 = DateTime.Now.AddYears(-2).Year.ToString();
                        c.FieldCaption = _year_n2;
                        break;
                    case "Year_n3":
                        _year_n3 = DateTime.Now.AddYears(-3).Year.ToString();
                        c.FieldCaption = _year_n3;
                        break;
                    case "Year_n4":
                        _year_n4 = DateTime.Now.AddYears(-4).Year.ToString();
                        c.FieldCaption = _year_n4;
                        break;
                    // Variation captions name the two years compared, older first. For example,
                    // Variation_n4_n3 reads as Δ, the year four back, a dash, then the year three
                    // back, matching the (n3 − n4) / n4 percentage computed in
                    // GetValuesFromDataTable.
                    case "Variation_n4_n3":
                        c.FieldCaption = "Δ " + DateTime.Now.AddYears(-4).Year.ToString() + "-" + DateTime.Now.AddYears(-3).Year;
                        break;
                    case "Variation_n3_n2":
                        c.FieldCaption = "Δ " + DateTime.Now.AddYears(-3).Year.ToString() + "-" + DateTime.Now.AddYears(-2).Year;
                        break;
                    case "Variation_n2_n1":
                        c.FieldCaption = "Δ " + DateTime.Now.AddYears(-2).Year.ToString() + "-" + DateTime.Now.AddYears(-1).Year;
                        break;
                    case "Year_n":
                        _year_n = DateTime.Now.Year.ToString();
                        c.FieldCaption = _year_n;
                        break;
                    case "Variation_n1_n":
                        c.FieldCaption = "Δ " + DateTime.Now.AddYears(-1).Year.ToString() + "-" + DateTime.Now.Year;
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the visible tax and entity parameters plus three hidden ones, and registers them
        /// in two groups in ParameterGroups, which Refresh passes to the query provider.
        /// </summary>
        private void SetupParams(EntityBaseType baseType)
        {
            // Value 1 selects amounts with taxes and 0 selects amounts without; the default 0
            // matches _withTaxes starting false.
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

            // Without this subscription _withTaxes would never change and GetQuery would always
            // sum net amounts.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // The lookup list holds only customers for EntityBaseType.Customer and only suppliers
            // otherwise, taken from the global entity list at construction.
            _customer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33025),
                Value = "",
                ValueList = GlobalVars.GlobalListEntity.FindAll(x =>
                    (baseType == EntityBaseType.Customer ? x.IsCustomer : x.IsSuplier)),
                ParamHolder = "@p_customer",
                Dynamic = false
            };

            // Keeps the hidden name parameter in step with the chosen entity.
            _customer.PropertyChanged += customerPropertyChanged;

            _customerName = new ReportParameter<string>()
            {
                Name = "CustomerName",
                Caption = "",
                Value = "",
                ParamHolder = "@p_customerName",
                Dynamic = false,
                IsVisible = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>()
                {
                    _taxes,
                    _customer,
                    _customerName
                }
            });

            // A hidden fixed window from 1 January four years back to 31 December of the current
            // year, so the date filter covers exactly the five years the SQL columns split into.
            // The SQL itself counts years from the database's CURDATE(), not from the local clock.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.AddYears(-4).Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialDate,
                    _finalDate
                }
            });
        }

        /// <summary>
        /// Runs on any property change of the lookup. When an entity is selected, its Name, read
        /// through an Account cast, is copied into the hidden name parameter; a null selection
        /// leaves the previous name in place.
        /// </summary>
        private void customerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_customer.SelectedEntity != null)
            {
                _customerName.Value = ((Account)_customer.SelectedEntity).Name;
            }
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // 1 means with taxes; any other value means net amounts.
            _withTaxes = _taxes.Value == 1;
        }

        public override string Name => _title;

        public override IList Values => _values;

        public override object ReportSummaryData => _summary;

        /// <summary>
        /// Setting a row rebuilds the summary in oldest-to-newest order, each amount keyed by the
        /// year label from the constructor. A null or non-matching object yields an empty summary.
        /// Both paths replace _summary and raise ReportSummaryData so bindings read it again.
        /// </summary>
        public override object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value as TotalMonthlyByEntityReportData;

                if (_selectedItem != null)
                {
                    _summary = new ComparisonLast5YearsSummary();
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n4, _selectedItem.Year_n4));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n3, _selectedItem.Year_n3));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n2, _selectedItem.Year_n2));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n1, _selectedItem.Year_n1));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n, _selectedItem.Year_n));

                    RaisePropertyChanged("ReportSummaryData");
                }
                else
                {
                    _summary = new ComparisonLast5YearsSummary();
                    RaisePropertyChanged("ReportSummaryData");
                }
            }
        }

        /// <summary>
        /// ParamValue must be set on the entity and date parameters before ExecuteQuery reads
        /// ParameterGroups. Dates are sent as yyyy-MM-dd text.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                _customer.ParamValue = _customer.Value;

                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

                var queryResult =
                    ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

                // A null result keeps the previous rows, yet ReportRefreshed is still raised.
                if (queryResult != null)
                {
                    _values = (List<TotalMonthlyByEntityReportData>)GetValuesFromDataTable(queryResult);
                }

                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so callers get neither an exception nor a
                // refresh notification.
                Log.Write(ex);
            }
        }

        public override Type ValuesType => typeof(TotalMonthlyByEntityReportData);

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Builds a monthly pivot in which each SELECT column sums the rows whose CloseDate year
        /// lies a given offset from the current year. A row with cashierflow 1 adds its amount and
        /// a row with cashierflow 2 subtracts it. For purchases, docSum puts a minus sign before
        /// each SUM; for example, an amount of 100 at rate 1 with cashierflow 1 then contributes
        /// -100 to its year column. Grouping by month gives at most twelve rows.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var docSum = string.Empty;

            if (_docType == 1)
            {
                docSum = "-";
            }

            // Amounts are multiplied by CurrencyRate, using Total when taxes are included and
            // TotalNetAmount otherwise.
            string sumField = _withTaxes ? " (Total * CurrencyRate)" : " (TotalNetAmount * CurrencyRate) ";

            // WhereClause and OtherClauses are set apart from Sql, which carries the
            // ReportQuery.WHERE_CLAUSE and OTHER_CLAUSES constants at their positions. The filter
            // keeps rows of this variant's document type with a non-zero CashierFlow, the selected
            // entity, and a CloseDate inside the hidden date window, referring to each parameter
            // by its ParamHolder name.
            ReportQuery query = new ReportQuery
            {
                Sql =
                    @"
                    SELECT 
                        MONTH(CloseDate) AS Month,
                        " + docSum + @"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 4
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + sumField + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + sumField + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n4,
                        " + docSum + @"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 3
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + sumField + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + sumField + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n3,
                        " + docSum + @"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 2
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + sumField + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + sumField + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n2,
                        " + docSum + @"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 1
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + sumField + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + sumField + @"
                                END
                            ELSE 0
                        END) AS year_n1,
                        " + docSum + @"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE())
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN " + sumField + @"
                                    WHEN Doctype.cashierflow = 2 THEN - " + sumField + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n,
                        CurrencyId 
                    FROM documentsbodys
                        LEFT JOIN xconfigdocumentstypes DocType
                            ON DocType.Id = documentsbodys.DocumentTypeId "
                    + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES,
                WhereClause = $" WHERE DocType.DocumentType = {_docType} AND DocType.CashierFlow <> 0 AND EntityKeyId = " +
                              _customer.ParamHolder + " AND (DATE(CloseDate) >= DATE(" + _initialDate.ParamHolder +
                              ") AND  DATE(CloseDate) <= DATE(" + _finalDate.ParamHolder + "))",
                OtherClauses = "GROUP BY MONTH(CloseDate) ORDER BY MONTH(CloseDate)",
                DataTableName = "TotalByEntityMonth"
            };

            return query;
        }

        public override void SetValues(IList values)
        {
            // The cast throws unless the list is a List<TotalMonthlyByEntityReportData>, which is
            // the type GetValuesFromDataTable returns.
            _values = (List<TotalMonthlyByEntityReportData>)values;
        }

        /// <summary>
        /// Maps each row to a data object. A NULL column leaves its property at the default: 0 for
        /// amounts, null for Month.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalMonthlyByEntityReportData> values = new List<TotalMonthlyByEntityReportData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];

                TotalMonthlyByEntityReportData data = new TotalMonthlyByEntityReportData();

                if (!dataRow.IsNull("Month"))
                {
                    var month = Convert.ToInt32(dataRow["Month"].ToString());
                    // The month number becomes the month name of the current UI culture; for
                    // example, 3 gives that culture's name for March.
                    data.Month = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(month);
                }

                if (!dataRow.IsNull("year_n4"))
                {
                    data.Year_n4 = StringUtils.StringToDecimal(dataRow["year_n4"].ToString());
                }

                if (!dataRow.IsNull("year_n3"))
                {
                    data.Year_n3 = StringUtils.StringToDecimal(dataRow["year_n3"].ToString());
                }

                if (!dataRow.IsNull("year_n2"))
                {
                    data.Year_n2 = StringUtils.StringToDecimal(dataRow["year_n2"].ToString());
                }

                if (!dataRow.IsNull("year_n1"))
                {
                    data.Year_n1 = StringUtils.StringToDecimal(dataRow["year_n1"].ToString());
                }

                if (!dataRow.IsNull("year_n"))
                {
                    data.Year_n = StringUtils.StringToDecimal(dataRow["year_n"].ToString());
                }

                // Each variation is the percentage change from the older year to the next. For
                // example, Year_n4 200 and Year_n3 250 give (250 − 200) / 200 × 100 = 25. When the
                // older year is zero the variation is set to 0 instead of dividing by zero.
                if (data.Year_n4 != 0)
                {
                    data.Variation_n4_n3 = (((data.Year_n3 - data.Year_n4) / data.Year_n4) * 100);
                }
                else
                {
                    data.Variation_n4_n3 = 0;
                }

                if (data.Year_n3 != 0)
                {
                    data.Variation_n3_n2 = (((data.Year_n2 - data.Year_n3) / data.Year_n3) * 100);
                }
                else
                {
                    data.Variation_n3_n2 = 0;
                }

                if (data.Year_n2 != 0)
                {
                    data.Variation_n2_n1 = (((data.Year_n1 - data.Year_n2) / data.Year_n2) * 100);
                }
                else
                {
                    data.Variation_n2_n1 = 0;
                }

                if (data.Year_n1 != 0)
                {
                    data.Variation_n1_n = (((data.Year_n - data.Year_n1) / data.Year_n1) * 100);
                }
                else
                {
                    data.Variation_n1_n = 0;
                }

                if (!dataRow.IsNull("CurrencyId"))
                {
                    data.CurrencyId = Convert.ToInt32(dataRow["CurrencyId"].ToString());
                }

                values.Add(data);
            }

            return values;
        }
    }

    [ClassTranslation(39389)]
    [ReportDataType(typeof(TotalMonthlyByEntityReportData))]
    public class TotalMonthlyByEntitySalesReport : TotalMonthlyByEntityReport
    {
        /// <summary>
        /// Sales variant, which uses customers and document type 0.
        /// </summary>
        public TotalMonthlyByEntitySalesReport()
            : base(EntityBaseType.Customer)
        {
        }

        public override string ReportGuid => "5C963C50-23B4-4BF7-BF8F-36400C803981";
    }

    [ClassTranslation(46212)]
    [ReportDataType(typeof(TotalMonthlyByEntityReportData))]
    public class TotalMonthlyByEntityPurchasesReport : TotalMonthlyByEntityReport
    {
        /// <summary>
        /// Purchases variant, which uses suppliers, document type 1 and negated sums.
        /// </summary>
        public TotalMonthlyByEntityPurchasesReport()
            : base(EntityBaseType.Suplier)
        {
        }

        public override string ReportGuid => "AF58B1B0-4DDD-4520-B1F0-00EEB5449A5E";
    }
}
