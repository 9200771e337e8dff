/*
 * Builds a five-year per-entity totals report: a query sums document totals by calendar year for
 * each entity, the rows become TotalYearlyByEntityReportData objects with year-over-year
 * percentage changes, and selecting a row feeds a five-point summary. TotalYearlyByEntityReport
 * holds the shared logic, and the sales and purchase subclasses only pick the document kind and
 * report identifier through the base constructor. The constructor must run first: it fixes the
 * document kind, builds the tax and entity-type parameters, and captions the year columns from the
 * current date. Refresh then calls GetQuery, runs it, and converts the table with
 * GetValuesFromDataTable before raising ReportRefreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// One report row per entity: five yearly totals, where Year_n is the current calendar year and
    /// Year_nK lies K years before it, plus the four percentage changes between consecutive years,
    /// and the entity's key, name, cached object and currency.
    /// </summary>
    [ClassTranslation(39405)]
    public class TotalYearlyByEntityReportData
    {
        private string _entityKeyId;
        private string _entityName;
        private decimal _year_n = 0;
        private decimal _year_n1 = 0;
        private decimal _year_n2 = 0;
        private decimal _year_n3 = 0;
        private decimal _year_n4 = 0;
        /// <summary>
        /// Variation_a_b compares year a with the next later year b; GetValuesFromDataTable fills
        /// them and leaves each at 0 when the earlier year's total is 0.
        /// </summary>
        private decimal _variation_n4_n3 = 0;
        private decimal _variation_n3_n2 = 0;
        private decimal _variation_n2_n1 = 0;
        private decimal _variation_n1_n = 0;
        private int _currencyId;
        /// <summary>
        /// GetValuesFromDataTable sets this to a clone of the cached entity, and leaves it null
        /// when the key is not in the global dictionary.
        /// </summary>
        private Entities.Entity _entity;

        [DisplayNameLocalized(31913)]
        [EntityLinkCellTemplate(typeof(Entities.Entity)), EntityType(typeof(Entities.Entity), "EntityKeyId", true)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "KeyId", "EntityData")]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.CustomInteger)]
        public string EntityKeyId
        {
            get { return _entityKeyId; }
            set { _entityKeyId = value; }
        }

        [DisplayNameLocalized(31914)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplate(typeof(Entities.Entity), "Name", "EntityData")]
        public string EntityName
        {
            get { return _entityName; }
            set { _entityName = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.AvoidExcel)]
        [DisplayNameLocalized(32019)]
        public Entities.Entity EntityData
        {
            get { return _entity; }
            set { _entity = value; }
        }

        /// <summary>
        /// Properties alternate amount and variation from the oldest year to the current one, so
        /// each variation sits between the two years it compares.
        /// </summary>
        [AmountCellTemplate]
        public decimal Year_n4
        {
            get { return _year_n4; }
            set { _year_n4 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n4_n3
        {
            get { return _variation_n4_n3; }
            set { _variation_n4_n3 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n3
        {
            get { return _year_n3; }
            set { _year_n3 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n3_n2
        {
            get { return _variation_n3_n2; }
            set { _variation_n3_n2 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n2
        {
            get { return _year_n2; }
            set { _year_n2 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n2_n1
        {
            get { return _variation_n2_n1; }
            set { _variation_n2_n1 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n1
        {
            get { return _year_n1; }
            set { _year_n1 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n1_n
        {
            get { return _variation_n1_n; }
            set { _variation_n1_n = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n
        {
            get { return _year_n; }
            set { _year_n = value; }
        }
        
        /// <summary>
        /// Filled from dh.CurrencyId; the yearly amounts are already multiplied by CurrencyRate
        /// inside the query.
        /// </summary>
        [ColumnWidth(60), DisplayNameLocalized(35042), BrowsableFlags(BrowsableFlagTypes.AvoidExcel)]
        [CurrencyNameCellTemplate]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }
    }

    /// <summary>
    /// Shared logic for the sales and purchase variants; the variant is decided only by the
    /// EntityBaseType passed to the constructor.
    /// </summary>
    public abstract class TotalYearlyByEntityReport : Model.ReportBase
    {
        /// <summary>
        /// 1 for purchases and 0 otherwise; GetQuery uses it both as the doctype.documenttype
        /// filter and to decide whether every yearly sum is negated.
        /// </summary>
        private int _docType;
        private string _title;

        private List<TotalYearlyByEntityReportData> _values;
        /// <summary>
        /// Mirrors the TaxIncluded parameter and changes only in taxesTypeSelectionChanged, so it
        /// starts false, matching the parameter's default of 0.
        /// </summary>
        private bool _withTaxes;
        private Model.ReportParameterList<int> _taxes;
        private System.Collections.ObjectModel.ObservableCollection<Column> _columns;
        private Model.ReportParameterList<string> _entityType;
        private ComparisonLast5YearsSummary _summary;
        private TotalYearlyByEntityReportData _selectedItem;
        /// <summary>
        /// Four-digit year strings captured while captioning columns; SelectedItem reuses them as
        /// summary keys, so the summary labels match the column headers.
        /// </summary>
        private string _year_n;
        private string _year_n1;
        private string _year_n2;
        private string _year_n3;
        private string _year_n4;

        protected TotalYearlyByEntityReport(Utils.EntityBaseType baseType)
        {
            _values = new List<TotalYearlyByEntityReportData>();
            _summary = new ComparisonLast5YearsSummary();
            // Any base type other than DOCUMENTS_PURCHASE, including DOCUMENTS_SALE, yields the
            // sales document kind 0.
            if (baseType == Utils.EntityBaseType.DOCUMENTS_PURCHASE)
            {
                _docType = 1;
                _title = Language.Translate(46256);
            }
            else
            {
                _docType = 0;
                _title = Language.Translate(39405);
            }

            // Columns are built from the data type after the parameters; year and variation
            // captions are then replaced with real years from the current date, e.g. Year_n2 shows
            // the year two years back and Variation_n2_n1 shows "Δ" followed by that year and the
            // one after it.
            SetupParams();
            _columns = typeof(TotalYearlyByEntityReportData).GetColumns();

            foreach (Column column in _columns)
            {
                // Columns not named in the switch keep the caption GetColumns gave them.
                switch (column.FieldName)
                {
                    case "Year_n1":
                        _year_n1 = DateTime.Now.AddYears(-1).Year.ToString();
                        column.FieldCaption = _year_n1;
                        break;
                    case "Year_n2":
                        _year_n2 = DateTime.Now.AddYears(-2).Year.ToString();
                        column.FieldCaption = _year_n2;
                        break;
                    case "Year_n3":
                        _year_n3 = DateTime.Now.AddYears(-3).Year.ToString();
                        column.FieldCaption = _year_n3;
                        break;
                    case "Year_n4":
                        _year_n4 = DateTime.Now.AddYears(-4).Year.ToString();
                        column.FieldCaption = _year_n4;
                        break;
                    case "Variation_n4_n3":
                        column.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-4).Year.ToString(), DateTime.Now.AddYears(-3).Year.ToString());
                        break;
                    case "Variation_n3_n2":
                        column.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-3).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString());
                        break;
                    case "Variation_n2_n1":
                        column.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-2).Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString());
                        break;
                    case "Year_n":
                        _year_n = DateTime.Now.Year.ToString();
                        column.FieldCaption = _year_n;
                        break;
                    case "Variation_n1_n":
                        column.FieldCaption = string.Format("Δ {0}-{1}", DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.Year.ToString());
                        break;
                }
            }
        }

        private void SetupParams()
        {
            // TaxIncluded offers 1 and 0 and defaults to 0; only the value 1 makes GetQuery sum
            // Total instead of TotalNetAmount.
            _taxes = new Model.ReportParameterList<int>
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
            // Refresh never reads the tax parameter itself, so this subscription is what carries
            // the selection into _withTaxes.
            _taxes.SelectionChanged += taxesTypeSelectionChanged;


            // Entity types come from the provider keyed by their Id as text, with an "All" entry
            // inserted first, which is also the default value.
            RalnoRa.Data.EntityTypesProvider provider = new RalnoRa.Data.EntityTypesProvider();
            List<KeyValuePair<string, string>> entityTypes =
                provider.GetAll().Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            entityTypes.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33022)));

            _entityType = new Model.ReportParameterList<string>
            {
                Name = "EntityType",
                Caption = Language.Translate(33023),
                ValueList = entityTypes,
                ParamHolder = "@p_entityType",
                Value = "All",
                Dynamic = false
            };
            // Both parameters share one group, which Refresh hands to ExecuteQuery on its
            // HasParameters branch.
            this.ParameterGroups.Add(new Model.ReportParameterGroup(Language.Translate(33024))
            {
                Parameters = new List<Model.ReportParameter>
                {
                    _taxes,
                    _entityType
                }
            });
        }

        private void taxesTypeSelectionChanged(object sender, EventArgs e)
        {

            // Any value other than 1 means net amounts.
            _withTaxes = _taxes.Value == 1;
        }

        public override string Name { get { return _title; } }
        public override IList Values { get { return _values; } }

        public override object ReportSummaryData
        {
            get { return _summary; }
        }

        public override object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A value of another type becomes null here and takes the empty-summary branch.
                _selectedItem = value as TotalYearlyByEntityReportData;
                if (_selectedItem != null)
                {
                    // A new summary replaces the old one on each selection; its five points run
                    // oldest to newest, keyed by the year labels captured in the constructor.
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
                    // Clearing the selection still publishes an empty summary so listeners drop
                    // the previous chart data.
                    _summary = new ComparisonLast5YearsSummary();
                    RaisePropertyChanged("ReportSummaryData");
                }
            }
        }

        public override string ColumnGenerator { get { return "columnGeneratorStyleWithWidth"; } }
        public override System.Collections.ObjectModel.ObservableCollection<Column> Columns { get { return _columns; } }

        public override void Refresh()
        {
            // Copies the chosen entity type into ParamValue before the query runs; GetQuery adds
            // the @p_entityType condition only when the value is not "All".
            _entityType.ParamValue = _entityType.Value;

            DataTable dataTable;
            if (HasParameters())
            {
                dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = Data.ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            // If the provider returns null the previous values are kept, yet ReportRefreshed is
            // still raised.
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a List of this row
                // type.
                _values = (List<TotalYearlyByEntityReportData>)GetValuesFromDataTable(dataTable);
            }
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Model.ReportQuery GetQuery()
        {
            // For purchases a leading minus is written before each yearly SUM, flipping the sign
            // of all five totals.
            string cashierNeg = string.Empty;
            if (_docType == 1)
            {
                cashierNeg = "-";
            }

            // Amounts are converted with CurrencyRate either way; the tax choice only swaps the
            // Total column for TotalNetAmount.
            string taxWit = string.Empty;
            if (_withTaxes)
            {
                taxWit =  " (Total * CurrencyRate) ";
            }
            else
            {
                taxWit = " (TotalNetAmount * CurrencyRate) ";
            }
            Model.ReportQuery query = new Model.ReportQuery();

            // Each yearly column sums rows whose close year equals the current year minus K;
            // cashier flow 1 adds the amount, 2 subtracts it, anything else adds 0. Example for
            // sales with net amounts at a CurrencyRate of 1: a flow-1 document of 100 and a flow-2
            // document of 30 in the current year give year_n = 70, and for purchases the leading
            // minus gives -70. The SQL ends with the WHERE_CLAUSE and OTHER_CLAUSES markers, while
            // the filter and grouping text are set separately below.
            query.Sql = @"
                SELECT 
                    dh.EntityKeyId,
                    dh.CurrencyId,
                    Entities.Name,
                    " + cashierNeg + @"SUM(CASE
                        WHEN
                            YEAR(dh.closedate) = YEAR(CURDATE()) - 4
                        THEN
                            CASE
                                WHEN doctype.cashierflow = 1 THEN " + taxWit + @"
                                WHEN doctype.cashierflow = 2 THEN - " + taxWit + @"
                                ELSE 0
                            END
                        ELSE 0
                    END) AS year_n4,
                    " + cashierNeg + @"SUM(CASE
                        WHEN
                            YEAR(dh.closedate) = YEAR(CURDATE()) - 3
                        THEN
                            CASE
                                WHEN doctype.cashierflow = 1 THEN " + taxWit + @"
                                WHEN doctype.cashierflow = 2 THEN - " + taxWit + @"
                                ELSE 0
                            END
                        ELSE 0
                    END) AS year_n3,
                    " + cashierNeg + @"SUM(CASE
                        WHEN
                            YEAR(dh.closedate) = YEAR(CURDATE()) - 2
                        THEN
                            CASE
                                WHEN doctype.cashierflow = 1 THEN " + taxWit + @"
                                WHEN doctype.cashierflow = 2 THEN - " + taxWit + @"
                                ELSE 0
                            END
                        ELSE 0
                    END) AS year_n2,
                    " + cashierNeg + @"SUM(CASE
                        WHEN
                            YEAR(dh.closedate) = YEAR(CURDATE()) - 1
                        THEN
                            CASE
                                WHEN doctype.cashierflow = 1 THEN " + taxWit + @"
                                WHEN doctype.cashierflow = 2 THEN - " + taxWit + @"
                                ELSE 0
                            END
                        ELSE 0
                    END) AS year_n1,
                    " + cashierNeg + @"SUM(CASE
                        WHEN
                            YEAR(dh.closedate) = YEAR(CURDATE())
                        THEN
                            CASE
                                WHEN doctype.cashierflow = 1 THEN " + taxWit + @"
                                WHEN doctype.cashierflow = 2 THEN - " + taxWit + @"
                                ELSE 0
                            END
                        ELSE 0
                    END) AS year_n
                FROM
                    documentsheaders AS dh
                        INNER JOIN
                    xconfigdocumentstypes AS doctype ON dh.documenttypeid = doctype.id
                        LEFT JOIN
                    Entities ON dh.EntityKeyId = Entities.KeyId " +
                           Model.ReportQuery.WHERE_CLAUSE + Model.ReportQuery.OTHER_CLAUSES;

            // Keeps only documents of the chosen kind with a non-zero cashier flow, entities other
            // than '0', and entities that appear in EntitiesTypes; <<ENTITY_TYPE>> is a marker
            // replaced just below.
            query.WhereClause = string.Format(@" WHERE
                    doctype.documenttype = {0} AND doctype.CashierFlow <> 0
                        AND dh.EntityKeyId IN (SELECT 
                            EntityKeyId
                        FROM
                            EntitiesTypes
                        WHERE
                            EntityKeyId = dh.EntityKeyId <<ENTITY_TYPE>>)
                            AND dh.EntityKeyId <> '0'", _docType);
            // One result row per entity.
            query.OtherClauses = "GROUP BY dh.EntityKeyId";

            query.DataTableName = "Last5YearsSales";

            // With "All" the marker is removed, leaving only the EntitiesTypes membership test;
            // otherwise the parameter placeholder, not the selected value itself, is written into
            // the SQL.
            if (_entityType.Value == "All")
            {
                query.WhereClause = query.WhereClause.Replace("<<ENTITY_TYPE>>", "");
            }
            else
            {
                query.WhereClause = query.WhereClause.Replace("<<ENTITY_TYPE>>", " AND EntitiesTypes.EntityTypeId = " + _entityType.ParamHolder + " ");
            }
            return query;
        }

        public override void SetValues(IList values)
        {
            // Callers must pass a List of TotalYearlyByEntityReportData; any other IList makes
            // this cast throw.
            _values = (List<TotalYearlyByEntityReportData>)values;
        }

        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            // Column names must match the query aliases; a null column leaves the property at its
            // default, a null string or 0.
            List<TotalYearlyByEntityReportData> list = new List<TotalYearlyByEntityReportData>(dataTable.Rows.Count);
            // An exception on any row is logged and ends the loop, so the rows built up to that
            // point are returned.
            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];

                    TotalYearlyByEntityReportData data = new TotalYearlyByEntityReportData();

                    if (!row.IsNull("EntityKeyId"))
                        data.EntityKeyId = row["EntityKeyId"].ToString();

                    if (!row.IsNull("Name"))
                        data.EntityName = row["Name"].ToString();

                    // Amounts go through their string form and StringToDecimal rather than a
                    // direct cast.
                    if (!row.IsNull("year_n4"))
                        data.Year_n4 = row["year_n4"].ToString().StringToDecimal();
                    if (!row.IsNull("year_n3"))
                        data.Year_n3 = row["year_n3"].ToString().StringToDecimal();
                    if (!row.IsNull("year_n2"))
                        data.Year_n2 = row["year_n2"].ToString().StringToDecimal();
                    if (!row.IsNull("year_n1"))
                        data.Year_n1 = row["year_n1"].ToString().StringToDecimal();
                    if (!row.IsNull("year_n"))
                        data.Year_n = row["year_n"].ToString().StringToDecimal();
                    if (!row.IsNull("CurrencyId"))
                        data.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());

                    // Each variation is the percentage change from an earlier year to the next:
                    // Year_n4 = 200 and Year_n3 = 250 give (250 − 200) / 200 × 100 = 25; a 0
                    // earlier year yields 0 instead of dividing by zero.
                    if (data.Year_n4 != 0)
                    {
                        data.Variation_n4_n3 = ((data.Year_n3 - data.Year_n4) / data.Year_n4) * 100;
                    }
                    else
                    {
                        data.Variation_n4_n3 = 0;
                    }

                    if (data.Year_n3 != 0)
                    {
                        data.Variation_n3_n2 = ((data.Year_n2 - data.Year_n3) / data.Year_n3) * 100;
                    }
                    else
                    {
                        data.Variation_n3_n2 = 0;
                    }

                    if (data.Year_n2 != 0)
                    {
                        data.Variation_n2_n1 = ((data.Year_n1 - data.Year_n2) / data.Year_n2) * 100;
                    }
                    else
                    {
                        data.Variation_n2_n1 = 0;
                    }

                    if (data.Year_n1 != 0)
                    {
                        data.Variation_n1_n = ((data.Year_n - data.Year_n1) / data.Year_n1) * 100;
                    }
                    else
                    {
                        data.Variation_n1_n = 0;
                    }

                    // Attaches a clone of the cached entity when its key is present; otherwise
                    // EntityData stays null.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(data.EntityKeyId))
                    {
                        data.EntityData = GlobalVars.GlobalDictionaryEntities[data.EntityKeyId].Clone();
                    }

                    list.Add(data);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return list;
        }

        /// <summary>
        /// Tells the framework which row type Values holds.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(TotalYearlyByEntityReportData); }
        }
    }

    /// <summary>
    /// Sales variant: passes DOCUMENTS_SALE, so documents of kind 0 are summed with their natural
    /// sign.
    /// </summary>
    [ClassTranslation(39405)]
    [ReportDataType(typeof(TotalYearlyByEntityReportData))]
    public class TotalYearlyByEntitySalesReport : TotalYearlyByEntityReport
    {
        public TotalYearlyByEntitySalesReport()
            : base(Utils.EntityBaseType.DOCUMENTS_SALE)
        {

        }

        public override string ReportGuid => "8D95A8EC-9F02-4A07-838E-9F2EB51C950B";
    }

    /// <summary>
    /// Purchase variant: document kind 1 with every yearly sum negated, under its own title and
    /// identifier.
    /// </summary>
    [ClassTranslation(46256)]
    [ReportDataType(typeof(TotalYearlyByEntityReportData))]
    public class TotalYearlyByEntityPurchaseReport : TotalYearlyByEntityReport
    {
        public TotalYearlyByEntityPurchaseReport()
            : base(Utils.EntityBaseType.DOCUMENTS_PURCHASE)
        {

        }

        public override string ReportGuid => "4FB23B44-EE29-4176-A63D-A20F2FA51B11";

    }
}
