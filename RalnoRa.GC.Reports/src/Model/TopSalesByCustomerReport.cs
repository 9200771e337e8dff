/*
 * Builds a report that ranks customers by sales total over a date range and colours each customer
 * on a map by that total. The constructor reads the grid columns from TopSalesByCustomerData, then
 * builds three parameter groups: tax and totals mode, the period (year, month or explicit dates),
 * and entity type. Selection-change handlers keep the start and end date parameters in step with
 * the year and month choices. Refresh formats those dates, runs the SQL from GetQuery and maps
 * each row by column position. The IMapQualifier members split the range of TotalSales into eight
 * colour bands, with Ranges storing the minimum and band width that GetColor then reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.MapControl;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    [ReportDataType(typeof(TopSalesByCustomerData))]
    [ClassTranslation(35294)]
    public class TopSalesByCustomerReport : ReportBase, IMapQualifier
    {
        /// <summary>
        /// Starts as an empty list and is replaced by Refresh or SetValues; Ranges and GetColor
        /// check its count before using min and step.
        /// </summary>
        private List<TopSalesByCustomerData> _values = new List<TopSalesByCustomerData>();
        private ReportParameterList<int> _entityType;
        private ObservableCollection<Framework.Column> _columns;
        private ReportParameter<Date> _initialDate;

        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _taxes;
        /// <summary>
        /// Set only by taxesTypeSelectionChanged and read by GetQuery to choose between gross and
        /// net amount columns; it starts false, matching the default tax choice 0.
        /// </summary>
        private bool _withTaxes;
        private ReportParameterList<int> _totals;
        private ReportParameterGroup _viewBy;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;

        private const int terminalFilterType_General = 1;
        private const int terminalFilterType_ByTerminal = 2;
        private const int terminalFilterType_AllTerminals = 3;
        /// <summary>
        /// Eight colours indexed 0 to 7 by GetColor, with index 0 for the lowest sales band and 7
        /// for the highest.
        /// </summary>
        private readonly List<Color> _colors = new List<Color> { Color.DarkRed, Color.Red, Color.DarkOrange, Color.Orange, Color.Yellow,
                                                              Color.DarkGreen, Color.Green, Color.LightGreen };
        /// <summary>
        /// The width of one colour band; it and min stay zero until the Ranges getter has run with
        /// data, and GetColor relies on the values that getter last stored.
        /// </summary>
        private decimal step;
        private decimal min;

        public TopSalesByCustomerReport()
        {
            _columns = Utils.Extensions.GetColumns(typeof(TopSalesByCustomerData));
            SetupParams();
        }

        /// <summary>
        /// Each entry pairs the terminal id with a caption of the id followed by the description in
        /// brackets, so id 3 with description "Till" gives "3 [Till]".
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            var list = new List<KeyValuePair<int, string>>();
            foreach (var terminal in Utils.GlobalVars.GlobalListTerminals)
            {
                list.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id + " [" + terminal.Description + "]"));
            }
            return list;
        }

        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            var list = new List<KeyValuePair<int, string>>();
            for (int i = 1; i <= 12; i++)
            {
                // Keys 1 to 12 are the calendar month numbers, so the selected value can be passed
                // straight to the Date constructor and DaysInMonth; index i - 1 picks the matching
                // name from the zero-based MonthNames array.
                list.Add(new KeyValuePair<int, string>(i, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[i - 1] ?? ""));
            }
            return list;
        }

        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            var list = new List<KeyValuePair<int, string>>();
            // The loop is inclusive, so it yields years + 1 entries starting with the current
            // year; the call with 10 lists the current year and the ten before it.
            for (int i = 0; i <= years; i++)
            {
                list.Add(new KeyValuePair<int, string>((DateTime.Now.Year - i), (DateTime.Now.Year - i) + ""));
            }
            return list;
        }

        private void SetupParams()
        {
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
                },
                ShowOnWidget = true
            };
            _taxes.SelectionChanged += taxesTypeSelectionChanged;

            // Mode 1 reports a single month, 2 a whole year, and any other value (3 here) lets the
            // user pick explicit start and end dates.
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
                },
                ShowOnWidget = true
            };
            _totals.SelectionChanged += totalsTypeSelectionChanged;

            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = Language.Translate(32983),
                Caption = Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false,
                ShowOnWidget = true
            };
            _monthlyTotals.SelectionChanged += monthlyTotalsTypeSelectionChanged;

            // Holds a year number from the last-eleven-years list, defaulting to the current year,
            // and is used as the year part of every derived date range.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10),
                ShowOnWidget = true
            };
            _anualTotals.SelectionChanged += anualTotalsTypeSelectionChanged;

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32988))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    _taxes,
                    _totals
                }
            });



            // Both date parameters start hidden with the current year's 1 January and 31 December,
            // but the handler call at the end of this method overwrites them before the first
            // refresh.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                IsVisible = false,
                Dynamic = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(4)
                {
                    _initialDate,
                    _finalDate,
                    _anualTotals,
                    _monthlyTotals
                }
            });

            // Type id 1 is dropped and type id 0 is listed under key 1, because key 0 is taken by
            // the catch-all entry inserted next; GetQuery reverses this, joining on EntityTypeId =
            // 0 when the selected key is 1.
            var entityTypes = new RalnoRa.Data.EntityTypesProvider().GetAll().Where(x => x.Id != 1)
                .Select(x => new KeyValuePair<int, string>(x.Id == 0 ? 1 : x.Id, x.Description)).ToList();

            entityTypes.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33093)));

            _entityType = new ReportParameterList<int>
            {
                Name = "Entity",
                Description = "",
                Caption = Language.Translate(33023),
                ParamHolder = "@entityType",
                Value = 0,
                Dynamic = false,
                ValueList = entityTypes,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33024))
            {
                Parameters = new List<ReportParameter>(1)
                {
                    _entityType,
                }
            });

            // Called directly with null arguments, which the handler ignores, to derive the
            // initial range from the defaults: mode 1 gives the current month, so a current month
            // of March yields the 1st to the 31st of March.
            anualTotalsTypeSelectionChanged(null, null);
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Tax choice 1 selects the gross columns in GetQuery, and 0 selects the net ones.
            _withTaxes = _taxes.Value == 1;
        }

        private void totalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // In month mode the year and month pickers are shown and the range spans that whole
            // month, using DaysInMonth for the last day, so February of a leap year ends on day
            // 29.
            if (_totals.Value == 1)
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;
                _initialDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value,
                    RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2)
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
                // The free-range mode shows the date pickers and resets them to the whole current
                // year, discarding any year or month chosen before.
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;
                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        private void monthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Recomputes the range as the whole chosen month of the chosen year, without checking
            // the totals mode.
            _initialDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value, RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        private void anualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            // Month mode rebuilds the range for the selected month in the new year; any other
            // mode, including the free-range mode, gets the whole selected year.
            if (_totals.Value == 1)
            {
                _initialDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new RalnoRa.Framework.Date(_anualTotals.Value, _monthlyTotals.Value,
                    RalnoRa.Framework.Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else
            {
                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
        }

        public override string Name
        {
            get { return Language.Translate(35294); }
        }

        public override System.Collections.IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(TopSalesByCustomerData); }
        }

        public override ObservableCollection<Framework.Column> Columns
        {
            get { return _columns; }
        }

        public override void Refresh()
        {
            // The dates must be written as yyyy-MM-dd into ParamValue before ExecuteQuery runs,
            // since the WHERE clause passes those placeholders to DATE() for comparison.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            DataTable dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            // A null table leaves the previous values in place, but ReportRefreshed is still
            // raised below.
            if (dataTable != null)
            {
                _values = GetValuesFromDataTable(dataTable).Cast<TopSalesByCustomerData>().ToList();
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);

        }

        public override void SetValues(System.Collections.IList values)
        {
            // The cast throws InvalidCastException unless the list passed in is a
            // List<TopSalesByCustomerData>.
            _values = (List<TopSalesByCustomerData>)values;
        }

        public override ReportQuery GetQuery()
        {
            // With taxes, unit cost is grossed up by TaxValue, so a cost price of 10 at 23 gives
            // 12.3.
            var totalAmountField = _withTaxes ? " TotalAmount " : " TotalNetAmount ";
            var unitCostField = _withTaxes ? " LastCostPrice * (1 + TaxValue / 100) " : " LastCostPrice ";
            // The price undoes the payment discount, so an amount of 90 with a 10 percent discount
            // gives 90 / 0.9 = 100, rounded to two decimals.
            var unitPriceField = _withTaxes ? " Round(TotalAmount / (1 - (PaymentDivisionDiscount / 100)), 2) " : " Round(TotalNetAmount / (1 - (PaymentDivisionDiscount / 100)), 2) ";

            var entityClause = string.Empty;
            // Entity key 0 adds no join and so covers every entity; any other key restricts the
            // rows to entities of that type.
            if (_entityType.Value != 0)
            {
                if (_entityType.Value == 1)
                {
                    entityClause = "Inner join EntitiesTypes ON documentsbodys.EntityKeyId = EntitiesTypes.EntityKeyId and EntitiesTypes.EntityTypeId = 0";
                }
                else
                {
                    entityClause = "Inner join EntitiesTypes ON documentsbodys.EntityKeyId = EntitiesTypes.EntityKeyId and EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder;
                }
            }

            // CashierFlow 1 adds a row to each sum and 2 subtracts it. The WHERE_CLAUSE marker
            // sits between the joins and Group By, and rows come sorted by TotalSales from highest
            // to lowest. GetValuesFromDataTable reads the seven selected columns by position, so
            // their order here must not change.
            var query = new ReportQuery
            {
                Sql = $@"select documentsbodys.EntityKeyId, 
                               entities.Name AS EntityName, 
                               entities.Salesman AS EntitySalesman, 
                               entities.PostalCode AS EntityPostalCode, 
                               sum(case
                                       when xconfigdocumentstypes.CashierFlow = 1 then {totalAmountField}
                                       when xconfigdocumentstypes.CashierFlow = 2 then -1 * {totalAmountField}
                                       else 0.000
                                   end) as TotalSales,
                               sum(case
                                       when xconfigdocumentstypes.CashierFlow = 1 then {unitCostField} * Quantity
                                       when xconfigdocumentstypes.CashierFlow = 2 then {unitCostField} * -Quantity
                                       else 0.000
                                   end) as TotalCost,
                               sum(case
                                       when xconfigdocumentstypes.CashierFlow = 1 then {unitPriceField}-({unitCostField} * Quantity)
                                       when xconfigdocumentstypes.CashierFlow = 2 then -1 * ({unitPriceField}-({unitCostField} * Quantity))
                                       else 0.000
                                   end) as ProfitValue
                      from documentsbodys
                        Inner Join
                            entities ON documentsbodys.EntityKeyId = entities.KeyId {entityClause}
                    	left join 
                            xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId {ReportQuery.WHERE_CLAUSE} 
                      Group By documentsbodys.EntityKeyId, EntityName, EntitySalesman, EntityPostalCode 
                      Order By TotalSales Desc",
                WhereClause = @"WHERE xconfigdocumentstypes.DocumentType = 0 
                                AND xconfigdocumentstypes.CashierFlow <> 0
                                AND DATE( CloseDate ) >= DATE(" + _initialDate.ParamHolder + @") 
                                AND DATE( CloseDate ) <= DATE(" + _finalDate.ParamHolder + ")",
                DataTableName = "TopSalesByCustomerData"
            };
            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Columns are read by index in the SELECT order, and a null cell leaves that property
            // at its default. Text columns are cast directly and must be strings, while numbers go
            // through Convert so any numeric database type is accepted.
            var values = new List<TopSalesByCustomerData>(dataTable.Rows.Count);
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];

                    var row = new TopSalesByCustomerData();

                    if (!dataRow.IsNull(0)) row.EntityKeyId = (string)dataRow[0];
                    if (!dataRow.IsNull(1)) row.CustomerName = (string)dataRow[1];
                    if (!dataRow.IsNull(2)) row.SalesmanId = Convert.ToInt32(dataRow[2]);
                    if (!dataRow.IsNull(3)) row.PostalCode = (string)dataRow[3];
                    if (!dataRow.IsNull(4)) row.TotalSales = Convert.ToDecimal(dataRow[4]);
                    if (!dataRow.IsNull(5)) row.TotalCost = Convert.ToDecimal(dataRow[5]);
                    if (!dataRow.IsNull(6)) row.TotalProfit = Convert.ToDecimal(dataRow[6]);
                    // The Entity object is attached only when the key is non-blank and found in
                    // the global entity dictionary; otherwise it stays unset and the row is still
                    // added.
                    if (!String.IsNullOrWhiteSpace(row.EntityKeyId))
                    {
                        if (Utils.GlobalVars.GlobalDictionaryEntities.ContainsKey(row.EntityKeyId))
                            row.Entity = Utils.GlobalVars.GlobalDictionaryEntities[row.EntityKeyId];
                    }

                    values.Add(row);
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so a bad cast in any row
                // aborts the whole mapping.
                throw;
            }

            return values;
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override string ReportGuid
        {
            get { return "670A59AC-28DA-4281-9625-113E4BDCBBDB"; }
        }

        #region IMapQualifier Members

        double IMapQualifier.Width
        {
            get { return 500; }
        }

        string IMapQualifier.Header
        {
            get { return Language.Translate(43263); }
        }

        string IMapQualifier.Format
        {
            // The legend and tooltip values use the global currency mask.
            get { return Utils.GlobalVars.GlobalCurrency.MaskCurrency(false, true); }
        }

        string IMapQualifier.Description
        {
            get { return string.Empty; }
        }

        string IMapQualifier.ToolTipContentTemplateKey
        {
            get { return "Entity_ToolTipTemplate"; }
        }

        bool IMapQualifier.UseLegendCaption
        {
            get { return false; }
        }

        MapQualifierType IMapQualifier.Type
        {
            get { return MapQualifierType.Scale; }
        }

        string IMapQualifier.QualifierField
        {
            // Names the TotalSales values that GetColor receives as its qualifier; GetColor
            // unboxes that argument as decimal, so another type would throw.
            get { return "TotalSales"; }
        }

        string IMapQualifier.ToolTipDataField
        {
            get { return "Entity"; }
        }

        IEnumerable<Color> IMapQualifier.Colors
        {
            get
            {
                return _colors;
            }
        }

        IEnumerable<double> IMapQualifier.Ranges
        {
            get
            {
                // With data, the minimum and maximum sales are rounded to the currency's decimal
                // places and split into eight equal steps, giving eight lower bounds: min 100 and
                // max 900 give step 100 and bounds 100 through 800, with the maximum itself not
                // listed. With no data, it returns an empty list and leaves min and step
                // unchanged.
                if (_values != null && _values.Count > 0)
                {
                    int numberOfColors = 8;
                    var decimalPlaces = Utils.GlobalVars.GlobalCurrency.DecimalPlaces;
                    List<double> ranges = new List<double>();
                    // The minimum and step are kept in fields because GetColor must place values
                    // on the same bands this getter produced.
                    min = Math.Round(_values.Min(x => x.TotalSales), decimalPlaces, MidpointRounding.AwayFromZero);
                    decimal max = Math.Round(_values.Max(x => x.TotalSales), decimalPlaces, MidpointRounding.AwayFromZero);
                    step = Math.Round((max - min) / numberOfColors, decimalPlaces, MidpointRounding.AwayFromZero);

                    decimal temp = min;
                    ranges.Add(Convert.ToDouble(min));
                    for (int i = 0; i < numberOfColors - 1; i++)
                    {
                        temp += step;
                        ranges.Add(Convert.ToDouble(temp));
                    }

                    return ranges;
                }
                return new List<double>();
            }
        }

        Color IMapQualifier.GetColor(object qualifier)
        {
            if (_values != null && _values.Count > 0)
            {
                // The band index is the floor of (value - min) / step, so with min 100 and step
                // 100 a value of 450 gives 3 and the colour Orange. Indexes of 8 or more clamp to
                // the last colour, and those of 0 or less to the first.
                double value = Convert.ToDouble((decimal)qualifier);
                double minDouble = Convert.ToDouble(min);
                double stepDouble = Convert.ToDouble(step);
                double count = Math.Floor((value - minDouble) / stepDouble);
                if (count >= 8)
                {
                    return _colors[7];
                }
                else if (count <= 0 || double.IsNaN(count))
                {
                    return _colors[0];
                }
                else
                {
                    return _colors[(int)count];
                }
            }
            // With no loaded values every customer is drawn in blue.
            return Color.Blue;
        }

        // UseLegendCaption is false, so the legend shows the range values and this caption is empty.
        string IMapQualifier.GetLegendCaption(double legendValue)
        {
            return string.Empty;
        }

        #endregion
    }
}
