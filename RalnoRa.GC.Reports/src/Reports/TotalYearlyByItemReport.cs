/*
 * Computes per-item totals for the current calendar year and the four before it, for either sales
 * or purchase documents, together with year-over-year percentage changes. The constructor picks
 * the document type and title from the base type, then builds the parameters. It then relabels the
 * year and variation columns with real year numbers and keeps those year strings. Refresh formats
 * the hidden date parameters, runs GetQuery through ReportDataProvider, converts the resulting
 * table with GetValuesFromDataTable and raises ReportRefreshed. Setting SelectedItem rebuilds the
 * five-point summary exposed by ReportSummaryData for the chosen row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using StringUtils = RalnoRa.Utils.StringUtils;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Subclasses only choose the EntityBaseType passed to the constructor and the ReportGuid.
    /// </summary>
    public abstract class TotalYearlyByItemReport : ReportBase
    {
        /// <summary>
        /// Integer value of EDocumentType. GetQuery uses it in the WHERE filter and to decide
        /// whether each yearly sum gets a leading minus.
        /// </summary>
        private int _docType;
        private string _title;
        /// <summary>
        /// Starts as an empty list, so Values is non-null before the first Refresh.
        /// </summary>
        private List<TotalYearlyByItemReportData> _values;

        /// <summary>
        /// Starts false and changes only through taxesTypeSelectionChanged. GetQuery uses it to
        /// choose between Total and TotalNetAmount.
        /// </summary>
        private bool _withTaxes;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;
        private ObservableCollection<Column> _columns;
        private ReportParameterList<int> _itemCategories;

        private ComparisonLast5YearsSummary _summary;
        private TotalYearlyByItemReportData _selectedItem;

        /// <summary>
        /// Year labels captured by the constructor, for example Y, Y-1 down to Y-4 when the current
        /// year is Y. They become the keys of the summary points built in SelectedItem.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;

        protected TotalYearlyByItemReport(EntityBaseType baseType)
        {
            _values = new List<TotalYearlyByItemReportData>();
            _summary = new ComparisonLast5YearsSummary();

            // Any base type other than Purchase falls through to sales documents and the sales
            // title.
            if (baseType == EntityBaseType.Purchase)
            {
                _docType = (int)EDocumentType.Purchase;
                _title = Language.Translate(46214);
            }
            else
            {
                _docType = (int)EDocumentType.Sales;
                _title = Language.Translate(39401);
            }

            SetupParams();

            _columns = typeof(TotalYearlyByItemReportData).GetColumns();
            // Captions come from the local clock at construction. An instance created in year Y
            // shows Year_n as Y and Variation_n1_n as "Δ Y-1-Y", while the SQL computes its years
            // from the database's CURDATE.
            foreach (var c in _columns)
            {
                switch (c.FieldName)
                {
                    case "Variation_n1_n":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-1).Year, DateTime.Now.Year);
                        break;

                    case "Variation_n2_n1":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-2).Year, DateTime.Now.AddYears(-1).Year);
                        break;

                    case "Variation_n3_n2":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-3).Year, DateTime.Now.AddYears(-2).Year);
                        break;

                    case "Variation_n4_n3":
                        c.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-4).Year, DateTime.Now.AddYears(-3).Year);
                        break;

                    case "Year_n":
                        _year_n = DateTime.Now.Year.ToString();
                        c.FieldCaption = _year_n;
                        break;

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
                }
            }
        }

        private void SetupParams()
        {
            // Value 1 means amounts with taxes and 0 means without; the default is 0.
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
                    new KeyValuePair<int, string>(1, Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, Language.Translate(32987)),
                }
            };
            // This handler is what keeps _withTaxes in step with the selection, so GetQuery sees
            // the user's choice.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Categories are loaded from the provider once, at construction. The id 0 entry
            // inserted first is the "no filter" choice that GetQuery tests for.
            var categories = new ItemCategoriesProvider().GetAll()
                .Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();
            categories.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33022)));
            _itemCategories = new ReportParameterList<int>
            {
                Name = "ItemCategories",
                Caption = Language.Translate(39349) + ":",
                ValueList = categories,
                ParamHolder = "@p_category",
                Value = 0,
                Dynamic = false,
                IsVisible = categories.Count > 0
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2) { _taxes, _itemCategories }
            });

            // Hidden fixed range from January 1 of Y-4 to December 31 of Y, covering the five
            // years summed in the query.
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
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });
        }

        /// <summary>
        /// Maps the list selection onto the flag: 1 turns on totals with taxes, and any other value
        /// turns them off.
        /// </summary>
        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        public override string Name
        {
            get { return _title; }
        }
        public override IList Values
        {
            get { return _values; }
        }
        public override object ReportSummaryData
        {
            get { return _summary; }
        }

        public override object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Any value that is not a TotalYearlyByItemReportData becomes null and takes the
                // branch that clears the summary.
                _selectedItem = value as TotalYearlyByItemReportData;

                if (_selectedItem != null)
                {
                    _summary = new ComparisonLast5YearsSummary();
                    // Points are added oldest to newest, each keyed by the year label stored in
                    // the constructor.
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n4, _selectedItem.Year_n4));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n3, _selectedItem.Year_n3));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n2, _selectedItem.Year_n2));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n1, _selectedItem.Year_n1));
                    _summary.Values.Add(new KeyValuePair<string, decimal>(_year_n, _selectedItem.Year_n));

                    // Both branches replace _summary with a new object and raise the notification,
                    // so bindings re-read ReportSummaryData.
                    RaisePropertyChanged("ReportSummaryData");
                }
                else
                {
                    _summary = new ComparisonLast5YearsSummary();
                    RaisePropertyChanged("ReportSummaryData");
                }
            }
        }

        public override void Refresh()
        {
            // The dates are passed as yyyy-MM-dd strings, which the WHERE clause wraps in DATE()
            // before comparing.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // ParameterGroups is passed along so the provider can match the @ placeholders to
            // parameter values.
            var report = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // A null result keeps the previous _values, and ReportRefreshed is still raised.
            if (report != null)
            {
                _values = (List<TotalYearlyByItemReportData>)GetValuesFromDataTable(report);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }
        public override Type ValuesType
        {
            get { return typeof(TotalYearlyByItemReportData); }
        }
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override ReportQuery GetQuery()
        {
            var documentDescription = string.Empty;

            // For purchases a "-" is placed in front of each SUM, so every yearly total comes out
            // negated; for sales it stays empty.
            if (_docType == (int)EDocumentType.Purchase)
            {
                documentDescription = "-";
            }

            // Amounts are multiplied by CurrencyRate; _withTaxes picks the gross Total or the net
            // amount.
            var withTaxesSql = _withTaxes ? " (Total * CurrencyRate)" : " (TotalNetAmount * CurrencyRate) ";

            // Each year_n* column sums only rows whose close year equals CURDATE's year minus k. A
            // cashierflow of 1 adds the amount, 2 subtracts it, and any other value adds 0. For
            // example, a 100 document and a cashierflow-2 document of 30 in one year give 70, or
            // -70 for purchases. The WHERE keeps the chosen document type, a nonzero cashier flow
            // and non-service items within the date range. GROUP BY yields one row per ItemKeyId.
            ReportQuery q = new ReportQuery
            {
                Sql = @"
                    SELECT 
                        db.ItemKeyId,
                        db.ItemDescription,
                        db.CurrencyId,
                        " + documentDescription + @"SUM(CASE
                            WHEN
                                YEAR(db.closedate) = YEAR(CURDATE()) - 4
                            THEN
                                CASE
                                    WHEN doctype.cashierflow = 1 THEN " + withTaxesSql + @"
                                    WHEN doctype.cashierflow = 2 THEN - " + withTaxesSql + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n4,
                        " + documentDescription + @"SUM(CASE
                            WHEN
                                YEAR(db.closedate) = YEAR(CURDATE()) - 3
                            THEN
                                CASE
                                    WHEN doctype.cashierflow = 1 THEN " + withTaxesSql + @"
                                    WHEN doctype.cashierflow = 2 THEN - " + withTaxesSql + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n3,
                        " + documentDescription + @"SUM(CASE
                            WHEN
                                YEAR(db.closedate) = YEAR(CURDATE()) - 2
                            THEN
                                CASE
                                    WHEN doctype.cashierflow = 1 THEN " + withTaxesSql + @"
                                    WHEN doctype.cashierflow = 2 THEN - " + withTaxesSql + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n2,
                        " + documentDescription + @"SUM(CASE
                            WHEN
                                YEAR(db.closedate) = YEAR(CURDATE()) - 1
                            THEN
                                CASE
                                    WHEN doctype.cashierflow = 1 THEN " + withTaxesSql + @"
                                    WHEN doctype.cashierflow = 2 THEN - " + withTaxesSql + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n1,
                        " + documentDescription + @"SUM(CASE
                            WHEN
                                YEAR(db.closedate) = YEAR(CURDATE())
                            THEN
                                CASE
                                    WHEN doctype.cashierflow = 1 THEN " + withTaxesSql + @"
                                    WHEN doctype.cashierflow = 2 THEN - " + withTaxesSql + @"
                                    ELSE 0
                                END
                            ELSE 0
                        END) AS year_n
                    FROM
                        documentsBodys AS db
                            INNER JOIN
                        xconfigdocumentstypes AS doctype ON db.documenttypeid = doctype.id "
                        + " <<ITEMCATEGORIES>> " + ReportQuery.WHERE_CLAUSE + ReportQuery.OTHER_CLAUSES,
                WhereClause = " WHERE DocType.DocumentType = " + _docType + " AND DocType.CashierFlow <> 0 AND ItemType != " + (int)ItemType.Service + " AND (DATE(CloseDate) >= DATE(" + _initialDate.ParamHolder + ") AND  DATE(CloseDate) <= DATE(" + _finalDate.ParamHolder + "))",
                OtherClauses = "GROUP BY db.ItemKeyId",
                DataTableName = "TotalYearlyByItem",
            };

            // The <<ITEMCATEGORIES>> marker must be replaced before returning. Category 0 removes
            // it; any other id adds a join keeping only items in that category, with the id bound
            // through @p_category.
            if (_itemCategories.Value == 0)
            {
                q.Sql = q.Sql.Replace("<<ITEMCATEGORIES>>", "");
            }
            else
            {
                q.Sql = q.Sql.Replace("<<ITEMCATEGORIES>>", "INNER JOIN ItemCategoriesReference ON ItemCategoriesReference.ItemKeyId = db.ItemKeyId " +
                     "     AND ItemCategoriesReference.ItemCategoriesId = " + _itemCategories.ParamHolder + " ");
            }

            return q;
        }

        public override void SetValues(IList values)
        {
            // values must be a List<TotalYearlyByItemReportData>, otherwise the cast throws
            // InvalidCastException.
            _values = (List<TotalYearlyByItemReportData>)values;
        }

        public override IList GetValuesFromDataTable(System.Data.DataTable dataTable)
        {
            var list = new List<TotalYearlyByItemReportData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var row = dataTable.Rows[i];
                var data = new TotalYearlyByItemReportData();

                if (!row.IsNull("ItemKeyId"))
                {
                    data.ItemKeyId = row["ItemKeyId"].ToString();
                }

                if (!row.IsNull("ItemDescription"))
                {
                    data.ItemDescription = row["ItemDescription"].ToString();
                }

                // A null yearly sum leaves that year at 0, which also makes the variations that
                // divide by it fall back to 0.
                if (!row.IsNull("year_n4"))
                {
                    data.Year_n4 = StringUtils.StringToDecimal(row["year_n4"].ToString());
                }

                if (!row.IsNull("year_n3"))
                {
                    data.Year_n3 = StringUtils.StringToDecimal(row["year_n3"].ToString());
                }

                if (!row.IsNull("year_n2"))
                {
                    data.Year_n2 = StringUtils.StringToDecimal(row["year_n2"].ToString());
                }

                if (!row.IsNull("year_n1"))
                {
                    data.Year_n1 = StringUtils.StringToDecimal(row["year_n1"].ToString());
                }

                if (!row.IsNull("year_n"))
                {
                    data.Year_n = StringUtils.StringToDecimal(row["year_n"].ToString());
                }

                if (!row.IsNull("CurrencyId"))
                {
                    data.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                }

                // Each variation is the percent change from the older year to the newer one.
                // Decimal division by zero throws, so a zero base year gives 0 instead. Example:
                // Year_n4 200 and Year_n3 250 give (250 - 200) / 200 * 100 = 25.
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

                if (data.Year_n1 != 0)
                {
                    data.Variation_n1_n = (data.Year_n - data.Year_n1) / data.Year_n1 * 100;
                }
                else
                {
                    data.Variation_n1_n = 0;
                }

                // Attaches the Clone() result of the matching GlobalVars.GlobalDictionaryItems
                // entry; a row with no match leaves Item unset.
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(data.ItemKeyId))
                {
                    data.Item = GlobalVars.GlobalDictionaryItems[data.ItemKeyId].Clone();
                }

                list.Add(data);
            }

            return list;
        }
    }

    /// <summary>
    /// Sales variant: it passes EntityBaseType.Sale, so the base selects sales documents with no
    /// sign flip and uses the sales title.
    /// </summary>
    [ClassTranslation(39401)]
    [ReportDataType(typeof(TotalYearlyByItemReportData))]
    public class TotalYearlyByItemSalesReport : TotalYearlyByItemReport
    {
        public TotalYearlyByItemSalesReport()
            : base(EntityBaseType.Sale)
        {
        }

        public override string ReportGuid
        {
            get { return "CC662BE7-912E-4A06-9629-B65F5B4FDCB4"; }
        }
    }
}
