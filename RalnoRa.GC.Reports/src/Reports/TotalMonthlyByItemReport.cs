/*
 * Builds a five-year, month-by-month comparison of one item's document totals, for sales or for
 * purchases as chosen by the base type given to the constructor. The constructor fixes the
 * document type and title, builds the parameter groups and captions the year and variation columns
 * from the current year. Refresh copies parameter values into their query slots, runs the SQL from
 * GetQuery through the data provider, turns each returned row into a data object with
 * GetValuesFromDataTable and raises ReportRefreshed. Setting SelectedItem rebuilds the five-year
 * summary from that row and announces a ReportSummaryData change.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using System.Linq;

namespace RalnoRa.GC.Reports.Reports
{
    public abstract class TotalMonthlyByItemReport : ReportBase
    {
        // Report Building
        private int _docType;
        private string _title;
        /// <summary>
        /// Rows shown by the report; Refresh and SetValues replace the whole list and never append
        /// to it.
        /// </summary>
        private List<TotalMonthlyByItemReportData> _values;
        /// <summary>
        /// Selects Total over TotalNetAmount in GetQuery; it starts false and changes only when the
        /// taxes parameter raises SelectionChanged, not when its Value is set in code.
        /// </summary>
        private bool _withTaxes;

        // Params
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Column list generated from the data type, whose year and variation captions the
        /// constructor then overwrites.
        /// </summary>
        private ObservableCollection<Column> _columns; 
        private ReportParameter<string> _itemDescription;
        private ReportParameterLookup<string, ItemBE> _item;
        /// <summary>
        /// Never null: it starts empty, and the SelectedItem setter replaces it with a new instance
        /// each time it runs.
        /// </summary>
        private ComparisonLast5YearsSummary _summary;
        private TotalMonthlyByItemReportData _selectedItem;

        /// <summary>
        /// Year labels written by the constructor's column loop and used as keys in the summary; a
        /// label stays null if no column has the matching field name.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;

        /// <summary>
        /// Any base type other than Purchase, Sale included, selects the sales document type and
        /// the sales title.
        /// </summary>
        protected TotalMonthlyByItemReport(EntityBaseType baseType)
        {
            _values = new List<TotalMonthlyByItemReportData>();
            _summary = new ComparisonLast5YearsSummary();

            if (baseType == EntityBaseType.Purchase)
            {
                _docType = (int)EDocumentType.Purchase;
                _title = Language.Translate(46211);
            }
            else
            {
                _docType = (int)EDocumentType.Sales;
                _title = Language.Translate(39400);
            }

            SetupParams();

            // Captions are computed once, from the clock at construction time.
            _columns = typeof(TotalMonthlyByItemReportData).GetColumns();

            // In year Y, the Year_n3 column is captioned Y-3 and the Variation_n1_n column reads
            // "Δ {Y-1}-{Y}", the older year first; any column not named in the switch keeps its
            // generated caption.
            foreach (var c in _columns)
            {
                switch (c.FieldName)
                {
                    case "Year_n":
                        this._year_n = DateTime.Now.Year.ToString();

                        c.FieldCaption = _year_n;

                        break;

                    case "Year_n1":
                        this._year_n1 = DateTime.Now.AddYears(-1).Year.ToString();

                        c.FieldCaption = _year_n1;

                        break;

                    case "Year_n2":
                        this._year_n2 = DateTime.Now.AddYears(-2).Year.ToString();

                        c.FieldCaption = _year_n2;

                        break;

                    case "Year_n3":
                        this._year_n3 = DateTime.Now.AddYears(-3).Year.ToString();

                        c.FieldCaption = _year_n3;

                        break;

                    case "Year_n4":
                        this._year_n4 = DateTime.Now.AddYears(-4).Year.ToString();

                        c.FieldCaption = _year_n4;

                        break;

                    case "Variation_n1_n":
                        c.FieldCaption = String.Format("Δ {0}-{1}", DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.Year.ToString());

                        break;

                    case "Variation_n2_n1":
                        c.FieldCaption = String.Format("Δ {0}-{1}", DateTime.Now.AddYears(-2).Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString());

                        break;

                    case "Variation_n3_n2":
                        c.FieldCaption = String.Format("Δ {0}-{1}", DateTime.Now.AddYears(-3).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString());

                        break;

                    case "Variation_n4_n3":
                        c.FieldCaption = String.Format("Δ {0}-{1}", DateTime.Now.AddYears(-4).Year.ToString(), DateTime.Now.AddYears(-3).Year.ToString());

                        break;
                }
            }
        }

        private void SetupParams()
        {
            // The initial Value of 0 does not touch _withTaxes, which stays false until a
            // selection change.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>((int)ReportParameterBooleanOptions.Yes, Language.Translate(32986)),
                    new KeyValuePair<int, string>((int)ReportParameterBooleanOptions.No, Language.Translate(32987))
                }
            };
            // Keeps _withTaxes in step with the user's choice; GetQuery reads only the flag, not
            // the parameter value.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false
            };

            // Runs on every property change of the lookup, not just on selection.
            _item.PropertyChanged += itemPropertyChanged;

            // Hidden parameter filled from the selected item's description; the SQL built in
            // GetQuery does not reference its placeholder.
            _itemDescription = new ReportParameter<string>
            {
                Name = "ItemDescription",
                Caption = "",
                Value = "",
                ParamHolder = "@p_itemDescription",
                Dynamic = false,
                IsVisible = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(3)
                {
                    _taxes,
                    _item,
                    _itemDescription
                }
            });

            // Hidden and fixed: in year Y the range runs from January 1 of Y-4 to December 31 of
            // Y, the same five calendar years the query's year columns cover.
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
                Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                }
            });
        }

        /// <summary>
        /// A null selected entity leaves the previous description in place.
        /// </summary>
        private void itemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_item.SelectedEntity != null)
            {
                _itemDescription.Value = _item.SelectedEntity.Description;
            }
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Any value other than Yes, No included, means net amounts are used.
            _withTaxes = _taxes.Value == (int)ReportParameterBooleanOptions.Yes;
        }

        public override string Name => _title;

        public override IList Values => _values;

        public override object ReportSummaryData
        {
            get
            {
                return this._summary;
            }
        }

        public override object SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                // The as cast yields null for any other type, so such a value takes the
                // empty-summary branch.
                this._selectedItem = value as TotalMonthlyByItemReportData;

                if (this._selectedItem != null)
                {
                    this._summary = new ComparisonLast5YearsSummary();

                    // Pairs are added from the oldest year to the current one, labelled with the
                    // captions set by the constructor.
                    this._summary.Values.Add(new KeyValuePair<string, decimal>(this._year_n4, this._selectedItem.Year_n4));
                    this._summary.Values.Add(new KeyValuePair<string, decimal>(this._year_n3, this._selectedItem.Year_n3));
                    this._summary.Values.Add(new KeyValuePair<string, decimal>(this._year_n2, this._selectedItem.Year_n2));
                    this._summary.Values.Add(new KeyValuePair<string, decimal>(this._year_n1, this._selectedItem.Year_n1));
                    this._summary.Values.Add(new KeyValuePair<string, decimal>(this._year_n, this._selectedItem.Year_n));

                    // Raised in both branches so listeners always reread ReportSummaryData after a
                    // selection.
                    this.RaisePropertyChanged("ReportSummaryData");
                }
                else
                {
                    this._summary = new ComparisonLast5YearsSummary();

                    this.RaisePropertyChanged("ReportSummaryData");
                }
            }
        }

        public override void Refresh()
        {
            // ParamValue is what gets bound to each placeholder; dates are sent as yyyy-MM-dd
            // strings, which the SQL wraps in DATE().
            _item.ParamValue = _item.Value;
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // Executar a query
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // On a null table the previous rows stay, and ReportRefreshed is still raised.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always returns a List of this row
                // type.
                _values = (List<TotalMonthlyByItemReportData>)GetValuesFromDataTable(dataTable);
            }

            // Invocar o refresh event
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, System.EventArgs.Empty);
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(TotalMonthlyByItemReportData);
            }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }

        public override ReportQuery GetQuery()
        {
            // For purchases every yearly sum is negated, so a purchase of 100 with cashier flow 1
            // in the current year adds -100 to year_n.
            string negativeSymbol = string.Empty;

            switch (_docType)
            {
                case (int)EDocumentType.Purchase:
                    negativeSymbol = "-";

                    break;

                default:
                    break;
            }

            // Both choices scale the document amount by CurrencyRate; only the amount column
            // differs.
            string totalValue = " (Total * CurrencyRate)";

            if (!_withTaxes)
            {
                totalValue = " (TotalNetAmount * CurrencyRate) ";
            }

            // Each year column sums only rows whose CloseDate year equals the database's current
            // year minus that column's offset. Within it, cashier flow 1 adds the amount, flow 2
            // subtracts it and any other flow adds 0; the WHERE clause also drops flow 0. The
            // WHERE_CLAUSE and OTHER_CLAUSES markers take the item, date and grouping clauses
            // below, so the result has one row per month that has matching rows and no row for a
            // month without them.
            var r = new ReportQuery()
            {
                Sql = $@"
                    SELECT 
                        MONTH(CloseDate) AS Month,
                        {negativeSymbol}SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 4
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalValue}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalValue}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n4,
                        {negativeSymbol}SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 3
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalValue}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalValue}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n3,
                        {negativeSymbol}SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 2
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalValue}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalValue}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n2,
                        {negativeSymbol}SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE()) - 1
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalValue}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalValue}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n1,
                        {negativeSymbol}SUM(CASE
                            WHEN
                                YEAR(Closedate) = YEAR(CURDATE())
                            THEN
                                CASE
                                    WHEN Doctype.cashierflow = 1 THEN {totalValue}
                                    WHEN Doctype.cashierflow = 2 THEN - {totalValue}
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n,
                        CurrencyId 
                    FROM documentsbodys
                        LEFT JOIN xconfigdocumentstypes DocType
                            ON DocType.Id = documentsbodys.DocumentTypeId {ReportQuery.WHERE_CLAUSE}{ReportQuery.OTHER_CLAUSES}",
                WhereClause = $" WHERE DocType.DocumentType = {_docType} AND DocType.CashierFlow <> 0 AND ItemKeyId = " + _item.ParamHolder + " AND (DATE(CloseDate) >= DATE(" + _initialDate.ParamHolder + ") AND  DATE(CloseDate) <= DATE(" + _finalDate.ParamHolder + "))",
                OtherClauses = $"GROUP BY MONTH(CloseDate) ORDER BY MONTH(CloseDate)",
                DataTableName = $"TotalMonthlyByItem"
            };

            return r;
        }

        public override void SetValues(IList values)
        {
            // The cast throws InvalidCastException unless the caller passes a List of this row
            // type.
            _values = (List<TotalMonthlyByItemReportData>)values;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // One data object per row, with the capacity preset to the row count.
            var result = new List<TotalMonthlyByItemReportData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var dataRow = dataTable.Rows[i];
                var data = new TotalMonthlyByItemReportData();

                // A null column leaves that property at its default: no month name, or an amount
                // of 0.
                if (!dataRow.IsNull("Month"))
                {
                    int month = Convert.ToInt32(dataRow["Month"].ToString());

                    // The month number becomes a name in the current UI culture; for example 3
                    // gives that culture's name for the third month.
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

                if (!dataRow.IsNull("CurrencyId"))
                {
                    data.CurrencyId = Convert.ToInt32(dataRow["CurrencyId"].ToString());
                }

                // Each variation is the percent change from the older year to the newer one:
                // Year_n4 200 and Year_n3 250 give (250 - 200) / 200 * 100 = 25. A zero older year
                // gives 0 instead of dividing by zero.
                if (data.Year_n4 != 0)
                {
                    data.Variation_n4_n3 = (data.Year_n3 - data.Year_n4) / data.Year_n4 * 100;
                }
                else
                {
                    data.Variation_n4_n3 = 0;
                }

                if (data.Year_n3 != 0)
                {
                    data.Variation_n3_n2 = (data.Year_n2 - data.Year_n3) / data.Year_n3 * 100;
                }
                else
                {
                    data.Variation_n3_n2 = 0;
                }

                if (data.Year_n2 != 0)
                {
                    data.Variation_n2_n1 = (data.Year_n1 - data.Year_n2) / data.Year_n2 * 100;
                }
                else
                {
                    data.Variation_n2_n1 = 0;
                }

                // The last pair compares the previous year with the current one, under the same
                // zero rule.
                if (data.Year_n1 != 0)
                {
                    data.Variation_n1_n = (data.Year_n - data.Year_n1) / data.Year_n1 * 100;
                }
                else
                {
                    data.Variation_n1_n = 0;
                }

                result.Add(data);
            }

            return result;
        }
    }
}
