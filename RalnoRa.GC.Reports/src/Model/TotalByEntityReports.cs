/*
 * Builds the sales and purchase "total by entity" reports. A shared generic base sets up the
 * filter parameters, builds one grouped SQL query and turns its result rows into typed records.
 * The constructor creates the parameters first. Their selection handlers keep a hidden
 * initial/final date pair in step with the chosen period mode, year and month. The constructor
 * then picks the document type, title and columns. Refresh sends GetQuery's SQL with
 * ParameterGroups to ReportDataProvider and maps the returned table through GetValuesFromDataTable
 * into _values. The sales report also implements IMapQualifier, where GetColor relies on the min
 * and step that the Ranges getter last stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Generic base for both reports; T is the record created for each result row, and the
    /// constructor argument decides whether rows are summed as purchases or as sales.
    /// </summary>
    public abstract class TotalByEntity<T> : ReportBase
        where T : TotalByEntityData, new()
    {
        /// <summary>
        /// Grid columns chosen by the constructor; each name matches a property of the row record,
        /// and the sales set adds postal code, cost and profit.
        /// </summary>
        ObservableCollection<Column> _columns;
        /// <summary>
        /// Current report rows; starts empty, and Refresh or SetValues replace the whole list
        /// rather than editing it.
        /// </summary>
        public List<T> _values = new List<T>();

        /// <summary>
        /// Translated report title, set by the constructor and returned by Name.
        /// </summary>
        string _name = string.Empty;
        /// <summary>
        /// SetupParams runs before the branch below, so its handlers and the closing date sync run
        /// while _docType still holds its default; none of them read it. Any base type other than
        /// EntityPurchase is treated as sales.
        /// </summary>
        public TotalByEntity(Utils.EntityBaseType baseType)
        {
            SetupParams(baseType);

            if (baseType == Utils.EntityBaseType.EntityPurchase)
            {
                // Purchases get four columns, with Total as the only amount column.
                _docType = EDocumentType.Purchase;
                _name = RalnoRa.Utils.Localization.Language.Translate(46502);
                _columns = new ObservableCollection<Column>
                {                    
                    new Column("EntityKeyId", RalnoRa.Utils.Localization.Language.Translate(35295), false)
                    {
                        Width = 150
                    },
                    new Column("Name", RalnoRa.Utils.Localization.Language.Translate(35296), false)
                    {
                        Width = 150
                    },
                    new Column("SalesmanId", RalnoRa.Utils.Localization.Language.Translate(35297), false)
                    {
                        Width = 150
                    },
                    new Column("Total", RalnoRa.Utils.Localization.Language.Translate(35132), true, new RalnoRa.Utils.AmountCellTemplateAttribute(2))
                    {
                        Width = 150
                    }
                };
            }
            else
            {
                // Sales get seven columns; TotalCost and TotalProfit are filled only for
                // TotalSalesByEntityData rows.
                _docType = EDocumentType.Sale;
                _name = RalnoRa.Utils.Localization.Language.Translate(46503);
                _columns = new ObservableCollection<Column>
                {
                    new Column("EntityKeyId", RalnoRa.Utils.Localization.Language.Translate(35295), false)
                    {
                        Width = 150
                    },
                    new Column("Name", RalnoRa.Utils.Localization.Language.Translate(35296), false)
                    {
                        Width = 150
                    },
                    new Column("SalesmanId", RalnoRa.Utils.Localization.Language.Translate(35297), false)
                    {
                        Width = 150
                    },
                    new Column("PostalCode", RalnoRa.Utils.Localization.Language.Translate(35298), false)
                    {
                        Width = 150
                    },
                    new Column("Total", RalnoRa.Utils.Localization.Language.Translate(35132), true, new RalnoRa.Utils.AmountCellTemplateAttribute(2))
                    {
                        Width = 150
                    },
                    new Column("TotalCost", RalnoRa.Utils.Localization.Language.Translate(35300), true, new RalnoRa.Utils.AmountCellTemplateAttribute(2))
                    {
                        Width = 150
                    },
                    new Column("TotalProfit", RalnoRa.Utils.Localization.Language.Translate(35301), true, new RalnoRa.Utils.AmountCellTemplateAttribute(2))
                    {
                        Width = 150
                    },
                };
            }
        }

        /// <summary>
        /// Pairs each terminal id with a caption of the form "id [description]", in the order of
        /// the global terminal list; e.g. terminal 3 described as Bar gives "3 [Bar]".
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> lstTerminals = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminal in Utils.GlobalVars.GlobalListTerminals)
            {
                lstTerminals.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id + " [" + terminal.Description + "]"));
            }

            return lstTerminals;
        }

        /// <summary>
        /// Keys run from 1 to 12 while the culture's MonthNames array is read at indexes 0 to 11;
        /// that array holds a thirteenth entry, which the loop leaves out.
        /// </summary>
        public List<KeyValuePair<int, string>> populateMonthNames()
        {
            List<KeyValuePair<int, string>> lstMonthNames = new List<KeyValuePair<int, string>>();

            for (int month = 0; month <= 11; month++)
            {
                lstMonthNames.Add(new KeyValuePair<int, string>(month + 1, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames[month]));
            }

            return lstMonthNames;
        }

        /// <summary>
        /// Returns years + 1 entries from the current year downwards, key and caption holding the
        /// same number; with 10 it lists the current year and the ten before it, newest first.
        /// </summary>
        public List<KeyValuePair<int, string>> populateLastXYears(int years)
        {
            List<KeyValuePair<int, string>> lstLastXYears = new List<KeyValuePair<int, string>>();

            for (int year = 0; year <= years; year++)
            {
                lstLastXYears.Add(new KeyValuePair<int, string>(DateTime.Now.Year - year, (DateTime.Now.Year - year).ToString()));
            }

            return lstLastXYears;
        }

        /// <summary>
        /// Builds the parameters in three groups and wires their handlers. The final handler call
        /// must come after _totals, _anualTotals and _monthlyTotals all exist, since it reads all
        /// three.
        /// </summary>
        void SetupParams(Utils.EntityBaseType baseType)
        {
            // Tax choice: 1 includes tax, and 0, the default, excludes it; this default matches
            // _withTaxes starting false, so the first query uses the tax-excluded total.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = RalnoRa.Utils.Localization.Language.Translate(32978),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, RalnoRa.Utils.Localization.Language.Translate(32986)),
                    new KeyValuePair<int, string>(0, RalnoRa.Utils.Localization.Language.Translate(32987))
                },
                ShowOnWidget = true
            };
            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            // Period mode: 1 is monthly (the default), 2 is annual and 3 is a free interval; its
            // handler shows the matching pickers and rewrites the date range.
            _totals = new ReportParameterList<int>
            {
                Name = "Totais",
                Description = "",
                Caption = RalnoRa.Utils.Localization.Language.Translate(32979),
                ParamHolder = "@totals",
                Value = 1,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>
                {
                    new KeyValuePair<int, string>(1, RalnoRa.Utils.Localization.Language.Translate(32980)),
                    new KeyValuePair<int, string>(2, RalnoRa.Utils.Localization.Language.Translate(32981)),
                    new KeyValuePair<int, string>(3, RalnoRa.Utils.Localization.Language.Translate(32982))
                },
                ShowOnWidget = true
            };
            _totals.SelectionChanged += TotalsTypeSelectionChanged;

            // Month picker keyed 1 to 12, starting at the current month; its handler rebuilds the
            // range as that whole month of the selected year.
            _monthlyTotals = new ReportParameterList<int>
            {
                Name = "Month",
                Description = RalnoRa.Utils.Localization.Language.Translate(32983),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32984),
                ParamHolder = "@month",
                ValueList = populateMonthNames(),
                Value = DateTime.Today.Month,
                Dynamic = false,
                ShowOnWidget = true
            };
            _monthlyTotals.SelectionChanged += MonthlyTotalsTypeSelectionChanged;

            // Year picker covering the current year and the ten before it; the SQL refers only to
            // the date parameters, so the chosen year reaches the query through them.
            _anualTotals = new ReportParameterList<int>
            {
                Name = "AnualTotals",
                Description = "",
                Caption = RalnoRa.Utils.Localization.Language.Translate(32985),
                ParamHolder = "@monthlytotals",
                Value = DateTime.Now.Year,
                Dynamic = false,
                ValueList = populateLastXYears(10),
                ShowOnWidget = true
            };
            _anualTotals.SelectionChanged += AnualTotalsTypeSelectionChanged;

            // The groups are handed as a whole to ExecuteQuery in Refresh, together with the SQL
            // that names their ParamHolder values.
            ParameterGroups.Add(
                new ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(32988))
                {
                    Parameters = new List<ReportParameter>
                                {
                                    _taxes,
                                    _totals
                                }
                });

            // Hidden by default because monthly mode is the default; the Jan 1 and Dec 31 values
            // are overwritten by the sync call at the end of SetupParams.
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32989),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32970),
                Value = new Date(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                IsVisible = false,
                ShowOnWidget = true
            };

            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = RalnoRa.Utils.Localization.Language.Translate(32990),
                Caption = RalnoRa.Utils.Localization.Language.Translate(32971),
                Value = new Date(DateTime.Now.Year, 12, 31),
                ParamHolder = "@finalDate",
                Dynamic = false,
                IsVisible = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(
                new ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(32972))
                {
                    Parameters = new List<ReportParameter>
                                {
                                    _initialDate,
                                    _finalDate,
                                    _anualTotals,
                                    _monthlyTotals
                                }
                });

            // Keeps only the entity type whose Id equals the base type's numeric value, so the
            // list holds at most that one entry plus the 0 entry inserted next.
            List<KeyValuePair<int, string>> entityTypes =
                  (from x in new EntityTypesProvider().GetAll().Where(x => x.Id == (int)baseType)
                   select new KeyValuePair<int, string>(x.Id = x.Id, x.Description)).ToList();

            // Key 0 goes first and is the default; for purchases, GetQuery drops the entity type
            // join when 0 is selected.
            entityTypes.Insert(0, new KeyValuePair<int, string>(0, RalnoRa.Utils.Localization.Language.Translate(33093)));

            _entityType = new ReportParameterList<int>
            {
                Name = "Entity",
                Description = "",
                Caption = RalnoRa.Utils.Localization.Language.Translate(33023),
                ParamHolder = "@entityType",
                Value = 0,
                Dynamic = false,
                ValueList = entityTypes,
                ShowOnWidget = true
            };

            ParameterGroups.Add(
                new ReportParameterGroup(RalnoRa.Utils.Localization.Language.Translate(33024))
                {
                    Parameters = new List<ReportParameter>
                                {
                                    _entityType
                                }
                });

            // Aligns the hidden dates with the defaults before any user change: with mode 1 and
            // the current month and year, the range becomes that month's first to last day.
            AnualTotalsTypeSelectionChanged(null, null);
        }

        /// <summary>
        /// Only stores the flag; GetQuery reads it when it next builds the SQL, so a change takes
        /// effect on the next Refresh.
        /// </summary>
        void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// Each branch sets visibility and overwrites both dates, so switching to interval mode
        /// discards any month or year range and restarts at the full current year.
        /// </summary>
        void TotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if (_totals.Value == 1) // mensal
            {
                _monthlyTotals.IsVisible = true;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                // DaysInMonth gives the last day of the month, e.g. month 2 of a leap year ends on
                // day 29 and month 4 ends on day 30.
                _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
                _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
            }
            else if (_totals.Value == 2) // anual
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = true;
                _initialDate.IsVisible = false;
                _finalDate.IsVisible = false;

                _initialDate.Value = new DateTime(_anualTotals.Value, 1, 1);
                _finalDate.Value = new DateTime(_anualTotals.Value, 12, 31);
            }
            else // intervalo
            {
                _monthlyTotals.IsVisible = false;
                _anualTotals.IsVisible = false;
                _initialDate.IsVisible = true;
                _finalDate.IsVisible = true;

                _initialDate.Value = new DateTime(DateTime.Now.Year, 1, 1);
                _finalDate.Value = new DateTime(DateTime.Now.Year, 12, 31);
            }
        }

        /// <summary>
        /// Runs on any month change and rebuilds the range as the selected month of the selected
        /// year, without checking the period mode.
        /// </summary>
        void MonthlyTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            _initialDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, 1);
            _finalDate.Value = new Date(_anualTotals.Value, _monthlyTotals.Value, Date.DaysInMonth(_anualTotals.Value, _monthlyTotals.Value));
        }

        /// <summary>
        /// Mode 1 keeps the month range; every other mode, interval included, gets the whole
        /// selected year.
        /// </summary>
        void AnualTotalsTypeSelectionChanged(object sender, EventArgs e)
        {
            if(_totals.Value == 1)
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

        public override string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Returns the current list object; Refresh and SetValues swap it out, so callers holding
        /// an older reference keep the older rows.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(T);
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
        /// Runs the query with every parameter group; a null table keeps the previous rows, yet
        /// ReportRefreshed is still raised.
        /// </summary>
        public override void Refresh()
        {
            DataTable baseDataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (baseDataTable != null)
            {
                // The cast succeeds because GetValuesFromDataTable builds a List<T>.
                _values = GetValuesFromDataTable(baseDataTable) as List<T>;
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the SQL text afresh on each call, so the tax choice, document type and entity
        /// type selection apply at query time; the date and entity type values are referenced by
        /// their ParamHolder names rather than written into the text.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var valueMultiplier = string.Empty;
            // Restricts rows to entities linked to the selected entity type; for sales this join
            // is kept for every selection.
            var joinType = " inner join EntitiesTypes on EntitiesTypes.EntityKeyId = documentsbodys.EntityKeyId and EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder;

            if (_docType == EDocumentType.Purchase)
            {
                // A leading minus flips the sign of the total and gross profit expressions for
                // purchases; the cost expression is not negated.
                valueMultiplier = "-";

                // For purchases, key 0 covers all entities, so the join is dropped.
                if (_entityType.Value == 0)
                {
                    joinType = "";
                }
            }

            // Net amount plus the share of TotalIncome given by PaymentDivisionDiscount, rounded to
            // the currency's decimal places. For example, 100 income at 10% adds round(10, 2) = 10,
            // all times CurrencyRate. The same expression is the Total whenever tax is excluded.
            int decimalPlaces = Utils.GlobalVars.GlobalCurrency.DecimalPlaces;
            string grossProfit = " " + valueMultiplier + @"(documentsbodys.CurrencyRate * (documentsbodys.TotalNetAmount + round(documentsbodys.TotalIncome * documentsbodys.PaymentDivisionDiscount / 100, " + decimalPlaces + "))) ";
            // With tax included, the same formula uses TotalAmount and applies the discount share
            // to Total instead of TotalIncome.
            string total = _withTaxes ? " " + valueMultiplier + "(documentsbodys.CurrencyRate * (documentsbodys.TotalAmount + round(documentsbodys.Total * documentsbodys.PaymentDivisionDiscount / 100, " + decimalPlaces + "))) " : grossProfit;
            // A settings flag chooses average or last cost price; either one is scaled by
            // CurrencyRate and later multiplied by Quantity.
            string costPrice = FlagSettingsManager.HasFlag(AdvancedFlags.UseAverageCostPrice) ? "documentsbodys.CurrencyRate * documentsbodys.AverageCostPrice" : "documentsbodys.CurrencyRate * documentsbodys.LastCostPrice";
            // Output column order is EntityKeyId, name, salesman, postal code, Total, TotalCost
            // and ProfitValue, and GetValuesFromDataTable reads them by those positions, so
            // reorder both together. Cashier flow 1 adds a line, 2 subtracts it, and each line's
            // total is rounded to 2 places. Cost and profit count only lines passing the
            // ItemType/ParentGuid test, and profit always uses the tax-excluded amount minus cost.
            // Rows are grouped per entity and sorted by Total, largest first.
            var query = new ReportQuery
            {
                Sql = @"select
                            documentsbodys.EntityKeyId as EntityKeyId,
					    	entities.Name as EntityName,
					    	entities.Salesman as EntitySalesman,
					    	entities.PostalCode as EntityPostalCode,
					    	sum(case
					    		when xconfigdocumentstypes.CashierFlow = 1 then round(" + total + @", 2)
					    		when xconfigdocumentstypes.CashierFlow = 2 then - round(" + total + @", 2)
					    		else 0
					    	end) as Total,

                               sum(case
                                       when xconfigdocumentstypes.CashierFlow = 1 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPrice + @" * Quantity
                                       when xconfigdocumentstypes.CashierFlow = 2 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + costPrice + @" * -Quantity
                                       else 0.000
                                   end) as TotalCost,

                               sum(case
                                       when xconfigdocumentstypes.CashierFlow = 1 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then " + grossProfit + "-(" + costPrice + @" * Quantity)
                                       when xconfigdocumentstypes.CashierFlow = 2 and (documentsbodys.ItemType = 15 || documentsbodys.ParentGuid = '00000000-0000-0000-0000-000000000000') then -1 * (" + grossProfit + "-(" + costPrice + @" * Quantity))
                                       else 0.000
                                   end) as ProfitValue
                        from 
                        	documentsbodys
					    		inner join
					    	xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
					    		left join
					    	entities on entities.KeyId = documentsbodys.EntityKeyId " + joinType + ReportQuery.WHERE_CLAUSE + @"

                        group by documentsbodys.EntityKeyId, entities.Name, entities.Salesman, entities.PostalCode
					    order By Total desc",
                WhereClause = "where " +
                " xconfigdocumentstypes.DocumentType = " + (int)_docType + " and " +
                "xconfigdocumentstypes.Cashierflow <> 0 " +
                " and documentsbodys.CloseDate >= date(" + _initialDate.ParamHolder + ")" +
                " and date(documentsbodys.CloseDate) <= date(" + _finalDate.ParamHolder + ") ",
                DataTableName = "TopSalesByCustomerData"
            };

            // The WHERE text limits rows to this report's document type, a non-zero cashier flow
            // and the close date range; the end bound compares only the date part, so the whole
            // final day counts.
            return query;
        }

        /// <summary>
        /// Reads by column index, not by name. Any failure stops reading and is passed on to the
        /// caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {

            // Pre-sized to the row count; where a column is null, the record keeps its default
            // value for that field.
            var values = new List<T>(dataTable.Rows.Count);

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    var dataRow = dataTable.Rows[i];
                    var r = new T();

                    // Non-null only when the new record is a TotalSalesByEntityData; this is what
                    // enables reading the postal code, cost and profit columns below.
                    var result = r as TotalSalesByEntityData;

                    if (!dataRow.IsNull(0))
                    {
                        // The string cast needs a string value in the column; any other type
                        // throws.
                        r.EntityKeyId = (string)dataRow[0];
                    }

                    if (!dataRow.IsNull(1))
                    {
                        r.Name = (string)dataRow[1];
                    }

                    if (!dataRow.IsNull(2))
                    {
                        r.SalesmanId = Convert.ToInt32(dataRow[2]);
                    }

                    // Index 4 is Total; index 3 is skipped here because only sales records hold a
                    // postal code.
                    if (!dataRow.IsNull(4))
                    {
                        r.Total = Convert.ToDecimal(dataRow[4]);
                    }

                    if (result != null)
                    {
                        if (!dataRow.IsNull(3))
                        {
                            result.PostalCode = (string)dataRow[3];
                        }

                        if (!dataRow.IsNull(5))
                        {
                            result.TotalCost = Convert.ToDecimal(dataRow[5]);
                        }

                        if (!dataRow.IsNull(6))
                        {
                            result.TotalProfit = Convert.ToDecimal(dataRow[6]);
                        }
                    }

                    values.Add(r);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return values;
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// A list that is not a List&lt;T&gt; leaves _values null, which the map's Ranges getter
        /// checks for.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = values as List<T>;
        }

        /// <summary>
        /// Set by the constructor to Purchase or Sale; GetQuery uses it for the document type
        /// filter and the sign of the amounts.
        /// </summary>
        EDocumentType _docType;
        private ReportParameterList<int> _entityType;
        private ReportParameterList<int> _taxes;
        private ReportParameterList<int> _totals;
        private ReportParameterList<int> _anualTotals;
        private ReportParameterList<int> _monthlyTotals;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// True when the tax parameter is 1; selects the tax-including Total expression in
        /// GetQuery.
        /// </summary>
        private bool _withTaxes;
    }

    /// <summary>
    /// Sales variant; besides the grid, it supplies map colours by entity total through
    /// IMapQualifier.
    /// </summary>
    [Utils.ClassTranslation(46503)]
    [Utils.ReportDataType(typeof(TotalSalesByEntityData))]
    public class TotalSalesByEntityReport : TotalByEntity<TotalSalesByEntityData>, MapControl.IMapQualifier
    {
        public TotalSalesByEntityReport() : base(Utils.EntityBaseType.EntitySales)
        { }

        /// <summary>
        /// Fixed identifier for this report type, distinct from the purchase report's.
        /// </summary>
        public override string ReportGuid
        {
            get { return "670A59AC-28DA-4281-9625-113E4BDCBBDB"; }
        }

        /// <summary>
        /// Lowest rounded total and band width, both written by the Ranges getter and read by
        /// GetColor; until Ranges runs, both are zero.
        /// </summary>
        decimal step;
        decimal min;

        #region IMapQualifier Members
        double MapControl.IMapQualifier.Width
        {
            get
            {
                return 500;
            }
        }

        string MapControl.IMapQualifier.Header
        {
            get { return RalnoRa.Utils.Localization.Language.Translate(43263); }
        }

        string MapControl.IMapQualifier.Format
        {
            get
            {
                return Utils.GlobalVars.GlobalCurrency.MaskCurrency(false, true);
            }
        }

        string MapControl.IMapQualifier.Description
        {
            get { return string.Empty; }
        }

        string MapControl.IMapQualifier.ToolTipContentTemplateKey
        {
            get { return "Entity_ToolTipTemplate"; }
        }

        bool MapControl.IMapQualifier.UseLegendCaption
        {
            get { return false; }
        }

        MapControl.MapQualifierType MapControl.IMapQualifier.Type
        {
            get { return MapControl.MapQualifierType.Scale; }
        }

        /// <summary>
        /// GetColor casts its argument to decimal, so it expects a boxed decimal such as this Total
        /// value.
        /// </summary>
        string MapControl.IMapQualifier.QualifierField
        {
            get { return "Total"; }
        }

        string MapControl.IMapQualifier.ToolTipDataField
        {
            get { return "Entity"; }
        }

        /// <summary>
        /// Eight colours from dark red for the lowest band to light green for the highest; the
        /// count matches the eight ranges and GetColor's upper limit.
        /// </summary>
        List<Color> _colors = new List<Color>
        {
            Color.DarkRed,
            Color.Red,
            Color.DarkOrange,
            Color.Orange,
            Color.Yellow,
            Color.DarkGreen,
            Color.Green,
            Color.LightGreen
        };

        IEnumerable<Color> MapControl.IMapQualifier.Colors
        {
            get
            {
                return _colors;
            }
        }

        /// <summary>
        /// Eight thresholds start at the lowest total and rise in equal rounded steps. Example with
        /// 2 decimal places and totals from 0 to 800: the step is 100 and the ranges are 0, 100, up
        /// to 700. Equal totals give a step of 0 and eight identical thresholds.
        /// </summary>
        IEnumerable<double> MapControl.IMapQualifier.Ranges
        {
            get
            {
                if (_values != null && _values.Count > 0)
                {
                    // Numero de range devem ser fixos para não ter colisões com os outros mapQualifiers
                    int rangeCount = 8;
                    int displayRounding = Utils.GlobalVars.GlobalCurrency.DecimalPlaces;

                    var ranges = new List<double>();

                    min = Math.Round(_values.Min(x => x.Total), displayRounding, MidpointRounding.AwayFromZero);
                    decimal max = Math.Round(_values.Max(x => x.Total), displayRounding, MidpointRounding.AwayFromZero);

                    // Rounding the step can move the last band's end away from the true maximum;
                    // e.g. a spread of 1 over 8 bands with 2 decimals gives a step of 0.13, so
                    // seven steps reach 0.91.
                    step = Math.Round((max - min) / rangeCount, displayRounding, MidpointRounding.AwayFromZero);
                    decimal cut = min;

                    // min itself is the first threshold and seven more follow, so this branch
                    // returns rangeCount entries.
                    ranges.Add(Convert.ToDouble(min));

                    for (var i = 0; i < (rangeCount - 1); i++)
                    {
                        cut = cut + step;
                        ranges.Add(Convert.ToDouble(cut));
                    }

                    return ranges;
                }
                else
                {
                    return new List<double>();
                }
            }
        }

        /// <summary>
        /// The band index is floor((total - min) / step), clamped to the colour list. Example: with
        /// min 0 and step 100, a total of 250 gives 2 (DarkOrange), and a total of 800 gives 8, the
        /// last colour.
        /// </summary>
        Color MapControl.IMapQualifier.GetColor(object qualifier)
        {
            if (Values != null && Values.Count > 0)
            {
                // The unboxing cast needs a boxed decimal; any other boxed type throws.
                double totalValue = Convert.ToDouble((decimal)qualifier);
                double convertedMinValue = Convert.ToDouble(min);
                double convertedStepValue = Convert.ToDouble(step);

                // With a step of 0, a total equal to min gives 0/0 = NaN and takes the first
                // colour, a larger total gives infinity and takes the last, and a smaller one
                // gives negative infinity and takes the first.
                double res = Math.Floor((totalValue - convertedMinValue) / convertedStepValue);
                if (res >= 8)
                {
                    return _colors[_colors.Count - 1];
                }
                else if(res <= 0 || double.IsNaN(res))
                {
                    return _colors[0];
                }
                else
                {
                    return _colors[(int)res];
                }
            }
            else
            {
                // With no rows, every entity is coloured blue.
                return Color.Blue;
            }
        }

        /// <summary>
        /// Always empty; UseLegendCaption is false for this qualifier.
        /// </summary>
        public string GetLegendCaption(double legendValue)
        {
            return string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Purchase variant: plain TotalByEntityData rows, four columns and no map support.
    /// </summary>
    [Utils.ClassTranslation(46502)]
    [Utils.ReportDataType(typeof(TotalByEntityData))]
    public class TotalPurchasesByEntityReport : TotalByEntity<TotalByEntityData>
    {
        public TotalPurchasesByEntityReport() : base(Utils.EntityBaseType.EntityPurchase)
        {
        }

        public override string ReportGuid
        {
            get { return "79FD8F99-DACE-473B-AAF1-365094A27207"; }
        }
    }
}
