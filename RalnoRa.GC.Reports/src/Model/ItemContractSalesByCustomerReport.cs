/*
 * Builds a report of item contracts for one or all customers over a date range, each with its
 * consumption details, contract state and sale cost and profit figures. Refresh copies the
 * parameter values into their query form, runs the SQL from GetQuery, and turns each returned row
 * into an ItemContractSalesBaseData through GetValuesFromDataTable. That method also loads each
 * contract's detail records, filters rows by the chosen state and fills a per-contract summary
 * dictionary. SelectedSummary reads that dictionary for the selected grid row. A menu command
 * marks the selected contracts inactive and then reloads the report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using Newtonsoft.Json;

using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Data;
using RalnoRa.Business;

using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;

using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Model
{
    #region "Report Data Types"
    /// <summary>
    /// Grid row for one contract, mapped from one result row of GetQuery; browsable-false members
    /// carry raw values, and several visible columns are computed from them.
    /// </summary>
    public class ItemContractSalesBaseData
    {
        /// <summary>
        /// Record Guid
        /// </summary>
        [Browsable(false)]
        public Guid RecordGuid { get; set; }

        /// <summary>
        /// ItemKeyId entity reference
        /// </summary>
        [DisplayNameLocalized(39403)]
        [EntityType(typeof(ItemBE), "ItemContractRec.ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [ColumnWidth(140)]
        public string ItemKeyId { get; set; }

        /// <summary>
        /// Item Description
        /// </summary>
        [DisplayNameLocalized(40000)]
        [ColumnWidth(140)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Contract State
        /// </summary>
        [DisplayNameLocalized(40001)]
        [EnumCellTemplate(typeof(ItemContractState), false)]
        [ColumnWidth(100)]
        public ItemContractState ItemContractState
        {
            get
            {
                // The state is worked out again on every read from the raw fields, so it changes
                // whenever ExpiredDate, FullyCharged, Inactive, MaxValue or SpentAmount change;
                // the state filter in GetValuesFromDataTable uses this value.
                return ItemContractManagerHelper.ContractState(ExpiredDate, FullyCharged, Inactive, MaxValue, SpentAmount);
            }
        }

        /// <summary>
        /// EntityKeyId entity reference
        /// </summary>
        [Browsable(false)]
        [EntityType(typeof(Entity), "ItemContractRec.EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// Record Date
        /// </summary>
        [DisplayNameLocalized(10427)]
        [ColumnWidth(100)]
        public DateTime RecordDate { get; set; }

        /// <summary>
        /// ExpireTimeUnit
        /// </summary>
        [Browsable(false)]
        public PeriodicityUnity ExpireTimeUnit { get; set; }

        /// <summary>
        /// ExpireTime
        /// </summary>
        [Browsable(false)]
        public int ExpireTime { get; set; }

        /// <summary>
        /// Expire Time
        /// </summary>
        [DisplayNameLocalized(40002)]
        [ColumnWidth(140)]
        public string ExpireTimeHolder
        {
            get
            {
                string expire = Language.Translate(40003);
                // ExpiredDate stays at DateTime.MinValue when the ExpiredDate column was NULL, and
                // that sentinel picks the translated text instead of a date in
                // day/month/two-digit-year, 24-hour form.
                if (ExpiredDate != DateTime.MinValue)
                {
                    expire = ExpiredDate.ToString("dd/MM/yy H:mm:ss");
                }
                return expire;
            }
        }

        /// <summary>
        /// MaxValue
        /// </summary>
        [Browsable(false)]
        public decimal MaxValue { get; set; }

        /// <summary>
        /// TaxInclude
        /// </summary>
        [Browsable(false)]
        public bool TaxInclude { get; set; }

        /// <summary>
        /// Max Value
        /// </summary>
        [DisplayNameLocalized(40004)]
        [ColumnWidth(100)]
        public string Value
        {
            get
            {
                string maxValue = Language.Translate(40005);
                // A MaxValue of zero shows the translated text, so a contract with no value cap
                // never shows "0"; any other value is formatted with the global currency mask.
                if (MaxValue != 0)
                {
                    maxValue = MaxValue.ToString(GlobalVars.CurrencyMaskFormat);
                }
                return maxValue;
            }
        }

        /// <summary>
        /// SpentAmount
        /// </summary>
        [DisplayNameLocalized(40236)]
        [AmountCellTemplate]
        [ColumnWidth(100)]
        public decimal SpentAmount { get; set; }

        /// <summary>
        /// DocumentGuid
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        /// <summary>
        /// DocumentIdentifier
        /// </summary>
        [DisplayNameLocalized(32029)]
        [EntityLinkCellTemplate
        (
            "DocumentTypeId",
            DocTypeField.Value,
            "SerieId",
            "Number"
        )]
        [ColumnWidth(140)]
        public string DocumentIdentifier { get; set; }

        /// <summary>
        /// DocumentTypeId
        /// </summary>
        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        /// <summary>
        /// SerieId
        /// </summary>
        [Browsable(false)]
        public int SerieId { get; set; }

        /// <summary>
        /// Number
        /// </summary>
        [Browsable(false)]
        public int Number { get; set; }

        /// <summary>
        /// ExpiredDate
        /// </summary>
        [Browsable(false)]
        public DateTime ExpiredDate { get; set; }

        /// <summary>
        /// FullyCharged
        /// </summary>
        [Browsable(false)]
        public bool FullyCharged
        {
            get;
            set;
        }

        /// <summary>
        /// Credited
        /// </summary>
        [Browsable(false)]
        public bool Credited
        {
            get;
            set;
        }

        /// <summary>
        /// Inactive
        /// </summary>
        [Browsable(false)]
        public bool Inactive
        {
            get;
            set;
        }

        /// <summary>
        /// Filled in GetValuesFromDataTable from the contract's detail records; it is bound as the
        /// row's detail grid through the "Details" descriptor.
        /// </summary>
        public List<ItemContractDetailData> Details { get; set; }

        /// <summary>
        /// Contract Sales Price
        /// </summary>
        [DisplayNameLocalized(40298)]
        [AmountCellTemplate]
        public decimal ContractSalesPrice { get; set; }

        /// <summary>
        /// PCUCost
        /// </summary>
        [DisplayNameLocalized(40237)]
        [AmountCellTemplate]
        public decimal PCUCost { get; set; }

        /// <summary>
        /// PCUProfit
        /// </summary>
        [DisplayNameLocalized(40238)]
        [AmountCellTemplate]
        public decimal PCUProfit { get; set; }

        /// <summary>
        /// PCMCost
        /// </summary>
        [DisplayNameLocalized(40239)]
        [AmountCellTemplate]
        public decimal PCMCost { get; set; }

        /// <summary>
        /// PCMProfit
        /// </summary>
        [DisplayNameLocalized(40240)]
        [AmountCellTemplate]
        public decimal PCMProfit { get; set; }
    }

    /// <summary>
    /// One consumption line of a contract; its DetailState is computed from the spent and limit
    /// values.
    /// </summary>
    public class ItemContractDetailData
    {
        /// <summary>
        /// Detail Type
        /// </summary>
        [DisplayNameLocalized(40006)]
        [EnumCellTemplate(typeof(ItemContractDetailType), false)]
        [ColumnWidth(140)]
        public ItemContractDetailType DetailType { get; set; }
        /// <summary>
        /// Detail Item
        /// </summary>
        [DisplayNameLocalized(14181)]
        [ColumnWidth(140)]
        public string ItemDetailKeyId { get; set; }
        /// <summary>
        /// Detail Description
        /// </summary>
        [DisplayNameLocalized(40007)]
        [ColumnWidth(140)]
        public string ItemDescription { get; set; }

        /// <summary>
        /// Detail State
        /// </summary>
        [DisplayNameLocalized(40008)]
        [EnumCellTemplate(typeof(ItemContractDetailState), false)]
        [ColumnWidth(100)]
        public ItemContractDetailState DetailState
        {
            get
            {
                // The quantity check comes first, so a line at its quantity limit reports Full
                // even if its amount is also over the limit; a LimitQuantity of zero skips this
                // check, e.g. limit 5 and spent 5 gives Full, limit 0 never does.
                if (LimitQuantity != 0 && SpentQuantity >= LimitQuantity)
                {
                    return ItemContractDetailState.Full;
                }
                // The tolerance is one unit of the last decimal place. With 2 decimal places and
                // LimitAmount 50, error = 0.01, so a spent amount above 49.99 already counts as
                // FullValue.
                decimal error = (Decimal)(Math.Pow(10, -GlobalVars.GlobalCurrency.DecimalItemPlaces));
                // A LimitAmount of zero skips the amount check, so a line with both limits at zero
                // always reads Available.
                if (LimitAmount != 0 && SpentAmount + error > LimitAmount)
                {
                    return ItemContractDetailState.FullValue;
                }
                return ItemContractDetailState.Available;
            }
        }

        /// <summary>
        /// Spent Quantity
        /// </summary>
        [DisplayNameLocalized(40009)]
        [QuantityCellTemplate]
        [ColumnWidth(100)]
        public decimal SpentQuantity { get; set; }

        /// <summary>
        /// Limit Quantity
        /// </summary>
        [DisplayNameLocalized(40010)]
        [QuantityCellTemplate]
        [ColumnWidth(140)]
        public decimal LimitQuantity { get; set; }

        /// <summary>
        /// Spent Amount
        /// </summary>
        [DisplayNameLocalized(10153)]
        [AmountCellTemplate]
        [ColumnWidth(100)]
        public decimal SpentAmount { get; set; }

        /// <summary>
        /// Limit Amount
        /// </summary>
        [DisplayNameLocalized(31795)]
        [AmountCellTemplate]
        [ColumnWidth(100)]
        public decimal LimitAmount { get; set; }

        /// <summary>
        /// Record Guid
        /// </summary>
        [Browsable(false)]
        public Guid RecordGuid { get; set; }
    }

    /// <summary>
    /// Totals for one contract, keyed by contract Guid in the report's summary dictionary and shown
    /// for the selected row through ReportSummaryData.
    /// </summary>
    public class ItemContractSalesReportSummary
    {
        /// <summary>
        /// Contract Guid
        /// </summary>
        private Guid _contractGuid;
        public Guid ContractGuid
        {
            get { return _contractGuid; }
            set { _contractGuid = value; }
        }

        /// <summary>
        /// Expire Time
        /// </summary>
        private string _expireTimeHolder;
        public string ExpireTimeHolder
        {
            get { return _expireTimeHolder; }
            set { _expireTimeHolder = value; }
        }

        /// <summary>
        /// State
        /// </summary>
        private ItemContractState _state;
        public ItemContractState State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// TaxInclude
        /// </summary>
        private bool _taxInclude;
        public bool TaxInclude
        {
            get { return _taxInclude; }
            set { _taxInclude = value; }
        }

        /// <summary>
        /// Max Value
        /// </summary>
        private decimal _maxValue;
        public decimal MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        /// <summary>
        /// SpentAmount
        /// </summary>
        private decimal _spentAmount;
        public decimal SpentAmount
        {
            get { return _spentAmount; }
            set { _spentAmount = value; }
        }

        /// <summary>
        /// MaxQuantity
        /// </summary>
        private decimal _maxQuantity;
        public decimal MaxQuantity
        {
            get { return _maxQuantity; }
            set { _maxQuantity = value; }
        }

        /// <summary>
        /// SpentQuantity
        /// </summary>
        private decimal _spentQuantity;
        public decimal SpentQuantity
        {
            get { return _spentQuantity; }
            set { _spentQuantity = value; }
        }
    }
    #endregion

    /// <summary>
    /// The report data type attribute names ItemContractSalesBaseData, which is also what
    /// ValuesType returns and what Values holds.
    /// </summary>
    [ReportDataType(typeof(ItemContractSalesBaseData))]
    [ClassTranslation(39999)]
    public class ItemContractSalesByCustomerReport : ReportBase
    {
        private ObservableCollection<Column> _columns;
        private List<ObservableCollection<Column>> _detailColumns;
        /// <summary>
        /// Stays null until the first load completes through SetValues; SelectedSummary returns
        /// null while it is null.
        /// </summary>
        private List<ItemContractSalesBaseData> _values;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;

        private ReportParameter<Framework.Date> _initialDate;
        private ReportParameter<Framework.Date> _finalDate;
        private ReportParameterLookup<string, RalnoRa.Entities.Entity> _customer;
        /// <summary>
        /// Holds an ItemContractState value as an int, or -1 for all states; read in
        /// GetValuesFromDataTable to filter rows.
        /// </summary>
        private ReportParameterList<int> _state;
        /// <summary>
        /// Keyed by contract RecordGuid and created fresh on each load, holding one entry for every
        /// result row, including rows that the state filter leaves out of the list.
        /// </summary>
        private Dictionary<Guid, ItemContractSalesReportSummary> _summaries;

        private object _selectedItem;
        object _inactive;

        #region "Constructor"
        public ItemContractSalesByCustomerReport()
        {
            // Parameters are created before anything else, so the parameter groups are already in
            // place for the query and the widget.
            SetupParams();
            // Grid columns are derived from the attributes on the data types, such as localized
            // names, widths and cell templates; the detail list holds a single column set for
            // ItemContractDetailData.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemContractSalesBaseData));
            _detailColumns = new List<ObservableCollection<Column>>()
            {
                RalnoRa.Utils.Extensions.GetColumns(typeof (ItemContractDetailData)),
            };
        }

        private void SetupParams()
        {
            // Defaults to the first day of the current year at midnight.
            _initialDate = new ReportParameter<Framework.Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // Defaults to today at midnight; Refresh later keeps only the date part in yyyy-MM-dd
            // form.
            _finalDate = new ReportParameter<Framework.Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // An empty value means every customer: GetQuery then leaves the customer condition out
            // of the WHERE clause.
            _customer = new ReportParameterLookup<string, Entities.Entity>
            {
                Name = "Customer",
                Caption = Language.Translate(33025),
                Value = string.Empty,
                ParamHolder = "@p_customer",
                Dynamic = false,
                ShowOnWidget = true
            };

            // The default of -1 matches the first entry of LoadStateValuesParams, so no state
            // filter applies.
            _state = new ReportParameterList<int>
            {
                Name = "State",
                Description = Language.Translate(40011),
                Caption = Language.Translate(40011),
                Value = -1,
                ParamHolder = "@p_state",
                Dynamic = false,
                ShowOnWidget = true,
                ValueList = LoadStateValuesParams()
            };

            // Each parameter sits in its own group in this order: customer, state, then the date
            // range; the whole group list is passed to the data provider in Refresh.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(4235))
            {
                Parameters = new List<ReportParameter>(1) { _customer }
            });
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(30336))
            {
                Parameters = new List<ReportParameter>(1) { _state }
            });
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32908))
            {
                Parameters = new List<ReportParameter>(2) { _initialDate, _finalDate }
            });
        }

        /// <summary>
        /// Builds the state choice list: a -1 entry meaning all states, then one entry per
        /// ItemContractState value with its display name, in enum declaration order.
        /// </summary>
        private List<KeyValuePair<int, string>> LoadStateValuesParams()
        {
            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>();
            result.Add(new KeyValuePair<int, string>(-1, Language.Translate(14412)));
            foreach (ItemContractState enumValue in Enum.GetValues(typeof(ItemContractState)))
            {
                // The key is the enum value as an int, which is compared against the computed
                // contract state in GetValuesFromDataTable.
                result.Add(new KeyValuePair<int, string>((int)enumValue, EnumExtensions.GetEnumDisplayName(enumValue)));
            }
            return result;
        }
        #endregion

        #region Public Members

        public override string Name
        {
            get { return Language.Translate(39999); }
        }

        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get { return _bindingDetailDescriptor; }
            set
            {
                _bindingDetailDescriptor = value;
                // Raising the change lets the bound view pick up the new detail layout, which
                // Refresh rebuilds on every run.
                this.RaiseViewModelPropertyChanged("BindingDetailDescriptor");
            }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemContractSalesBaseData); }
        }

        /// <summary>
        /// Reloads the whole report; the ParamValue assignments must come before GetQuery, because
        /// GetQuery reads the customer ParamValue to choose its WHERE clause.
        /// </summary>
        public override void Refresh()
        {
            BuildDetaildescriptor();

            _customer.ParamValue = _customer.Value;

            // The yyyy-MM-dd form matches the Date(RecordDate) comparison in the WHERE clause, and
            // since the filter uses BETWEEN, both end dates are included.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            DataTable tabledetail = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // If the provider returns no table, the previous values stay in place, but the
            // refreshed event is still raised.
            if (tabledetail != null)
            {
                SetValues((List<ItemContractSalesBaseData>)GetValuesFromDataTable(tabledetail));
            }
            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Declares one detail grid bound to each row's Details property and typed as
        /// ItemContractDetailData.
        /// </summary>
        private void BuildDetaildescriptor()
        {
            var details = new ObservableCollection<DetailDescriptor>();
            var transactionDetails = new GridDetailDescriptor(
                "Details",
                typeof(ItemContractDetailData),
                Language.Translate(42984),
                true);

            details.Add(transactionDetails);

            this.BindingDetailDescriptor = details;
        }

        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();

            query.DataTableName = "ItemContractRecord";
            // With no customer chosen, the fragment is a single space, so the WHERE clause starts
            // directly with the date condition.
            var entityClause = (_customer.ParamValue != string.Empty) ? " ItemContractRec.EntityKeyId = @p_customer and " : " ";
            // Because DocHeaders is left-joined, a contract with no matching header has a NULL
            // InvoiceType, and the != comparison then fails in SQL, so such rows are dropped as
            // well as those whose InvoiceType is 'NC'.
            query.WhereClause = " where " + entityClause + " Date(ItemContractRec.RecordDate) between @initialDate and @finalDate and DocHeaders.InvoiceType != 'NC' ";
            
            // The joins fan out one row per referenced body, and GROUP BY Guid folds them back to
            // one row per contract while the cost sums add them up. Each cost is price times
            // reference quantity, with NULLs read as zero. Example: quantities 2 and 3 at average
            // costs 10 and 4 give 2*10+3*4=32, and a net amount of 100 gives an average-cost
            // profit of 68. The same is done with last cost prices.
            query.Sql =
                @"  Select 
	                            ItemContractRec.Guid,          
	                            ItemContractRec.ExpireTimeUnit,
	                            ItemContractRec.ExpireTime,
	                            ItemContractRec.Max_Value,
	                            ItemContractRec.TaxInclude,
	                            ItemContractRec.ItemKeyId,
	                            ItemContractRec.RecordDate,
                                ItemContractRec.TotalValue,
	                            ItemContractRec.EntityKeyId,
                                ItemContractRec.DocumentGuid,
                                ItemContractRec.FullyCharged,
                                ItemContractRec.Credited,
                                ItemContractRec.Inactive,
                                ItemContractRec.ExpiredDate,
	                            CONCAT(DocHeaders.DocumentKeyId, ' ', DocHeaders.SerieId, '/', DocHeaders.Number) AS DocumentIdentifier,
	                            DocHeaders.DocumentTypeId AS DocumentTypeId,
	                            DocHeaders.SerieId AS SerieId,
	                            DocHeaders.Number AS Number,
                                if(ItemContractRec.TaxInclude, DocHeaders.Total, DocHeaders.TotalIncome) AS ContractSalesPrice,
                                sum(ifnull(DocBodies.AverageCostPrice,0) * ifnull(refs.Quantity,0)) as TotalAverageCostPrice,
	                            sum(ifnull(DocBodies.LastCostPrice, 0) * ifnull(refs.Quantity,0)) as TotalCostPrice,
                                (DocHeaders.TotalNetAmount - sum(ifnull(DocBodies.AverageCostPrice,0) * ifnull(refs.Quantity,0))) as ProfitAverageCostPrice,
	                            (DocHeaders.TotalNetAmount - sum(ifnull(DocBodies.LastCostPrice,0) * ifnull(refs.Quantity,0))) as ProfitCostPrice
                            from ItemContractRecord as ItemContractRec
	                            left join DocumentsHeaders as DocHeaders on ItemContractRec.DocumentGuid = DocHeaders.Guid 
	                            left join documentsreferences as refs on refs.OriginDocumentGuid = ItemContractRec.Guid and refs.RelationType = 16
	                            left join DocumentsBodys as DocBodies on DocBodies.Guid = refs.DestinationBodyGuid
                        " + query.WhereClause + @" group by Guid order by DocHeaders.creationDate ; ";

            return query;
        }

        /// <summary>
        /// Maps each row into a contract, loads its details, applies the state filter and records
        /// its summary; the result is always a List of ItemContractSalesBaseData, which Refresh
        /// casts back.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ItemContractSalesBaseData> result = new List<ItemContractSalesBaseData>();
            this._summaries = new Dictionary<Guid, ItemContractSalesReportSummary>();
            // Any failure is logged and passed on to the caller, so the rows built before it are
            // never returned as if they were the whole report.
            try
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    ItemContractSalesBaseData contractSales = new ItemContractSalesBaseData();
                    // Each column is checked for DBNull before conversion; a NULL column leaves
                    // the property at its default, such as Guid.Empty, zero, false or
                    // DateTime.MinValue.
                    if (!row.IsNull("Guid"))
                    {
                        contractSales.RecordGuid = Guid.Parse(row["Guid"].ToString());
                    }
                    if (!row.IsNull("RecordDate"))
                    {
                        contractSales.RecordDate = Convert.ToDateTime(row["RecordDate"].ToString());
                    }
                    if (!row.IsNull("ExpireTimeUnit"))
                    {
                        contractSales.ExpireTimeUnit = (PeriodicityUnity)Convert.ToInt32(row["ExpireTimeUnit"].ToString());
                    }
                    if (!row.IsNull("ExpireTime"))
                    {
                        contractSales.ExpireTime = Convert.ToInt32(row["ExpireTime"].ToString());
                    }
                    if (!row.IsNull("Max_Value"))
                    {
                        contractSales.MaxValue = Convert.ToDecimal(row["Max_Value"].ToString());
                    }
                    if (!row.IsNull("TaxInclude"))
                    {
                        contractSales.TaxInclude = Convert.ToBoolean(row["TaxInclude"].ToString());
                    }
                    if (!row.IsNull("DocumentGuid"))
                    {
                        contractSales.DocumentGuid = Guid.Parse(row["DocumentGuid"].ToString());
                    }
                    if (!row.IsNull("DocumentIdentifier"))
                    {
                        contractSales.DocumentIdentifier = row["DocumentIdentifier"].ToString();
                    }
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        contractSales.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }
                    if (!row.IsNull("SerieId"))
                    {
                        contractSales.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }
                    if (!row.IsNull("Number"))
                    {
                        contractSales.Number = Convert.ToInt32(row["Number"].ToString());
                    }
                    if (!row.IsNull("ItemKeyId"))
                    {
                        contractSales.ItemKeyId = row["ItemKeyId"].ToString();
                    }
                    if (!row.IsNull("EntityKeyId"))
                    {
                        contractSales.EntityKeyId = row["EntityKeyId"].ToString();
                    }
                    if (!row.IsNull("TotalValue"))
                    {
                        // The record's TotalValue column becomes SpentAmount, which also feeds the
                        // computed ItemContractState.
                        contractSales.SpentAmount = Convert.ToDecimal(row["TotalValue"].ToString());
                    }
                    if (!row.IsNull("FullyCharged"))
                    {
                        contractSales.FullyCharged = Convert.ToBoolean(row["FullyCharged"].ToString());
                    }
                    if (!row.IsNull("Credited"))
                    {
                        contractSales.Credited = Convert.ToBoolean(row["Credited"].ToString());
                    }
                    if (!row.IsNull("Inactive"))
                    {
                        contractSales.Inactive = Convert.ToBoolean(row["Inactive"].ToString());
                    }
                    if (!row.IsNull("ExpiredDate"))
                    {
                        contractSales.ExpiredDate = Convert.ToDateTime(row["ExpiredDate"].ToString());
                    }

                    // One provider query per contract row, keyed by the contract Guid as a string;
                    // a row with a NULL Guid queries with the empty Guid.
                    ItemContractDetailRecordProvider detailProvider = new ItemContractDetailRecordProvider();
                    List<ItemContractDetailRecord> allDetails = detailProvider.GetAll(contractSales.RecordGuid.ToString());

                    contractSales.Details = new List<ItemContractDetailData>();
                    foreach (ItemContractDetailRecord detail in allDetails)
                    {
                        contractSales.Details.Add(new ItemContractDetailData
                        {
                            SpentAmount = detail.TotalValue,
                            SpentQuantity = detail.TotalQuantity,
                            LimitQuantity = detail.MaxQuantity,
                            LimitAmount = detail.MaxValue,
                            DetailType = detail.DetailType,
                            ItemDetailKeyId = detail.ComponentKeyId,
                            ItemDescription = detail.ComponentStringHolder,
                            RecordGuid = detail.RecordGuid
                        });
                    }

                    // An item key missing from the global item dictionary leaves the description empty.
                    if (contractSales.ItemKeyId != null && GlobalVars.GlobalDictionaryItems.ContainsKey(contractSales.ItemKeyId))
                    {
                        contractSales.ItemDescription = GlobalVars.GlobalDictionaryItems[contractSales.ItemKeyId].Description;
                    }
                    // The filter runs only after every field the state depends on has been set,
                    // since ItemContractState is computed from them.
                    if (_state.Value == -1 || (int)contractSales.ItemContractState == _state.Value)
                    {
                        result.Add(contractSales);
                    }

                    // These assignments come after the Add but still show in the result, because
                    // the list holds a reference to this same object.
                    if (!row.IsNull("ContractSalesPrice"))
                    {
                        contractSales.ContractSalesPrice = Convert.ToDecimal(row["ContractSalesPrice"].ToString());
                    }

                    if (!row.IsNull("TotalAverageCostPrice"))
                    {
                        contractSales.PCMCost = Convert.ToDecimal(row["TotalAverageCostPrice"].ToString());
                    }

                    if (!row.IsNull("TotalCostPrice"))
                    {
                        contractSales.PCUCost = Convert.ToDecimal(row["TotalCostPrice"].ToString());
                    }

                    if (!row.IsNull("ProfitAverageCostPrice"))
                    {
                        contractSales.PCMProfit = Convert.ToDecimal(row["ProfitAverageCostPrice"].ToString());
                    }

                    if (!row.IsNull("ProfitCostPrice"))
                    {
                        contractSales.PCUProfit = Convert.ToDecimal(row["ProfitCostPrice"].ToString());
                    }

                    // Dictionary.Add throws on a duplicate contract Guid, and that ends the load
                    // through the catch block, which passes it on.
                    _summaries.Add(contractSales.RecordGuid, new ItemContractSalesReportSummary()
                    {
                        ContractGuid = contractSales.RecordGuid,
                        ExpireTimeHolder = contractSales.ExpireTimeHolder,
                        MaxQuantity = contractSales.Details.Sum(d => d.LimitQuantity),
                        MaxValue = contractSales.MaxValue,
                        SpentAmount = contractSales.SpentAmount,
                        SpentQuantity = contractSales.Details.Sum(d => d.SpentQuantity),
                        State = contractSales.ItemContractState,
                        TaxInclude = contractSales.TaxInclude
                    });
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw;
            }
            return result;
        }

        public override void SetValues(IList values)
        {
            // The cast accepts only a List of ItemContractSalesBaseData, the type
            // GetValuesFromDataTable returns; any other list type throws InvalidCastException.
            this._values = (List<ItemContractSalesBaseData>)values;
        }

        public override string ReportGuid
        {
            get { return "187C0D37-D399-4DFD-B4B2-F2BA99216252"; }
        }

        [JsonIgnore]
        public override object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                // The change is raised under the summary property's name, so the summary panel
                // re-reads SelectedSummary for the new row.
                this.RaisePropertyChanged("ReportSummaryData");
            }
        }

        /// <summary>
        /// Finds the summary for the selected row, whether it is a contract row or a detail row, by
        /// the row's RecordGuid; a detail row matches only when its RecordGuid is a key in the
        /// dictionary, which holds contract Guids.
        /// </summary>
        public ItemContractSalesReportSummary SelectedSummary
        {

            get
            {
                if (_values == null)
                    return null;

                ItemContractSalesReportSummary result = null;

                if (_summaries != null && SelectedItem != null)
                {

                    if (SelectedItem is ItemContractSalesBaseData
                        && _summaries.ContainsKey((SelectedItem as ItemContractSalesBaseData).RecordGuid))
                    {

                        result = _summaries[(SelectedItem as ItemContractSalesBaseData).RecordGuid];
                    }
                    else if (SelectedItem is ItemContractDetailData
                        && _summaries.ContainsKey((SelectedItem as ItemContractDetailData).RecordGuid))
                    {

                        result = _summaries[(SelectedItem as ItemContractDetailData).RecordGuid];
                    }
                }
                else if (_values.Count > 0)
                {
                    // With no selection, the first row is selected; this read still returns null,
                    // and the change raised by the setter prompts a second read that finds the
                    // summary.
                    SelectedItem = _values[0];
                }

                return result;
            }
        }

        public override object ReportSummaryData
        {
            get
            {
                return this.SelectedSummary;
            }
        }

        #endregion

        #region "Menu Methods"

        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup result = new MenuGroup("ItemContractSalesReportOptions", Language.Translate(4185));
            // The button reference is kept in _inactive; the command runs
            // InactivateSelectedContract and is enabled by CanExecute.
            _inactive = result.AppendMenuButton(
                viewId: viewId,
                name: "lockTransaction",
                caption: Language.Translate(42986),
                parameter: new CommandParameter("lock"),
                imagePath16: "16x16/document-lock.png",
                imagePath32: "32x32/document-lock.png",
                execute: this.InactivateSelectedContract,
                buttonStyleContext: null,
                canExecute: this.CanExecute);

            return result;
        }

        /// <summary>
        /// Disables the command when nothing is selected, or when the single selected contract row
        /// is already inactive; detail rows and multi-row selections stay enabled.
        /// </summary>
        private bool CanExecute(CommandParameter obj)
        {

            if (this.SelectedItem == null)
            {
                if (this.SelectedItems == null || this.SelectedItems.Count == 0)
                {
                    return false;
                }
            }
            if (this.SelectedItem is ItemContractSalesBaseData && (this.SelectedItem as ItemContractSalesBaseData).Inactive == true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks contracts inactive through the record provider, then shows a result message and
        /// reloads the report when the provider reports updated Guids.
        /// </summary>
        private void InactivateSelectedContract(CommandParameter obj)
        {
            if (this.SelectedItem == null)
            {
                if (this.SelectedItems == null || this.SelectedItems.Count == 0)
                {
                    return;
                }
            }

            ItemContractRecordProvider itemContractProvider = new ItemContractRecordProvider();
            List<Guid> updated = new List<Guid>();
            // With more than one row selected, each selected contract row is sent on its own, and
            // rows of any other type are skipped.
            if (this.SelectedItems != null && this.SelectedItems.Count > 1)
            {
                foreach (object selected in this.SelectedItems)
                {
                    var salesData = selected as ItemContractSalesBaseData;
                    if (salesData != null)
                    {
                        updated = itemContractProvider.SetInactiveContract(salesData.RecordGuid, false);
                    }
                }
            }
            else if (this.SelectedItem != null)
            {
                // With one row, either a contract row or a detail row is sent by its RecordGuid;
                // an object of any other type leaves the update list empty.
                if (this.SelectedItem is ItemContractSalesBaseData)
                {
                    var record = this.SelectedItem as ItemContractSalesBaseData;
                    updated = itemContractProvider.SetInactiveContract(record.RecordGuid, false);
                }
                else if (this.SelectedItem is ItemContractDetailData)
                {
                    var record = this.SelectedItem as ItemContractDetailData;
                    updated = itemContractProvider.SetInactiveContract(record.RecordGuid, false);
                }
            }

            // display message
            if (updated.Count > 0)
            {
                // A reload follows the info message so that the grid, states and summaries reflect
                // the new inactive flags.
                MessageDispatcher.ViewMessage(ViewMessageImage.Info, Language.Translate(42987), Language.Translate(42988));
                this.Refresh();
            }
            else
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(42987), Language.Translate(42990));
            }

        }
        #endregion
    }
}
