/*
 * Builds a five-year, month-by-month comparison of document totals for one item group, in a sales
 * form and a purchase form. The constructor picks the document type and title, registers the
 * report parameters and labels the year columns from the current year. Refresh turns the parameter
 * values into strings, runs the SQL from GetQuery through the report data provider, and maps each
 * returned row with GetValuesFromDataTable. That mapping also works out the year-on-year
 * percentages. Setting SelectedItem rebuilds the five-point summary that is exposed through
 * ReportSummaryData. The tax selection is kept in _withTaxes and changes the SQL text itself, not
 * a query parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using System.Collections.ObjectModel;
using Language = RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Shared base for both report forms; the only difference between them is the EntityBaseType
    /// passed to the constructor.
    /// </summary>
    public abstract class TotalMonthlyByFamilyReport : ReportBase
    {
        /// <summary>
        /// EntityBaseType stored as an int. GetQuery writes it into the WHERE clause as
        /// DocType.DocumentType, and also uses it to decide whether the yearly sums are negated.
        /// </summary>
        private int _docType;

        private string _title;

        private List<TotalMonthlyByFamilyReportData> _values;

        /// <summary>
        /// Starts false, which matches the default _taxes value 0 (net amount). Only
        /// taxesTypeSelectionChanged updates it.
        /// </summary>
        private bool _withTaxes;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;

        private ObservableCollection<Column> _columns;

        private ReportParameter<string> _itemGroupDescription;

        private ReportParameterLookup<int, ItemGroupBE> _itemGroup;

        private ComparisonLast5YearsSummary _summary;

        private TotalMonthlyByFamilyReportData _selectedItem;

        /// <summary>
        /// Year labels set in the constructor. SelectedItem reuses them as the keys of the summary
        /// points, so they must be filled before an item is selected.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;


        protected TotalMonthlyByFamilyReport(EntityBaseType baseType)
        {
            // Both start empty so that Values and ReportSummaryData never return null before the
            // first Refresh or selection.
            _values = new List<TotalMonthlyByFamilyReportData>();
            _summary = new ComparisonLast5YearsSummary();

            // Only DocumentPurchase selects the purchase form; any other base type falls through
            // to the sales settings.
            if (baseType == EntityBaseType.DocumentPurchase)
            {
                _docType = (int)EntityBaseType.DocumentPurchase;
                _title = Language.Translate(46220);//"Vue d'ensemble des achats par famille"
            }
            else
            {
                _docType = (int)EntityBaseType.Document;
                _title = Language.Translate(39394); //"Vue d'ensemble des ventes par famille";
            }


            SetupParams();

            // Columns come from the properties of the row type. The switch below relabels only the
            // year and variation columns and leaves the others as generated.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(TotalMonthlyByFamilyReportData));
            foreach (Column c in _columns)
            {
                // Captions use the local clock at construction time. For example, with current
                // year Y, Year_n2 is captioned Y-2 and Variation_n2_n1 is captioned "Δ Y-2-Y-1".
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
                    case "Variation_n4_n3":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-4).Year.ToString(), DateTime.Now.AddYears(-3).Year.ToString());
                        break;
                    case "Variation_n3_n2":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-3).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString());
                        break;
                    case "Variation_n2_n1":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-2).Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString());
                        break;
                    case "Year_n":
                        _year_n = DateTime.Now.Year.ToString();
                        c.FieldCaption = _year_n;
                        break;
                    case "Variation_n1_n":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.Year.ToString());
                        break;
                }
            }


        }


        private void SetupParams()
        {
            // Choice between two values. The default 0 makes the query sum TotalNetAmount, and 1
            // makes it sum Total; both are multiplied by CurrencyRate.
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
                    {new KeyValuePair<int, string>(1, Language.Translate(32986))},
                    {new KeyValuePair<int, string>(0, Language.Translate(32987))},
                }
            };
            // Without this handler _withTaxes would never follow the user's choice, and GetQuery
            // would keep using net amounts.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Item group lookup. Its Value is written into ParamValue in Refresh and matched
            // against ItemGroupId through @p_itemGroup.
            _itemGroup = new ReportParameterLookup<int, ItemGroupBE>
            {
                Name = "ItemGroup",
                Caption = Language.Translate(39377) + " ",
                Value = 0,
                ParamHolder = "@p_itemGroup",
                Dynamic = false
            };
            _itemGroup.PropertyChanged += itemPropertyChanged;

            // Hidden parameter that is not edited directly. itemPropertyChanged copies the
            // selected group's description into it.
            _itemGroupDescription = new ReportParameter<string>
            {
                Name = "ItemGroupDescription",
                Caption = "",
                Value = "",
                ParamHolder = "@p_itemGroupDescription",
                Dynamic = false,
                IsVisible = false
            };

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter> {
                    _taxes,
                    _itemGroup,
                    _itemGroupDescription
                }
            });

            // Hidden, fixed window. With current year Y it runs from 1 January of Y-4 to 31
            // December of Y, which is exactly the five years the query pivots into columns.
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
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });
        }


        /// <summary>
        /// Runs on any property change of the lookup. The description is copied only while an
        /// entity is selected, so clearing the selection leaves the last description in place.
        /// </summary>
        private void itemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_itemGroup.SelectedEntity != null)
            {
                _itemGroupDescription.Value = _itemGroup.SelectedEntity.Description;
            }
        }


        /// <summary>
        /// Only the value 1 counts as "with taxes"; any other value gives net amounts.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = (_taxes.Value == 1);
        }


        public override string Name
        {
            get
            {
                return _title;
            }
        }


        public override IList Values
        {
            get
            {
                return _values;
            }
        }


        public override object ReportSummaryData
        {
            get
            {
                return _summary;
            }
        }


        /// <summary>
        /// Setting this rebuilds the summary as five points in order from oldest to current year,
        /// keyed by the column captions. A null value, or a value that is not a
        /// TotalMonthlyByFamilyReportData, resets the summary to empty. Both paths raise
        /// PropertyChanged so bindings re-read ReportSummaryData.
        /// </summary>
        public override object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            
            set
            {
                _selectedItem = value as TotalMonthlyByFamilyReportData;

                if (_selectedItem != null)
                {
                    _summary = new ComparisonLast5YearsSummary();

                    // The points are added oldest first, so the summary lists Y-4 through Y in
                    // chronological order.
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
        /// The ParamValue strings must be set before ExecuteQuery, because the provider receives
        /// the parameter groups, not the typed values.
        /// </summary>
        public override void Refresh()
        {
            _itemGroup.ParamValue =  _itemGroup.Value.ToString();
            // Dates are sent as yyyy-MM-dd, and the SQL wraps them in DATE(...) for the day-level
            // comparison.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");


            // If the provider returns null, the previous _values are kept. ReportRefreshed is
            // raised either way.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a List of
                // TotalMonthlyByFamilyReportData.
                _values = (List<TotalMonthlyByFamilyReportData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }


        public override Type ValuesType
        {
            get
            {
                return typeof(TotalMonthlyByFamilyReportData);
            }
        }


        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }


        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }


        /// <summary>
        /// Pivots the rows into one line per month, with one SUM per year. Each SUM takes only
        /// documents whose CloseDate year equals the current database year minus 4, 3, 2, 1 or 0,
        /// and every other row counts as 0.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            //negative value
            string minus = string.Empty;
            // For purchases each yearly SUM is prefixed with a minus, so the signs come out
            // opposite to the sales form.
            if(_docType == (int)EntityBaseType.DocumentPurchase)
            {
                minus = "-";
            }
            // Picks the column text spliced into every CASE. Because _withTaxes is read here,
            // GetQuery must run after the tax selection has been made.
            string totalField = _withTaxes ? " (Total * CurrencyRate)" : " (TotalNetAmount * CurrencyRate) ";

            ReportQuery reportQuery = new ReportQuery();
            // Inside each year, cashierflow 1 adds the amount, cashierflow 2 subtracts it and any
            // other value adds 0. For example, a document with net 100 and rate 1.5, cashierflow
            // 2, closed in month 3 of year Y-2, puts -150 into year_n2 of month 3. In the purchase
            // form the leading minus turns that into 150.
            reportQuery.Sql = @"
                    SELECT 
                        MONTH(CloseDate) AS Month,
                        " + minus + $@"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 4
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalField}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalField}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n4,
                        " + minus + $@"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 3
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalField}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalField}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n3,
                        " + minus + $@"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 2
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalField}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalField}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n2,
                        " + minus + $@"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 1
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalField}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalField}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n1,
                        " + minus + $@"SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE())
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalField}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalField}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n,
                        CurrencyId 
                    FROM documentsbodys
                        LEFT JOIN xconfigdocumentstypes DocType
                            ON DocType.Id = documentsbodys.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES;

            // Rows with CashierFlow 0 are excluded, and the item group and the date range are
            // bound through their ParamHolder names. The document type is formatted straight in as
            // an integer.
            reportQuery.WhereClause = string.Format(" WHERE DocType.DocumentType = {0} AND DocType.CashierFlow <> 0 AND ItemGroupId = ", _docType)
                + _itemGroup.ParamHolder + " AND (DATE(CloseDate) >= DATE(" + _initialDate.ParamHolder + ") AND  DATE(CloseDate) <= DATE(" + _finalDate.ParamHolder + "))";
            
            // Grouping and ordering use the numeric month, so rows arrive in calendar order before
            // GetValuesFromDataTable replaces the number with a month name.
            reportQuery.OtherClauses = "GROUP BY MONTH(CloseDate) ORDER BY MONTH(CloseDate)";
            reportQuery.DataTableName = "TotalMonthlyByFamily";

            return reportQuery;
        }


        /// <summary>
        /// The cast throws InvalidCastException if the list passed in is not a List of
        /// TotalMonthlyByFamilyReportData.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<TotalMonthlyByFamilyReportData>)values;
        }


        /// <summary>
        /// Builds one row object per DataRow. A null column leaves that property at its default,
        /// which is 0 for the amounts.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<TotalMonthlyByFamilyReportData> values = new List<TotalMonthlyByFamilyReportData>(dataTable.Rows.Count);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow row = dataTable.Rows[i];
                TotalMonthlyByFamilyReportData value = new TotalMonthlyByFamilyReportData();

                if (!row.IsNull("Month"))
                {
                    // Month 3 becomes the month name from CurrentUICulture, so the label follows
                    // the UI language rather than the database.
                    int month = Convert.ToInt32(row["Month"].ToString());
                    value.Month = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(month);
                }

                if (!row.IsNull("year_n4"))
                {
                    value.Year_n4 = RalnoRa.Utils.StringUtils.StringToDecimal(row["year_n4"].ToString());
                }
                if (!row.IsNull("year_n3"))
                {
                    value.Year_n3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["year_n3"].ToString());
                }
                if (!row.IsNull("year_n2"))
                {
                    value.Year_n2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["year_n2"].ToString());
                }
                if (!row.IsNull("year_n1"))
                {
                    value.Year_n1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["year_n1"].ToString());
                }
                if (!row.IsNull("year_n"))
                {
                    value.Year_n = RalnoRa.Utils.StringUtils.StringToDecimal(row["year_n"].ToString());
                }
                if (!row.IsNull("CurrencyId"))
                {
                    value.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                }

                // Each variation is the percentage change from the older year to the newer one. An
                // older value of 0 gives 0 instead of a decimal DivideByZeroException.
                if(value.Year_n4 != 0)
                {
                    // Example: Year_n4 200 and Year_n3 250 give ((250 - 200) / 200) * 100 = 25.
                    value.Variation_n4_n3 = ((value.Year_n3 - value.Year_n4) / value.Year_n4) * 100;
                }
                else
                {
                    value.Variation_n4_n3 = 0;
                }
                if (value.Year_n3 != 0)
                {
                    value.Variation_n3_n2 = ((value.Year_n2 - value.Year_n3) / value.Year_n3) * 100;
                }
                else
                {
                    value.Variation_n3_n2 = 0;
                }
                if (value.Year_n2 != 0)
                {
                    value.Variation_n2_n1 = ((value.Year_n1 - value.Year_n2) / value.Year_n2) * 100;
                }
                else
                {
                    value.Variation_n2_n1 = 0;
                }
                if (value.Year_n1 != 0)
                {
                    value.Variation_n1_n = ((value.Year_n - value.Year_n1) / value.Year_n1) * 100;
                }
                else
                {
                    value.Variation_n1_n = 0;
                }    

                values.Add(value);
            }

            return values;
        }
    }

    /// <summary>
    /// Sales form: the Document base type, with no sign flip on the sums.
    /// </summary>
    [ClassTranslation(39394)] //"Vue d'ensemble des ventes par famille"
    [ReportDataType(typeof(TotalMonthlyByFamilyReportData))]
    public class TotalMonthlyByFamilySalesReport : TotalMonthlyByFamilyReport
    {
        public TotalMonthlyByFamilySalesReport()
            : base(EntityBaseType.Document)
        {
        }

        /// <summary>
        /// Fixed identifier for this form, different from the purchase form's value.
        /// </summary>
        public override string ReportGuid => "383D546D-5A7F-4B56-A604-D297BF687C9A";
    }



    /// <summary>
    /// Purchase form: the DocumentPurchase base type, which negates each yearly sum in GetQuery.
    /// </summary>
    [ClassTranslation(46220)] //"Vue d'ensemble des achats par famille"
    [ReportDataType(typeof(TotalMonthlyByFamilyReportData))]
    public class TotalMonthlyByFamilyPurchaseReport : TotalMonthlyByFamilyReport
    {
        public TotalMonthlyByFamilyPurchaseReport()
            : base(EntityBaseType.DocumentPurchase)
        {
        }

        public override string ReportGuid => "12AA0B33-1760-4EBC-931F-C21F0919B67C";
    }
}
