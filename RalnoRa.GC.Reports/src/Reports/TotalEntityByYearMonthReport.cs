/*
 * Builds a per-year, per-month report of document amounts for one customer or one supplier, with
 * one row per year, a column per month and a yearly total. The constructor picks the entity kind,
 * which sets _docType, the report name and the entity list, and lays out four parameter groups for
 * entity, year range, tax mode and terminal filter. Selection handlers copy the tax and terminal
 * choices into _withTaxes and terminalFilterSelected, which GetQuery reads when it builds the SQL.
 * Refresh runs that query through ReportDataProvider with the parameter groups, maps the result
 * table by column position into data objects, and raises ReportRefreshed. Two small subclasses fix
 * the entity kind and the report Guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Reports;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Holds the shared logic for the customer and supplier reports; only the base type given to
    /// the constructor tells them apart, and each instance keeps its own selections and values.
    /// </summary>
    [ClassTranslation(46269),
     ReportDataType(typeof(TotalEntityByYearMonthData))]
    public abstract class TotalEntityByYearMonthReport : ReportBase
    {
        /// <summary>
        /// The three filter values are both the keys in _terminalFilterType and the values stored
        /// in terminalFilterSelected; GetQuery acts only on 2, and 0, the field's start value, is
        /// none of them.
        /// </summary>
        const int terminalFilterType_General = 1;
        const int terminalFilterType_ByTerminal = 2;
        const int terminalFilterType_AllTerminals = 3;

        /// <summary>
        /// Assigned once in the constructor from the translated customer or supplier caption and
        /// returned by Name.
        /// </summary>
        private readonly string _name = string.Empty;

        /// <summary>
        /// Starts empty, so Values returns an empty list before the first Refresh; Refresh and
        /// SetValues replace the whole list rather than adding to it.
        /// </summary>
        private List<TotalEntityByYearMonthData> _values = new List<TotalEntityByYearMonthData>();

        private ReportParameterLookup<string, Entity> _entity;
        /// <summary>
        /// Hidden companion that carries the selected entity's name, kept in step by
        /// EntityPropertyChanged.
        /// </summary>
        private ReportParameter<string> _entityName;

        private ReportParameterList<int> _taxes;

        /// <summary>
        /// Unlike the entity, the year values are formatted straight into the WHERE text as numbers
        /// when GetQuery runs.
        /// </summary>
        private ReportParameterList<int> _initialYear;
        private ReportParameterList<int> _finalYear;

        private ReportParameterList<int> _terminalFilterType;
        /// <summary>
        /// Copy of the terminal filter choice that GetQuery reads; only
        /// TerminalFilterTypeSelectionChanged sets it.
        /// </summary>
        private int terminalFilterSelected;
        private ReportParameterList<int> _terminal;

        /// <summary>
        /// Kept as a field as well as added to ParameterGroups; it holds the filter type list and
        /// the terminal list side by side.
        /// </summary>
        private ReportParameterGroup _viewBy;

        /// <summary>
        /// Built once in the constructor and returned unchanged by Columns.
        /// </summary>
        private readonly ObservableCollection<Column> _columns;

        /// <summary>
        /// False until TaxesTypeSelectionChanged runs, which matches the taxes list default of 0
        /// for net values.
        /// </summary>
        private bool _withTaxes;
        private readonly int _docType;

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// SetupParams runs before _docType and _name are assigned, which works because it uses
        /// only baseType and none of those fields.
        /// </summary>
        public TotalEntityByYearMonthReport(EntityBaseType baseType)
        {
            SetupParams(baseType);

            // Columns come from the data type, not from the query, so the column list stays the
            // same whatever the selections.
            _columns = typeof(TotalEntityByYearMonthData).GetColumns();

            // _docType does two jobs. It selects the document type in the WHERE clause and the
            // amount sign in GetQuery, and it also serves as the report Id.
            if (baseType == EntityBaseType.Supplier)
            {
                _docType = 1;
                _name = Language.Translate(ClassTranslations.TotalEntityByYearMonthReport_Supplier);
            }
            else
            {
                // Any base type other than Supplier lands here, so it gets the customer name and
                // document type 0.
                _docType = 0;
                _name = Language.Translate(ClassTranslations.TotalEntityByYearMonthReport_Customer);
            }

        }

        /// <summary>
        /// Builds the terminal choices from GlobalVars.GlobalListTerminals, keyed by terminal Id
        /// with a label such as "5 [Bar]" for Id 5 and description Bar. SetupParams calls it once,
        /// so an existing report does not see later changes to the global list, and an empty global
        /// list gives an empty choice list.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateTerminal()
        {
            List<KeyValuePair<int, string>> temporaryList = new List<KeyValuePair<int, string>>();

            foreach (TerminalIdentification terminal in GlobalVars.GlobalListTerminals)
            {
                temporaryList.Add(new KeyValuePair<int, string>(
                    terminal.Id,
                    terminal.Id.ToString() + " [" + terminal.Description + "]"));
            }

            return temporaryList;
        }

        /// <summary>
        /// Creates the parameters and adds four groups to ParameterGroups in display order: entity,
        /// year range, taxes and view-by. The handlers are attached here, so later selection
        /// changes update the fields that GetQuery reads.
        /// </summary>
        private void SetupParams(EntityBaseType baseType)
        {
            // The entity list is filtered once at construction from the global list. Entities
            // added later do not appear until the report is created again.
            _entity = new ReportParameterLookup<string, Entity>
            {
                Name = "InitialCustomer",
                Caption = Language.Translate(ResourcesIds.InitialCustomer),
                Value = "",
                ValueList = GlobalVars.GlobalListEntity.FindAll(x => baseType == EntityBaseType.Customer ? x.IsCustomer : x.IsSuplier),
                ParamHolder = "@p_customer",
                Dynamic = false
            };

            // Any property change on the entity parameter reruns the name copy.
            _entity.PropertyChanged += EntityPropertyChanged;

            // It sits in the same group as the entity, so the name travels with the parameter
            // groups passed to the query provider.
            _entityName = new ReportParameter<string>
            {
                Name = "CustomerName",
                Caption = "",
                Value = "",
                ParamHolder = "@p_customerName",
                Dynamic = false,
                IsVisible = false
            };

            // The capacity of 3 is only a size hint; this group holds two parameters.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(ResourcesIds.FilterOption))
            {
                Parameters = new List<ReportParameter>(3) { _entity, _entityName }
            });

            // The initial-year list goes back 10 years but the final-year list only 8. A final
            // year earlier than the initial year is not rejected; the WHERE range is then empty
            // and the report has no rows.
            _initialYear = new ReportParameterList<int>
            {
                Name = "InitialDate",
                Caption = Language.Translate(ResourcesIds.InitialYear),
                ParamHolder = "@initialDate",
                Value = DateTime.Now.Year - 5,
                ValueList = PopulateXYears(10),
                ValueWidth = 100,
                Dynamic = false
            };

            // The default is the current year, so with the initial default of five years back the
            // default range covers six years, Y-5 to Y.
            _finalYear = new ReportParameterList<int>
            {
                Name = "EndDate",
                Caption = Language.Translate(ResourcesIds.FinalYear),
                ParamHolder = "@finalDate",
                Value = DateTime.Now.Year,
                ValueList = PopulateXYears(8),
                ValueWidth = 100,
                Dynamic = false
            };

            // The year range group comes right after the entity group.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(ResourcesIds.Period))
            {
                Parameters = new List<ReportParameter>(2) { _initialYear, _finalYear }
            });

            // The default of 0 means net values; the list shows with taxes (1) first and net
            // values (0) second.
            _taxes = new ReportParameterList<int>
            {
                Name = "TaxIncluded",
                Description = "",
                Caption = Language.Translate(ResourcesIds.Taxes),
                ParamHolder = "@widthTaxes",
                Value = 0,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                    {
                        new KeyValuePair<int, string>(1, Language.Translate(ResourcesIds.WithTaxes)),
                        new KeyValuePair<int, string>(0, Language.Translate(ResourcesIds.NetValues))
                    }
            };

            // Without this handler _withTaxes would never change and every query would use net
            // amounts.
            _taxes.SelectionChanged += TaxesTypeSelectionChanged;

            _terminalFilterType = new ReportParameterList<int>
            {
                Name = "Terminals",
                Description = "",
                Caption = Language.Translate(ResourcesIds.TerminalList),
                ParamHolder = "@terminalsFilterType",
                CaptionWidth = 75,
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueList = new List<KeyValuePair<int, string>>()
                    {
                        new KeyValuePair<int, string>(terminalFilterType_General, Language.Translate(ResourcesIds.GeneralValues)),
                        new KeyValuePair<int, string>(terminalFilterType_ByTerminal, Language.Translate(ResourcesIds.FilterByTerminal)),
                        new KeyValuePair<int, string>(terminalFilterType_AllTerminals, Language.Translate(ResourcesIds.AllTerminals))
                    },
                ValueWidth = 130,
                ValueHeight = 53,
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // The handler toggles the terminal list's visibility and records the choice for
            // GetQuery.
            _terminalFilterType.SelectionChanged += TerminalFilterTypeSelectionChanged;

            // The default value reuses the "general" constant, which is 1. That only matches a
            // real terminal if one has Id 1.
            _terminal = new ReportParameterList<int>
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(ResourcesIds.Terminal),
                CaptionWidth = 75,
                ParamHolder = "@terminals",
                Value = terminalFilterType_General,
                Dynamic = false,
                ValueWidth = 150,
                ValueHeight = 53,
                ValueList = PopulateTerminal(),
                ViewType = ReportParameter.ParameterViewType.ListBox
            };

            // The taxes choice is placed in a second group that uses the same Period caption as
            // the year group.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(ResourcesIds.Period))
            {
                Parameters = new List<ReportParameter>(1) { _taxes }
            });

            // The horizontal orientation puts the filter type list and the terminal list next to
            // each other.
            _viewBy = new ReportParameterGroup(Language.Translate(ResourcesIds.ViewBy))
            {
                Parameters = new List<ReportParameter>(2) { _terminalFilterType, _terminal },
                Orientation = ReportParameterGroup.ItemOrientation.Horizontal
            };

            ParameterGroups.Add(_viewBy);
        }

        /// <summary>
        /// The list holds years + 1 entries, newest first. For example, PopulateXYears(2) in 2024
        /// gives 2024, 2023 and 2022.
        /// </summary>
        public List<KeyValuePair<int, string>> PopulateXYears(int years)
        {
            List<KeyValuePair<int, string>> _anosDeFiltro = new List<KeyValuePair<int, string>>();
            // The bound is inclusive so the current year is always present even when years is 0.
            for (int i = 0; i <= years; i++)
            {
                // DateTime.Now is read on each pass; for years = 10 in year Y the keys run Y, Y-1,
                // down to Y-10, and each label is the same number as text.
                _anosDeFiltro.Add(new KeyValuePair<int, string>(
                    DateTime.Now.Year - i,
                    (DateTime.Now.Year - i).ToString()));
            }

            return _anosDeFiltro;
        }

        /// <summary>
        /// The query reads terminalFilterSelected, not the list value. That field stays 0 until
        /// this handler runs, and 0 adds no terminal condition.
        /// </summary>
        private void TerminalFilterTypeSelectionChanged(object sender, EventArgs e)
        {
            // A value outside 1 to 3 hits the default case and leaves both the visibility and
            // terminalFilterSelected as they were.
            switch (_terminalFilterType.Value)
            {
                case terminalFilterType_General:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_General;
                    break;
                case terminalFilterType_ByTerminal:
                    // Only the by-terminal choice shows the terminal list, because only that
                    // choice uses it in the query.
                    _terminal.IsVisible = true;
                    terminalFilterSelected = terminalFilterType_ByTerminal;
                    break;
                case terminalFilterType_AllTerminals:
                    _terminal.IsVisible = false;
                    terminalFilterSelected = terminalFilterType_AllTerminals;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on every property change of the entity parameter, not only on selection changes.
        /// The cast assumes the selected entity is an Account; any other type would throw
        /// InvalidCastException.
        /// </summary>
        private void EntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The hidden name parameter follows the selected entity. When the selection becomes
            // null, the previous name stays in place.
            if (_entity.SelectedEntity != null)
                _entityName.Value = ((Account)_entity.SelectedEntity).Name;
        }

        private void TaxesTypeSelectionChanged(object sender, EventArgs e)
        {
            // Only the value 1 means "with taxes". Any other value falls back to net amounts, and
            // that is also the state before the selection is first changed.
            _withTaxes = _taxes.Value == 1;
        }

        /// <summary>
        /// The name is translated once in the constructor, so a report keeps the language that was
        /// active when it was created.
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        public override IList Values
        {
            // Returns the list reference itself, so a caller that held an earlier reference keeps
            // the old list after Refresh or SetValues replaces it.
            get { return _values; }
        }


        /// <summary>
        /// Builds the query again on each call, so the current year, entity, tax and terminal
        /// choices all take effect, and the parameter groups are passed along with it.
        /// </summary>
        public override void Refresh()
        {
            // If the provider returns null, the previous _values are kept. Listeners are still
            // notified, so they see stale data rather than an empty report.
            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);

            if (dataTable != null)
            {
                // The cast relies on GetValuesFromDataTable returning a List of this exact type.
                // An override returning another IList type would throw here.
                _values = (List<TotalEntityByYearMonthData>)GetValuesFromDataTable(dataTable);
            }

            // The event is raised whether or not the query returned data.
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(TotalEntityByYearMonthData); }
        }

        /// <summary>
        /// Builds the SQL and WHERE text from the current field values on each call. Each month
        /// column sums only rows closed in that month, while the Total column sums all rows with no
        /// month test, so Total equals the sum of the twelve months; for example a March sale of
        /// 100 and a March return of 30 give 70 in column 3 and 70 in Total.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // For a customer, sign stays empty: with CurrencyRate 2 and TotalNetAmount 50, a
            // CashierFlow 1 line adds 100 and a CashierFlow 2 line subtracts 100. For a supplier
            // the same lines give -100 and +100.
            string sign = String.Empty;
            if (_docType == 1)
                sign = "-";

            // The supplier report negates every amount so purchases come out with the opposite
            // sign to sales. With the CashierFlow 2 branch below this is a double negation, so a
            // supplier return adds back as positive.
            string fieldToSearch = _withTaxes ? " " + sign + "db.CurrencyRate * db.TotalAmount " : " " + sign + "db.CurrencyRate * db.TotalNetAmount ";

            // The terminal condition is added only for "filter by terminal". The general and
            // all-terminals choices both leave the query unfiltered by terminal, so they produce
            // the same SQL here.
            string wereClauseForTerminal = terminalFilterSelected == terminalFilterType_ByTerminal ?
                " AND db.TERMINAL = " + _terminal.ParamHolder + " " : string.Empty;

            // Each of the first thirteen columns is read back by position in
            // GetValuesFromDataTable: column 0 is the year, 1 to 12 are January to December, and
            // 13 is the yearly total. Adding, removing or reordering a select item shifts every
            // month after it.
            ReportQuery query = new ReportQuery
            {
                Sql = @"Select 
                                year(db.CloseDate),
                                sum(if(month(db.CloseDate) = 1,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 2,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then - 1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 3,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 4,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 5,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 6,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 7,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 8,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 9,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 10,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 11,
                                case
                                when DocType.Cashierflow = 1 then " + fieldToSearch + @"
                                when DocType.Cashierflow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                            sum(if(month(db.CloseDate) = 12,
                                case
                                when DocType.CashierFlow = 1 then " + fieldToSearch + @"
                                when DocType.CashierFlow = 2 then -1 * " + fieldToSearch + @"
                                else 0
                            end, 0)),
                    sum(case
                            when DocType.CashierFlow = 1 then " + fieldToSearch + @"
                            when DocType.CashierFlow = 2 then -1 * " + fieldToSearch + @"
                            else 0.000
                        end) AS Total
            	FROM documentsbodys as db
                        inner join
                     documentsheaders as dh ON dh.Guid = db.DocumentGuid
                        inner join 
                     items on db.ItemKeyId = items.KeyId
                        left join 
                     xconfigdocumentstypes DocType ON DocType.Id = db.DocumentTypeId " + ReportQuery.WHERE_CLAUSE + @"
                        GROUP BY year(db.CloseDate)",
                WhereClause = String.Format(@"WHERE DocType.DocumentType = {0} 
                                AND DocType.CashierFlow <> 0 AND items.InformativeTax = 0 
                                AND db.EntityKeyId = {1} 
                                AND YEAR(db.CloseDate) >= {2}
                                AND  YEAR(db.CloseDate) <= {3}{4}",
                                            this._docType,
                                            this._entity.ParamHolder,
                                            this._initialYear.Value,
                                            this._finalYear.Value,
                                            wereClauseForTerminal),
                DataTableName = "TotalItemsPerMonthDataReport"
            };

            // The WHERE text keeps only rows whose document type equals _docType, whose
            // CashierFlow is not 0 and whose item has InformativeTax 0. Those tests are on DocType
            // columns, so body rows with no matching document type are dropped even though the
            // join is a left join.
            return query;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Any NULL cell leaves its property at the default, 0 for the month totals and the total.
        /// A NULL year therefore shows as year 0.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // The query groups by year, so there is one data object per year that has matching
            // documents. Years with no documents get no row at all, not a row of zeros.
            List<TotalEntityByYearMonthData> values = new List<TotalEntityByYearMonthData>(dataTable.Rows.Count);

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];

                TotalEntityByYearMonthData report = new TotalEntityByYearMonthData();

                // Column 0 is year(db.CloseDate) from the GROUP BY; Convert.ToInt32 turns the
                // provider's numeric type into an int.
                if (!dataRow.IsNull(0))
                {
                    report.Year = Convert.ToInt32(dataRow[0]);
                }

                if (!dataRow.IsNull(1))
                {
                    // Month columns are sums, so Convert.ToDecimal is used; for example a row
                    // (2023, 100, NULL, ...) gives Year 2023, Total_Jan 100 and Total_Feb 0.
                    report.Total_Jan = Convert.ToDecimal(dataRow[1]);
                }

                if (!dataRow.IsNull(2))
                {
                    report.Total_Feb = Convert.ToDecimal(dataRow[2]);
                }

                if (!dataRow.IsNull(3))
                {
                    report.Total_Mar = Convert.ToDecimal(dataRow[3]);
                }

                if (!dataRow.IsNull(4))
                {
                    report.Total_Apr = Convert.ToDecimal(dataRow[4]);
                }

                if (!dataRow.IsNull(5))
                {
                    report.Total_May = Convert.ToDecimal(dataRow[5]);
                }

                if (!dataRow.IsNull(6))
                {
                    report.Total_Jun = Convert.ToDecimal(dataRow[6]);
                }

                if (!dataRow.IsNull(7))
                {
                    report.Total_Jul = Convert.ToDecimal(dataRow[7]);
                }

                if (!dataRow.IsNull(8))
                {
                    report.Total_Aug = Convert.ToDecimal(dataRow[8]);
                }

                if (!dataRow.IsNull(9))
                {
                    // Column 9 is September, stored in Total_Set.
                    report.Total_Set = Convert.ToDecimal(dataRow[9]);
                }

                if (!dataRow.IsNull(10))
                {
                    report.Total_Oct = Convert.ToDecimal(dataRow[10]);
                }

                if (!dataRow.IsNull(11))
                {
                    report.Total_Nov = Convert.ToDecimal(dataRow[11]);
                }

                if (!dataRow.IsNull(12))
                {
                    report.Total_Dec = Convert.ToDecimal(dataRow[12]);
                }

                if (!dataRow.IsNull(13))
                {
                    // Column 13 is the Total alias, but it is read by index like the others, so
                    // the alias name plays no part here.
                    report.Total = Convert.ToDecimal(dataRow[13]);
                }

                // Rows keep the DataTable's order; the query has no ORDER BY, so the year order is
                // whatever the provider returns.
                values.Add(report);
            }
            return values;
        }

        public override void SetValues(IList values)
        {
            // This throws InvalidCastException unless the caller passes a
            // List<TotalEntityByYearMonthData>.
            _values = (List<TotalEntityByYearMonthData>)values;
        }

        /// <summary>
        /// Gives "0" for the customer report and "1" for the supplier report, the same number used
        /// for DocType.DocumentType in the WHERE clause.
        /// </summary>
        public override string Id
        {
            get { return _docType.ToString(); }
        }

        /// <summary>
        /// Both concrete reports override this value, so the base value is used only by other
        /// subclasses that do not override it.
        /// </summary>
        public override string ReportGuid
        {
            get { return "F4DDF758-9F06-4953-91DA-24BF75F3BD6C"; }
        }
    }

    /// <summary>
    /// Customer report: base type Customer gives _docType 0, entities with IsCustomer and unsigned
    /// amounts, with its own ReportGuid.
    /// </summary>
    [ClassTranslation(ClassTranslations.TotalEntityByYearMonthReport_Customer),
     ReportDataType(typeof(TotalEntityByYearMonthData))]
    public class TotalCustomerPerMonthReport : TotalEntityByYearMonthReport
    {
        public TotalCustomerPerMonthReport() : base(EntityBaseType.Customer) { }

        public override string ReportGuid
        {
            get { return "7F35586D-F2C9-48DF-8456-544B5E0B7015"; }
        }
    }

    /// <summary>
    /// Supplier report: base type Supplier gives _docType 1, entities with IsSuplier and amounts
    /// negated by the sign in GetQuery, with its own ReportGuid.
    /// </summary>
    [ClassTranslation(ClassTranslations.TotalEntityByYearMonthReport_Supplier),
     ReportDataType(typeof(TotalEntityByYearMonthData))]
    public class TotalSupplierPerMonthReport : TotalEntityByYearMonthReport
    {
        public TotalSupplierPerMonthReport() : base(EntityBaseType.Supplier) { }

        public override string ReportGuid
        {
            get { return "A0E1DF95-4C1F-42D7-AA10-457F327C46C5"; }
        }
    }

    /// <summary>
    /// Holds one year's amounts: Year, then twelve monthly totals and a yearly Total, in the same
    /// order as the query's columns 0 to 13. Each property carries a localized caption key, and the
    /// amount properties also carry an amount cell template.
    /// </summary>
    public class TotalPerYearMonthData
    {
        [DisplayNameLocalized(ColumnTranslations.TotalTaxReport_Year)]
        public int Year { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_January)]
        [AmountCellTemplate]
        public decimal Total_Jan { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_February)]
        [AmountCellTemplate]
        public decimal Total_Feb { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_March)]
        [AmountCellTemplate]
        public decimal Total_Mar { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_April)]
        [AmountCellTemplate]
        public decimal Total_Apr { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_May)]
        [AmountCellTemplate]
        public decimal Total_May { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_June)]
        [AmountCellTemplate]
        public decimal Total_Jun { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_July)]
        [AmountCellTemplate]
        public decimal Total_Jul { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_August)]
        [AmountCellTemplate]
        public decimal Total_Aug { get; set; }

        /// <summary>
        /// Total_Set carries the September caption.
        /// </summary>
        [DisplayNameLocalized(ColumnTranslations.Report_September)]
        [AmountCellTemplate]
        public decimal Total_Set { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_October)]
        [AmountCellTemplate]
        public decimal Total_Oct { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_November)]
        [AmountCellTemplate]
        public decimal Total_Nov { get; set; }

        [DisplayNameLocalized(ColumnTranslations.Report_December)]
        [AmountCellTemplate]
        public decimal Total_Dec { get; set; }

        [DisplayNameLocalized(ColumnTranslations.TotalTaxReport_Total)]
        [AmountCellTemplate]
        public decimal Total { get; set; }
    }
}
