/*
 * Builds an ABC-curve report that ranks customers by sales or profit, or suppliers by purchases,
 * from closed document lines. The constructor builds the parameter groups through SetupParams and
 * wires change handlers that keep the date range, the visible pickers, the tax flag and the three
 * percentage bounds consistent. Refresh builds SQL with GetQuery, runs it through
 * ReportDataProvider and turns the table into AbcCurveEntityData rows with GetValuesFromDataTable.
 * That step also fills a fresh summary with A/B/C chart points, which AjustSummaryGraphSeries then
 * joins and labels. The rows and the summary stay in _values and _summary until the next refresh.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

#endregion

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// A single class serves both entity kinds: the constructor argument decides the document type,
    /// the title and which columns exist, and the two subclasses at the end fix that argument.
    /// </summary>
    [ReportDataType(typeof(AbcCurveEntityData))]
    [ClassTranslation(35332)]
    public class AbcCurveEntityReport : ReportBase
    {
        #region Constructor

        /// <summary>
        /// The parameters are built before _docType is assigned, which is possible because
        /// SetupParams reads only baseType and not _docType.
        /// </summary>
        public AbcCurveEntityReport(EntityBaseType baseType)
        {
            _columns = typeof(AbcCurveEntityData).GetColumns();

            SetupParams(baseType);

            if (baseType == EntityBaseType.Supplier)
            {
                // The supplier query still returns cost and profit, but these columns are dropped,
                // along with the margins and Percentage that are derived from them, because
                // GetValuesFromDataTable leaves Percentage unset for purchases.
                List<string> columToRemove = new List<string>
                {
                    "TotalCost", "ProfitValue", "CostMargin", "SalesMargin", "Percentage"
                };

                // The loop walks backwards so that RemoveAt only shifts entries that have already
                // been checked; a forward loop would skip the column after each removal.
                for (int i = _columns.Count - 1; i >= 0; i--)
                {
                    if (columToRemove.Contains(_columns[i].FieldName))
                    {
                        _columns.RemoveAt(i);
                    }
                }

                // Purchase negates the amounts in GetQuery and skips the share and group
                // computation in GetValuesFromDataTable, so supplier rows get no A/B/C group.
                _docType = EDocumentType.Purchase;
                _name = Language.Translate(46300);
            }
            else
            {
                _docType = EDocumentType.Sales;
                _name = Language.Translate(35332);

            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The keys run from 1 to 12 so that they match calendar month numbers, which
        /// DatesValuesSelectionChanged passes straight into a date.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateMonthNames()
        {
            var monthNames = new List<KeyValuePair<int, string>>();
            // The loop stops at index 11 because the framework's MonthNames array has 13 entries,
            // and the 13th is empty in twelve-month calendars.
            for (int i = 0; i <= 11; i++)
            {
                monthNames.Add(new KeyValuePair<int, string>(i + 1, CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i]
                                                                         ?? ""));
            }

            return monthNames;
        }

        /// <summary>
        /// Returns years + 1 entries, from the current year down to the current year minus years;
        /// passing 10 gives 11 years, newest first. The key and the text are the same year.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateLastXYears(int years)
        {
            var monthNames = new List<KeyValuePair<int, string>>();
            for (int i = 0; i <= years; i++)
            {
                monthNames.Add(new KeyValuePair<int, string>(DateTime.Now.Year - i, (DateTime.Now.Year - i).ToString()));
            }

            return monthNames;
        }


        private void SetupParams(EntityBaseType baseType)
        {
            // The default of 0 (without taxes) matches the initial false of _withTaxes, so the
            // query is right before the handler ever runs.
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
                    new KeyValuePair<int, string>(0, Language.Translate(32987))
                }
            };
            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            // Mode 1 is a month of a year, mode 2 a whole year and mode 3 a free date range;
            // DatesTypeSelectionChanged shows or hides the pickers to match.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, Language.Translate(32980)),
                    new KeyValuePair<int, string>(2, Language.Translate(32981)),
                    new KeyValuePair<int, string>(3, Language.Translate(32982))
                }
            };
            _totals.SelectionChanged += DatesTypeSelectionChanged;


            // Only customer reports show this choice. Supplier reports keep "TotalSales", which
            // matters to nobody because purchases are neither ordered nor classified.
            _abcField = new ReportParameterList<string>()
            {
                Name = "abcField",
                Description = "",
                Caption = Language.Translate(38892),
                ParamHolder = "@abcField",
                Value = "TotalSales",
                Dynamic = false,
                IsVisible = baseType == EntityBaseType.Customer,
                ValueList = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("TotalSales", Language.Translate(35299)),
                    new KeyValuePair<string, string>("ProfitValue", Language.Translate(35301))
                }
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter> { _taxes, _totals, _abcField },
            });

            // Defaults to the current month so that the default mode 1 shows the current month.
            _monthlyTotals = new ReportParameterList<int>()
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = PopulateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false,
            };
            _monthlyTotals.SelectionChanged += DatesValuesSelectionChanged;
            _anualTotals = new ReportParameterList<int>()
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = PopulateLastXYears(10)
            };
            _anualTotals.SelectionChanged += DatesValuesSelectionChanged;

            // These whole-year defaults are replaced at once by the DatesTypeSelectionChanged call
            // at the end of SetupParams, which sets them to the current month.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false
            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate, _anualTotals, _monthlyTotals },
            });

            // The three defaults 30/40/30 add up to 100. The handlers below keep that sum by
            // recomputing a neighbour whenever one of them changes.
            _percentage1 = new ReportParameter<int>
            {
                Name = "Percentage1",
                Description = Language.Translate(32991),
                Caption = Language.Translate(32991),
                ParamHolder = "@percentage1",
                Value = 30,
                Dynamic = false
            };
            _percentage1.PropertyChanged += Percentage1PropertyChanged;

            _percentage2 = new ReportParameter<int>
            {
                Name = "Percentage2",
                Description = Language.Translate(32992),
                Caption = Language.Translate(32992),
                ParamHolder = "@percentage2",
                Value = 40,
                Dynamic = false
            };
            _percentage2.PropertyChanged += Percentage2PropertyChanged;

            _percentage3 = new ReportParameter<int>
            {
                Name = "Percentage3",
                Description = Language.Translate(32993),
                Caption = Language.Translate(32993),
                ParamHolder = "@percentage3",
                Value = 30,
                Dynamic = false
            };
            _percentage3.PropertyChanged += Percentage3PropertyChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32999))
            {
                Orientation = ReportParameterGroup.ItemOrientation.Vertical,
                Parameters = new List<ReportParameter> { _percentage1, _percentage2, _percentage3 }
            });

            // This runs last because it touches all four date parameters; it applies mode 1
            // visibility and fills the dates for the current month before any user input.
            DatesTypeSelectionChanged(null, null);
        }
        /// <summary>
        /// Rebalances P2 so that P1+P2+P3 stays 100; for example, P1 set to 50 with P3 at 30 gives
        /// P2 = 20. The handler is detached around the write so that the assignment cannot start
        /// Percentage2PropertyChanged and rewrite P3 in turn. Nothing clamps the result, so P1 = 80
        /// with P3 = 30 yields P2 = -10.
        /// </summary>
        private void Percentage1PropertyChanged(object sender, EventArgs e)
        {
            _percentage2.PropertyChanged -= Percentage2PropertyChanged;
            _percentage2.Value = (100 - _percentage1.Value - _percentage3.Value);
            _percentage2.PropertyChanged += Percentage2PropertyChanged;
        }
        /// <summary>
        /// A change to P2 is absorbed by P3, with the same detach-and-reattach guard; P1 = 30 with
        /// P2 at 50 gives P3 = 20.
        /// </summary>
        private void Percentage2PropertyChanged(object sender, EventArgs e)
        {
            _percentage3.PropertyChanged -= Percentage3PropertyChanged;
            _percentage3.Value = (100 - _percentage1.Value - _percentage2.Value);
            _percentage3.PropertyChanged += Percentage3PropertyChanged;
        }
        /// <summary>
        /// A change to P3 is absorbed by P2, like a change to P1, so P1 is never recomputed by the
        /// handlers.
        /// </summary>
        private void Percentage3PropertyChanged(object sender, EventArgs e)
        {
            _percentage2.PropertyChanged -= Percentage2PropertyChanged;
            _percentage2.Value = (100 - _percentage1.Value - _percentage3.Value);
            _percentage2.PropertyChanged += Percentage2PropertyChanged;
        }
        /// <summary>
        /// This flag is the only path from the tax choice to GetQuery, which reads _withTaxes
        /// rather than _taxes.Value.
        /// </summary>
        private void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = (_taxes.Value == 1);
        }

        /// <summary>
        /// Any value other than 1 or 2 falls into the free-range branch. The dates are then
        /// recomputed, so switching modes never leaves stale dates behind.
        /// </summary>
        private void DatesTypeSelectionChanged(object sender, EventArgs e)
        {
            if (_totals.Value == 1)
            {
                _anualTotals.IsVisible = true;
                _monthlyTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
            }
            else if (_totals.Value == 2)
            {
                _anualTotals.IsVisible = true;
                _monthlyTotals.IsVisible = false;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
            }
            else
            {
                _anualTotals.IsVisible = false;
                _monthlyTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
            }

            // In mode 3 this also seeds the now visible date pickers with the selected month,
            // because DatesValuesSelectionChanged treats every mode but 2 like mode 1.
            DatesValuesSelectionChanged(null, null);

        }

        /// <summary>
        /// Maps the year and month choices onto the two dates that the query actually filters on.
        /// Mode 2 spans the first to the last day of the year; any other mode spans day 1 to the
        /// month's last day, so February in a leap year ends on the 29th.
        /// </summary>
        private void DatesValuesSelectionChanged(object sender, EventArgs e)
        {
            if (_totals.Value == 2)
            {
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else
            {
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
        }
        #endregion



        #region Report Overrides

        public override string Name => _name;

        public override IList Values => _values;

        public override Type ValuesType => typeof(AbcCurveEntityData);

        public override ObservableCollection<Column> Columns => _columns;

        /// <summary>
        /// Each refresh starts a new summary so that chart points from an earlier run are not added
        /// to. Any exception is logged and swallowed, and ReportRefreshed is then not raised.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                _summary = new AbcCurveEntitySummary();

                // ParamValue carries the dates as yyyy-MM-dd text for the query parameters,
                // whatever the current culture's date format.
                _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
                _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

                var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                if (data != null)
                {
                    // When the provider returns null, _values keeps the rows of the previous
                    // refresh while _summary has already been reset.
                    _values = GetValuesFromDataTable(data) as List<AbcCurveEntityData>;
                }

                ReportRefreshed?.Invoke(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Per entity, the query sums signed amounts, cost and profit from document lines of the
        /// chosen document type that closed inside the inclusive date range.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var inverseDocumentSignValue = string.Empty;

            // For purchases the amount field is negated, so supplier totals come back with the
            // opposite sign to sales.
            if (_docType == EDocumentType.Purchase)
            {
                inverseDocumentSignValue = "-";
            }

            // With taxes, cost is grossed up by the line's tax rate in the same way the amount
            // includes tax; a cost of 10 at a rate of 23 becomes 12.3. The profit expression uses
            // the unsigned amount field, not totalAmountField.
            var totalAmountField = _withTaxes ? $"{inverseDocumentSignValue} TotalAmount " : $"{inverseDocumentSignValue} TotalNetAmount ";
            var lastCostField = _withTaxes? " LastCostPrice * (1 + TaxValue / 100) " : " LastCostPrice ";
            var totalSalesFromTotalAmount = _withTaxes ? " TotalAmount " : " TotalNetAmount ";


            // CashierFlow 1 adds a line and 2 subtracts it, as for returns; the else branch yields
            // 0, but the WHERE clause already excludes CashierFlow 0.
            var query = new ReportQuery()
            {
                Sql = $@"select 
                            EntityKeyId,
                            entities.Name,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {totalAmountField}
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * {totalAmountField}
                                    else 0.000
                                end) as TotalSales,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {lastCostField} * Quantity
                                    when xconfigdocumentstypes.CashierFlow = 2 then {lastCostField} * -Quantity
                                    else 0.000
                                end) as TotalCost,
                            sum(case
                                    when xconfigdocumentstypes.CashierFlow = 1 then {totalSalesFromTotalAmount}-({lastCostField} * Quantity)
                                    when xconfigdocumentstypes.CashierFlow = 2 then -1 * ({totalSalesFromTotalAmount}-({lastCostField} * Quantity))
                                    else 0.000
                                end) as ProfitValue
                        from documentsbodys
                            inner join 
                                entities ON documentsbodys.EntityKeyId = entities.KeyId 
                            left join 
                                xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId{ReportQuery.WHERE_CLAUSE}
                        group by documentsbodys.entitykeyid
                        {ReportQuery.OTHER_CLAUSES} ; 
                    ",
                WhereClause =
                     $@"WHERE xconfigdocumentstypes.DocumentType = {(int)_docType}
                                AND xconfigdocumentstypes.CashierFlow <> 0
                                AND DATE(documentsbodys.CloseDate) >= DATE({_initialDate.ParamHolder}) 
                                AND DATE(documentsbodys.CloseDate) <= DATE({_finalDate.ParamHolder})",
                OtherClauses = "<<ABCFIELD>>",
                DataTableName = nameof(AbcCurveEntityData)
            };

            // The <<ABCFIELD>> token becomes the ORDER BY. Sales must come back in descending
            // order of the ranking field, because GetValuesFromDataTable assigns the groups by row
            // position. Purchases are not classified and need no order.
            if(_docType == EDocumentType.Purchase)
            {
                query.OtherClauses = query.OtherClauses.Replace("<<ABCFIELD>>", string.Empty);
            }
            else
            {
                // Any value other than "ProfitValue" falls back to TotalSales, so only these two
                // known column names are ever put into the SQL.
                var orderField = _abcField.Value == "ProfitValue" ? "ProfitValue" : "TotalSales";
                query.OtherClauses = query.OtherClauses.Replace("<<ABCFIELD>>", $"order by {orderField} Desc");

            }

            return query;
        }
        /// <summary>
        /// Reads the columns by position in the SELECT order: key, name, sales, cost, profit. A
        /// null cell leaves the property at its default. For sales it then adds percentages, the
        /// cumulative curve and the A/B/C groups in row order.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var list = new List<AbcCurveEntityData>(dataTable.Rows.Count);

            try
            {
                decimal mainTotal = 0;
                for (var i = 0; i < dataTable.Rows.Count; i++)
                {
                    var row = dataTable.Rows[i];

                    var data = new AbcCurveEntityData();

                    // A key or name column that is not a string makes the cast throw, which ends
                    // the whole conversion.
                    if (!row.IsNull(0))
                    {
                        data.EntityKeyId = (string)row[0];
                    }
                    if (!row.IsNull(1))
                    {
                        data.CustomerName = (string)row[1];
                    }
                    if (!row.IsNull(2))
                    {
                        data.TotalSales = Convert.ToDecimal(row[2]);
                    }
                    if (!row.IsNull(3))
                    {
                        data.TotalCost = Convert.ToDecimal(row[3]);
                    }
                    if (!row.IsNull(4))
                    {
                        data.ProfitValue = Convert.ToDecimal(row[4]);
                    }

                    // Margins are percentages of cost and of sales; profit 25 on cost 100 and
                    // sales 125 gives 25 and 20. A zero denominator yields 0 instead of a division
                    // error.
                    data.CostMargin = data.TotalCost != 0 ? (data.ProfitValue / data.TotalCost) * 100 : 0;
                    data.SalesMargin = data.TotalSales != 0 ? (data.ProfitValue / data.TotalSales) * 100 : 0;

                    // Absolute values are summed so that entities with negative net amounts still
                    // count toward the 100 % base.
                    if (_docType == EDocumentType.Sales)
                    {
                        if (_abcField.Value == "TotalSales")
                        {
                            mainTotal += Math.Abs(data.TotalSales);
                        }
                        else if (_abcField.Value == "ProfitValue")
                        {
                            mainTotal += Math.Abs(data.ProfitValue);
                        }
                    }

                    list.Add(data);
                }

                decimal accPercentage = 0;
                // When mainTotal is 0 (for purchases, or when every value is zero) the rows keep
                // Percentage 0, get no group and add no chart points.
                if (mainTotal != 0 && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (_docType == EDocumentType.Sales)
                        {
                            if (_abcField.Value == "TotalSales")
                            {
                                list[i].Percentage = (Math.Abs(list[i].TotalSales) / mainTotal) * 100;
                            }
                            else if (_abcField.Value == "ProfitValue")
                            {
                                list[i].Percentage = (Math.Abs(list[i].ProfitValue) / mainTotal) * 100;
                            }
                        }

                        // Since the rows arrive sorted in descending order, the running sum grows
                        // fastest at first and ends at 100; shares of 50, 30 and 20 give 50, 80
                        // and 100.
                        list[i].AbcPercentage = accPercentage = accPercentage + list[i].Percentage;

                        // The cast to decimal applies to i + 1 before the division, so this is the
                        // row's rank as a percentage of the row count (2 of 8 gives 25), not an
                        // integer quotient.
                        decimal valueProportional = (decimal)(i + 1) / list.Count * 100;

                        // The thresholds are cumulative: with 10 rows and P1 = 30, P2 = 40, ranks
                        // 10–30 % (rows 1–3) are A, 40–70 % (rows 4–7) are B and rows 8–10 are C.
                        // Each point pairs the rank % with the cumulative value %.
                        if (valueProportional <= _percentage1.Value)
                        {
                            list[i].Group = "A";
                            _summary.SerieA.Add(new KeyValuePair<decimal, decimal>(Math.Round(valueProportional, 2), Math.Round(list[i].AbcPercentage, 2)));
                        }
                        else if (valueProportional <= _percentage2.Value + _percentage1.Value)
                        {
                            list[i].Group = "B";
                            _summary.SerieB.Add(new KeyValuePair<decimal, decimal>(Math.Round(valueProportional, 2), Math.Round(list[i].AbcPercentage, 2)));
                        }
                        else
                        {
                            list[i].Group = "C";
                            _summary.SerieC.Add(new KeyValuePair<decimal, decimal>(Math.Round(valueProportional, 2), Math.Round(list[i].AbcPercentage, 2)));
                        }
                    }

                    // This runs only after every point has been added, because it needs the last
                    // point of each series.
                    AjustSummaryGraphSeries();
                }

            }
            catch (Exception)
            {
                // The exception is rethrown unchanged to Refresh, which logs it; no partial list
                // is returned.
                throw;
            }

            return list;
        }

        /// <summary>
        /// Joins the chart series into one curve: the first series with points starts at (0,0) and
        /// each later one starts at the previous series' last point. The y values of those joins
        /// are passed to SetInterval as group boundaries, with the last group ending at 100. For
        /// example, if A ends at (30, 75) and B at (70, 95), A spans 0–75, B 75–95 and C 95–100.
        /// </summary>
        private void AjustSummaryGraphSeries()
        {
            if (_summary.SerieA.Count > 0)
            {
                _summary.SerieA.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));

                // The last A point is read after the (0,0) insert, which does not change it, since
                // A had at least one point of its own.
                var serieALast = _summary.SerieA[_summary.SerieA.Count - 1];
                if (_summary.SerieB.Count > 0)
                {
                    _summary.SerieB.Insert(0, serieALast);
                    _summary.SetInterval("A", 0.00M, serieALast.Value);

                    var serieBLast = _summary.SerieB[_summary.SerieB.Count - 1];
                    if (_summary.SerieC.Count > 0)
                    {
                        _summary.SerieC.Insert(0, serieBLast);
                        _summary.SetInterval("B", serieALast.Value, serieBLast.Value);
                        _summary.SetInterval("C", serieBLast.Value, 100.00M);
                    }
                    else
                    {
                        _summary.SetInterval("B", serieALast.Value, 100.00M);
                    }
                }
                else
                {
                    // With no B points, C is joined directly to A and A's boundary is still set.
                    if (_summary.SerieC.Count > 0)
                    {
                        _summary.SerieC.Insert(0, serieALast);
                        _summary.SetInterval("A", 0.00M, serieALast.Value);
                        _summary.SetInterval("C", serieALast.Value, 100.00M);
                    }
                    else
                    {
                        _summary.SetInterval("A", 0.00M, 100.00M);
                    }

                }
            }
            else if (_summary.SerieB.Count > 0)
            {
                _summary.SerieB.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));

                if (_summary.SerieC.Count > 0)
                {
                    // This point is the last point of B, which C starts from and B's interval ends
                    // on.
                    var serieCLast = _summary.SerieB[_summary.SerieB.Count - 1];
                    _summary.SerieC.Insert(0, serieCLast);
                    _summary.SetInterval("B", 0.00M, serieCLast.Value);
                    _summary.SetInterval("C", serieCLast.Value, 100.00M);
                }
                else
                {
                    _summary.SetInterval("B", 0.00M, 100.00M);
                }
            }
            else if (_summary.SerieC.Count > 0)
            {
                // With only C present, the single group covers the whole 0–100 range.
                _summary.SerieC.Insert(0, new KeyValuePair<decimal, decimal>(0.00M, 0.00M));
                _summary.SetInterval("C", 0.00M, 100.00M);
            }
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// A list of any other type yields null here, not an exception.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = values as List<AbcCurveEntityData>;
        }

        public override object ReportSummaryData => _summary;

        public override string ReportGuid => "830C3692-FB1D-47F5-8687-968CF7ECDD76";
        #endregion

        #region Properties
        private ObservableCollection<Column> _columns;
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Starts as an empty list, so Values is not null before the first refresh.
        /// </summary>
        private List<AbcCurveEntityData> _values = new List<AbcCurveEntityData>();
        private AbcCurveEntitySummary _summary = new AbcCurveEntitySummary();
        private ReportParameterList<int> _totals;
        private ReportParameterList<string> _abcField;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<int> _percentage1;
        private ReportParameter<int> _percentage2;
        private ReportParameter<int> _percentage3;
        /// <summary>
        /// Written only by TaxesTypeSelectionChanged and read only by GetQuery.
        /// </summary>
        private bool _withTaxes;
        private readonly EDocumentType _docType;
        private readonly string _name = string.Empty;
        #endregion

    }

    [ClassTranslation(35332)]
    [ReportDataType(typeof(AbcCurveEntityData))]
    public class AbcCurveCustomerReport : AbcCurveEntityReport
    {
        /// <summary>
        /// Fixes the customer branch, so the ranking-field choice is visible and the sales columns
        /// stay; its own ReportGuid tells it apart from the base report.
        /// </summary>
        public AbcCurveCustomerReport() : base(EntityBaseType.Customer)
        {
        }
        public override string ReportGuid => "26B59282-ABB0-4AF4-AA27-BC87C89D8C8E";

    }

    [ClassTranslation(46300)]
    [ReportDataType(typeof(AbcCurveEntityData))]
    public class AbcCurveSupplierReport : AbcCurveEntityReport
    {
        /// <summary>
        /// Fixes the supplier branch: purchase documents, negated amounts and no cost, margin or
        /// share columns.
        /// </summary>
        public AbcCurveSupplierReport() : base(EntityBaseType.Supplier)
        {
        }
        public override string ReportGuid => "F28CFB85-1E23-4F78-BE3B-EF93AA7086F1";

    }
}
