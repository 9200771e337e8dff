/*
 * Produces signed sales totals per customer and item for a customer key range and a period,
 * summing either TotalNetAmount or TotalAmount, optionally limited to one terminal. SetupParams
 * builds five parameter groups, and two SelectionChanged handlers show or hide parameters as the
 * period mode and view change. Refresh turns the month/year or free date choice into yyyy-MM-dd
 * values, runs GetQuery through ReportDataProvider with ParameterGroups, maps the table into
 * CustomerSalesData rows, then raises PropertyChanged for Values and ReportRefreshed. The same
 * rows also feed a pivot grid described by Fields, which the constructor fills.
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

    [ClassTranslation(31212)]
    [ReportDataType(typeof(CustomerSalesData))]
    public class CustomerSalesReport : ReportBase, IPivotGridDataAcess
    {
        /// <summary>
        /// Starts empty so Values and the pivot grid have a list before the first refresh.
        /// </summary>
        private List<CustomerSalesData> _values = new List<CustomerSalesData>();

        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ReportParameterGroup _intervalCustomer;
        private ReportParameterList<int> _tax;
        private ReportParameterList<int> _totalBy;
        private ReportParameterGroup _criteria;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterGroup _intervalDateTime;
        private ReportParameterList<int> _selectView;
        private ReportParameterList<int> _terminal;
        private ReportParameterGroup _viewBy;

        /// <summary>
        /// Replaced in the constructor by the six pivot fields.
        /// </summary>
        private List<PivotGridField> _fields = new List<PivotGridField>();
        private ObservableCollection<Column> _columns;
        private ReportParameterList<int> _year;
        private ReportParameterList<int> _month;
        private ReportParameterGroup _totalByMonthYear;

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }

        public CustomerSalesReport()
        {
            this.SetupParams();
            _columns = typeof(CustomerSalesData).GetColumns();

            // Fields bind by property name through nameof, so renaming a CustomerSalesData
            // property keeps them in step. KeyId, ItemKeyId and Quantity start in the column area,
            // Name in rows, ItemDescription as a filter and Total as the only data field; Vat and
            // Terminal are not offered to the pivot.
            this.Fields = new List<PivotGridField>
            {
                new PivotGridField {
                    Name = "_KeyId", 
                    Caption = Language.Translate(31599), 
                    FieldName = nameof(CustomerSalesData.KeyId), 
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField
                {
                    Name = "_Name",
                    Caption = Language.Translate(31590),
                    FieldName = nameof(CustomerSalesData.Name),
                    Area = PivotFieldArea.RowArea
                },
                new PivotGridField {
                    Name = "_ItemKeyId", 
                    Caption = Language.Translate(31589), 
                    FieldName = nameof(CustomerSalesData.ItemKeyId), 
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField
                {
                    Name = "_ItemDescription",
                    Caption = Language.Translate(31591),
                    FieldName = nameof(CustomerSalesData.ItemDescription),
                    Area = PivotFieldArea.FilterArea
                },
                new PivotGridField {
                    Name = "_Quantity", 
                    Caption = Language.Translate(31595), 
                    FieldName = nameof(CustomerSalesData.Quantity), 
                    Area = PivotFieldArea.ColumnArea
                },
                new PivotGridField
                {
                    Name = "_Total",
                    Caption = Language.Translate(31596), 
                    FieldName = nameof(CustomerSalesData.Total),
                    Area = PivotFieldArea.DataArea
                }
            };
        }

        private void SetupParams()
        {
            // The empty string is the lowest key, so by default the range starts at the first
            // customer.
            _initialCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(33046),
                CaptionWidth = 75,
                Value = "",
                ParamHolder = "@initialCustomer",
                Dynamic = false
            };

            // Twenty-five 'Z' characters form the default upper key; EntityKeyId is compared as
            // text in the SQL, so keys made of digits or capital letters up to that length sort at
            // or below it and fall inside the default range.
            _finalCustomer = new ReportParameterLookup<string, Entity>
            {
                Name = "FinalCustomer",
                Caption = Language.Translate(33047),
                CaptionWidth = 75,
                Value = new string('Z', 25),
                ParamHolder = "@finalCustomer",
                Dynamic = false
            };

            _intervalCustomer = new ReportParameterGroup(Language.Translate(33048));
            _intervalCustomer.Parameters = new List<ReportParameter>(2);
            _intervalCustomer.Parameters.Add(_initialCustomer);
            _intervalCustomer.Parameters.Add(_finalCustomer);

            // Key 0 totals one month of one year, 1 a whole year and 2 a free date period; Refresh
            // branches on these keys and TotalBySelectedChanged shows the matching group.
            _totalBy = new ReportParameterList<int>
            {
                Name = "TotalBy",
                Caption = Language.Translate(33049),
                CaptionWidth = 50,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0, Language.Translate(33050)),
                    new KeyValuePair<int, string>(1, Language.Translate(33051)),
                    new KeyValuePair<int, string>(2, Language.Translate(33052))
                },
                Value = 0,
                ValueWidth = 100,
                ParamHolder = "@totalBy",
                Dynamic = false
            };
            _totalBy.SelectionChanged += this.TotalBySelectedChanged;

            // Key 0 makes GetQuery sum TotalNetAmount and key 1 TotalAmount.
            _tax = new ReportParameterList<int>
            {
                Name = "Tax",
                Caption = Language.Translate(33053),
                CaptionWidth = 50,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(0, Language.Translate(33054)),
                    new KeyValuePair<int, string>(1, Language.Translate(33055)),
                },
                Value = 0,
                ValueWidth = 100,
                ParamHolder = "@tax",
                Dynamic = false,
            };

            _criteria = new ReportParameterGroup(Language.Translate(33056));
            _criteria.Parameters = new List<ReportParameter>(2);
            _criteria.Parameters.Add(_totalBy);
            _criteria.Parameters.Add(_tax);

            // Keys 1 to 12 are month numbers and are used directly as the month in Refresh; labels
            // come from the current UI culture's MonthNames, whose thirteenth entry is not used.
            // Defaults to the current month.
            _month = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(33033),
                Caption = Language.Translate(33034),
                CaptionWidth = 30,
                ParamHolder = "@month",
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[0]),
                    new KeyValuePair<int, string>(2, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[1]),
                    new KeyValuePair<int, string>(3, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[2]),
                    new KeyValuePair<int, string>(4, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[3]),
                    new KeyValuePair<int, string>(5, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[4]),
                    new KeyValuePair<int, string>(6, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[5]),
                    new KeyValuePair<int, string>(7, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[6]),
                    new KeyValuePair<int, string>(8, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[7]),
                    new KeyValuePair<int, string>(9, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[8]),
                    new KeyValuePair<int, string>(10, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[9]),
                    new KeyValuePair<int, string>(11, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[10]),
                    new KeyValuePair<int, string>(12, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[11])
                },
                Value = DateTime.Today.Month,
                ValueWidth = 100,
                Dynamic = false
            };

            // Keys 1 to 3 are positions, not years: key 1 is labelled with the current year, 2
            // with the year before and 3 with two years before. Refresh reads the label text and
            // parses it back to the year, so the labels must stay plain numbers.
            _year = new ReportParameterList<int>
            {
                Name = "Year",
                Description = Language.Translate(33035),
                Caption = Language.Translate(33036),
                CaptionWidth = 30,
                ParamHolder = "@year",
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, DateTime.Today.Year.ToString()),
                    new KeyValuePair<int, string>(2, (DateTime.Today.Year - 1).ToString()),
                    new KeyValuePair<int, string>(3, (DateTime.Today.Year - 2).ToString())
                },
                Value = 1,
                ValueWidth = 100,
                Dynamic = false
            };

            _totalByMonthYear = new ReportParameterGroup(Language.Translate(33057));
            _totalByMonthYear.Parameters = new List<ReportParameter>(2);
            _totalByMonthYear.Parameters.Add(_month);
            _totalByMonthYear.Parameters.Add(_year);

            // Start and end of a free period, used as entered only when TotalBy is 2; the other
            // modes overwrite both values in Refresh. The defaults cover one month back up to
            // today.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InicialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                CaptionWidth = 65,
                Value = Date.Today.AddMonths(-1),
                ValueWidth = 100,
                ParamHolder = "@initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                CaptionWidth = 65,
                Value = Date.Today,
                ValueWidth = 100,
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            _intervalDateTime = new ReportParameterGroup(Language.Translate(32972));
            _intervalDateTime.Parameters = new List<ReportParameter>(2);
            _intervalDateTime.Parameters.Add(_initialDate);
            _intervalDateTime.Parameters.Add(_finalDate);

            // Key 1 means all terminals and 2 limits the query to the terminal chosen in
            // _terminal; ViewByTerminal shows or hides that list.
            _selectView = new ReportParameterList<int>
            {
                Name = "SelectView",
                Caption = Language.Translate(33058),
                CaptionWidth = 25,
                ParamHolder = "@view",
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(33059)),
                    new KeyValuePair<int, string>(2, Language.Translate(33060)),
                },
                Value = 1,
                ValueWidth = 100,
                ValueHeight = 53,
                Dynamic = false,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };
            _selectView.SelectionChanged += this.ViewByTerminal;

            // One entry per known terminal, keyed by its Id and labelled as the Id followed by the
            // description in brackets.
            var terms = new List<KeyValuePair<int, string>>();
            foreach (TerminalIdentification term in GlobalVars.GlobalListTerminals)
                terms.Add(new KeyValuePair<int, string>(term.Id, term.Id.ToString() + " [" + term.Description + "]"));

            // Starts hidden with the current terminal from IniFile preselected, and GetQuery only
            // refers to it when SelectView is 2.
            _terminal = new ReportParameterList<int>
            {
                Name = "Terminal",
                Caption = "",
                CaptionWidth = 0,
                ParamHolder = "@terminal",
                ValueList = terms,
                Value = IniFile.Terminal,
                ValueWidth = 150,
                ValueHeight = 53,
                Dynamic = false,
                IsVisible = false,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            _viewBy = new ReportParameterGroup(Language.Translate(33061));
            _viewBy.Parameters = new List<ReportParameter>(2);
            _viewBy.Orientation = ReportParameterGroup.ItemOrientation.Horizontal;
            _viewBy.Parameters.Add(_selectView);
            _viewBy.Parameters.Add(_terminal);

            // Every parameter whose ParamHolder appears in GetQuery's SQL sits in one of these
            // groups, which Refresh passes with the query to ReportDataProvider.
            this.ParameterGroups.Add(_intervalCustomer);
            this.ParameterGroups.Add(_criteria);
            this.ParameterGroups.Add(_totalByMonthYear);
            this.ParameterGroups.Add(_intervalDateTime);
            this.ParameterGroups.Add(_viewBy);
        }

        public override string Name
        {
            get
            {
                return Language.Translate(31212);
            }
        }

        public override IList Values
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Works out the date range first, then copies the customer range into ParamValue, runs the
        /// query and notifies listeners; nothing here catches exceptions, so a failing date or
        /// query reaches the caller.
        /// </summary>
        public override void Refresh()
        {
            // Looks up the label of the selected year entry; if Value matches no key,
            // FirstOrDefault yields a default pair whose label is null.
            var years = _year.ValueList.Where(x => x.Key == _year.Value).FirstOrDefault().Value;

            int year;
            // When parsing fails, year stays 0, and the DateTime constructors below then throw
            // ArgumentOutOfRangeException.
            int.TryParse(years, out year);

            if (_totalBy.Value == 0)
            {
                // The key equals _month.Value when that value is in the list; otherwise it is 0
                // and the DateTime constructor throws.
                var month = _month.ValueList.Where(x => x.Key == _month.Value).FirstOrDefault().Key;
                _initialDate.Value = (Date)new DateTime(year, month, 1);
                // Value keeps a Date for display, while ParamValue carries the yyyy-MM-dd text
                // that the SQL date() calls compare against.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");

                // DaysInMonth gives the last day, for example the 28th for month 2, or the 29th in
                // a leap year, so the whole month is covered.
                _finalDate.Value = (Date)new DateTime(year, month, DateTime.DaysInMonth(year, month));
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            }
            else if (_totalBy.Value == 1) // Anual
            {
                // The whole selected year from 1 January to 31 December; the month choice is
                // ignored.
                _initialDate.Value = (Date)new DateTime(year, 1, 1);
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");

                _finalDate.Value = (Date)new DateTime(year, 12, 31);
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            }
            else // Periodo
            {
                // The dates are used as entered; if the start is after the end, the inclusive SQL
                // range matches no rows.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            }

            // The customer keys are passed as the plain strings held in Value.
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;

            var dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // A null table keeps the previous rows.
            if (dt != null)
                _values = (List<CustomerSalesData>)GetValuesFromDataTable(dt);

            // Raised even when no new table came back, so bound views reread Values before
            // ReportRefreshed listeners run.
            RaisePropertyChanged(nameof(Values));

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(CustomerSalesData);
            }
        }

        /// <summary>
        /// Builds SQL with two tokens that are replaced below: &lt;&lt;TOTAL&gt;&gt; picks the
        /// amount column and &lt;&lt;WHERE&gt;&gt; the optional terminal filter. Rows are grouped
        /// by EntityKeyId and ItemKeyId, so each customer and item pair gives one row, while Name,
        /// Vat, ItemDescription and Terminal are neither grouped nor summed.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Quantity and amount are signed by CashierFlow: 1 adds, 2 subtracts, anything else
            // counts 0, and the filter already drops CashierFlow 0. For example, a sale line of
            // quantity 3 totalling 30.004 and a return line of quantity 1 totalling 10 give
            // Quantity 2 and Total 30.00 - 10.00 = 20.00.
            var query = new ReportQuery
            {
                Sql = @"SELECT DocBodys.EntityKeyId AS KeyId,
                               Clients.Name AS Name,
                               Clients.Vat AS Vat,
                               DocBodys.ItemKeyId AS ItemKeyId,
                               DocBodys.ItemDescription AS ItemDescription,
                               Sum( CASE 
                                        WHEN Doctype.CashierFlow = 1 THEN Round(DocBodys.Quantity,3) 
                                        WHEN Doctype.CashierFlow = 2 THEN -Round(DocBodys.Quantity,3) 
                                        ELSE 0 
                                    END )  AS Quantity,
                               Sum( CASE 
                                        WHEN Doctype.CashierFlow = 1 THEN Round(DocBodys.<<TOTAL>>,2) 
                                        WHEN Doctype.CashierFlow = 2 THEN -Round(DocBodys.<<TOTAL>>,2) 
                                        ELSE 0
                                    END )  AS Total,
                               DocBodys.Terminal AS Terminal
                          FROM DocumentsBodys AS DocBodys
                               LEFT JOIN Entities AS Clients 
                                      ON Clients.KeyId = DocBodys.EntityKeyId
                               LEFT JOIN xconfigdocumentstypes AS docType 
                                      ON DocBodys.documenttypeid = doctype.id " + ReportQuery.WHERE_CLAUSE + " GROUP BY EntityKeyId, ItemKeyId;",
                WhereClause = " WHERE (date(DocBodys.CloseDate) >= date(" + _initialDate.ParamHolder + ")"
                              +" AND DocType.CashierFlow <> 0 " 
                              +" AND DocType.DocumentType = 0 " 
                              +" AND DocBodys.ItemType <> 12 " 
                              + " AND date( DocBodys.CloseDate) <= date(" + _finalDate.ParamHolder + ")"
                              + "  AND DocBodys.EntityKeyId >= " + _initialCustomer.ParamHolder + " AND DocBodys.EntityKeyId <= " + _finalCustomer.ParamHolder + " <<WHERE>> )",
                DataTableName = "CustomerSalesReport"
            };

            // Replace changes both <<TOTAL>> occurrences in the Total expression, so the added and
            // subtracted branches always use the same column.
            if (_tax.Value == 0) query.Sql = query.Sql.Replace("<<TOTAL>>", "TotalNetAmount");
            else if (_tax.Value == 1) query.Sql = query.Sql.Replace("<<TOTAL>>", "TotalAmount"); 

            // With view 2, the token becomes a test against @terminal inside the closing
            // parenthesis of the filter; otherwise it is removed. The rest of the filter keeps
            // CashierFlow other than 0, DocumentType 0 and ItemType other than 12, compares the
            // date part of CloseDate with both ends inclusive, and compares EntityKeyId with the
            // customer range as text.
            if (_selectView.Value == 2) query.WhereClause = query.WhereClause.Replace("<<WHERE>>", " AND DocBodys.Terminal = " + _terminal.ParamHolder);
            else query.WhereClause = query.WhereClause.Replace("<<WHERE>>", "");

            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Columns are read by position and follow the SELECT order KeyId, Name, Vat, ItemKeyId,
        /// ItemDescription, Quantity, Total, Terminal. Quantity and Total are converted to decimal,
        /// and the other columns use direct casts. A failure while reading is passed on to the
        /// caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Capacity is preset to the row count, so the list does not grow while it is filled.
            var ret = new List<CustomerSalesData>(dataTable.Rows.Count);

            try
            {
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];

                    var item = new CustomerSalesData();
                    if (!row.IsNull(0)) item.KeyId = (string)row[0];
                    if (!row.IsNull(1)) item.Name = (string)row[1];
                    if (!row.IsNull(2)) item.Vat = (string)row[2];
                    if (!row.IsNull(3)) item.ItemKeyId = (string)row[3];
                    if (!row.IsNull(4)) item.ItemDescription = (string)row[4];
                    if (!row.IsNull(5)) item.Quantity = Convert.ToDecimal(row[5]);
                    if (!row.IsNull(6)) item.Total = Convert.ToDecimal(row[6]);
                    // The unboxing cast needs the cell to hold exactly an int; a long, for
                    // example, throws InvalidCastException. The int then widens into the decimal
                    // Terminal property.
                    if (!row.IsNull(7)) item.Terminal = (int)row[7];

                    ret.Add(item);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return ret;
        }

        public override void SetValues(IList values)
        {
            // The cast requires a List<CustomerSalesData>; other IList types throw
            // InvalidCastException.
            this._values = (List<CustomerSalesData>)values;
        }

        #region IPivotGridDataAcess

        /// <summary>
        /// The constructor replaces the initial empty list with six fields, and the setter swaps
        /// the whole list rather than merging into it.
        /// </summary>
        public List<PivotGridField> Fields
        {
            get
            {
                return _fields;
            }
            set
            {
                _fields = value;
            }
        }
        #endregion

        #region SelectionChanged
        /// <summary>
        /// Hides both date groups, then shows the one for the chosen mode: 1 shows the year group
        /// with the month list hidden, 2 shows the free date period, and 0 or any other value shows
        /// both month and year.
        /// </summary>
        private void TotalBySelectedChanged(object sender, EventArgs e)
        {
            _totalByMonthYear.IsVisible = false;
            _intervalDateTime.IsVisible = false;
            switch (_totalBy.Value)
            {
                case 1: _totalByMonthYear.IsVisible = true; _month.IsVisible = false; break;
                case 2: _intervalDateTime.IsVisible = true; break;
                default: _totalByMonthYear.IsVisible = true; _month.IsVisible = true; break;
            }
        }

        /// <summary>
        /// The terminal list is visible only while SelectView is 2, the only case in which GetQuery
        /// adds the terminal filter.
        /// </summary>
        private void ViewByTerminal(object sender, EventArgs e)
        {
            if (_selectView.Value == 2) _terminal.IsVisible = true;
            else _terminal.IsVisible = false;
        }
        #endregion
        /// <summary>
        /// Fixed identifier of the report that does not change with the translated Name.
        /// </summary>
        public override string ReportGuid => "8DB5D1CB-C181-410E-BCE8-70C802A52422";
    }
}
