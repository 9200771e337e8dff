/*
 * Builds a sales report over item contract records, filtered by a customer lookup, a state list
 * and a date range. Refresh copies the parameter values into their query values and runs the SQL
 * from GetQuery through the report data provider. It then hands the resulting table to
 * GetValuesFromDataTable, which turns each row into an ItemContractSalesData with its detail lines
 * and keeps the rows matching the chosen state. The same pass stores one summary per contract
 * record in a dictionary keyed by record Guid, and SelectedSummary reads it for whichever contract
 * or detail row is selected. A menu button marks the selected contracts inactive through the
 * contract record provider.
 */
#region Usings

using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

#endregion Usings

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(ItemContractSalesData))]
    [ClassTranslation(40000)]
    public class ItemContractSalesReport : ReportBase
    {
        #region Properties

        /// <summary>
        /// Main grid columns generated from ItemContractSalesData; set once in the constructor.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Column sets for the detail grids; the constructor adds just one, generated from
        /// ItemContractDetailData.
        /// </summary>
        private List<ObservableCollection<Column>> _detailColumns;
        /// <summary>
        /// Rows currently shown; replaced by SetValues and null until a refresh gets a table back
        /// from the provider.
        /// </summary>
        private List<ItemContractSalesData> _values;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterLookup<string, Entity> _customer;
        private ReportParameterList<int> _state;
        /// <summary>
        /// Summary per contract record, keyed by RecordGuid; rebuilt on every
        /// GetValuesFromDataTable call, with entries for all rows, including those the state filter
        /// drops.
        /// </summary>
        private Dictionary<Guid, ItemContractSalesReportSummary> _summaries;
        private object _selectedItem;

        /// <summary>
        /// Menu button created by GetMenuOptions; overwritten each time that method runs.
        /// </summary>
        private MenuButton _inactive;

        #endregion Properties

        #region Report & Param Management

        /// <summary>
        /// Sets up the parameters, then the main grid columns and a single detail column set for
        /// ItemContractDetailData rows.
        /// </summary>
        public ItemContractSalesReport() : base()
        {
            this.SetupParams();
            this.AutoGenerate = true;

            this._columns = typeof(ItemContractSalesData).GetColumns();
            this._detailColumns = new List<ObservableCollection<Column>>
            {
                typeof(ItemContractDetailData).GetColumns()
            };
        }

        private void SetupParams()
        {
            // Defaults to the first of January of the current year; with the end date defaulting
            // to today at midnight, the range covers the year so far.
            this._initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = new DateTime(DateTime.Now.Year, 1, 1),
                ParamHolder = "@initialDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            this._finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day),
                ParamHolder = "@finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // An empty value means no customer filter, because GetQuery adds the EntityKeyId
            // condition only when ParamValue is not empty.
            this._customer = new ReportParameterLookup<string, Entity>
            {
                Name = "Customer",
                Caption = Language.Translate(33025),
                Value = string.Empty,
                ParamHolder = "@p_customer",
                Dynamic = false,
                ShowOnWidget = true
            };

            // -1 is the entry LoadStateValuesParams puts first, and it keeps every state. The
            // filter is applied in GetValuesFromDataTable, not in the SQL, which never uses
            // @p_state.
            this._state = new ReportParameterList<int>
            {
                Name = "State",
                Description = Language.Translate(40011),
                Caption = Language.Translate(40011),
                Value = -1,
                ParamHolder = "@p_state",
                Dynamic = false,
                ShowOnWidget = true,
                ValueList = this.LoadStateValuesParams()
            };

            // Three groups are added in this order: customer, state, then the date range;
            // ExecuteQuery receives all of them together with the query.
            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(4235))
            {
                Parameters = new List<ReportParameter>(1) { this._customer }
            });

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(30336))
            {
                Parameters = new List<ReportParameter>(1) { this._state }
            });

            this.ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32908))
            {
                Parameters = new List<ReportParameter>(2) { this._initialDate, this._finalDate }
            });
        }

        /// <summary>
        /// Builds the state choices: -1 first with a translated label, then one entry per
        /// ItemContractState value with its display name, ordered by the enum's underlying values.
        /// </summary>
        private List<KeyValuePair<int, string>> LoadStateValuesParams()
        {
            List<KeyValuePair<int, string>> paramValues = new List<KeyValuePair<int, string>>();
            paramValues.Add(new KeyValuePair<int, string>(-1, Language.Translate(14412)));

            foreach (ItemContractState state in Enum.GetValues(typeof(ItemContractState)))
            {
                paramValues.Add(new KeyValuePair<int, string>((int) state, state.GetEnumDisplayName()));
            }

            return paramValues;
        }

        public override string Name
        {
            get { return Language.Translate(39999); }
        }

        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get
            {
                return this._bindingDetailDescriptor;
            }
            set
            {
                this._bindingDetailDescriptor = value;
                this.RaiseViewModelPropertyChanged("BindingDetailDescriptor");
            }
        }

        public override IList Values
        {
            get
            {
                return this._values;
            }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemContractSalesData); }
        }

        /// <summary>
        /// Order matters: the ParamValue fields must be filled before GetQuery, which reads them
        /// straight into the where clause. The dates become year-month-day text to compare with
        /// Date(RecordDate). When the provider returns null the previous rows stay, but
        /// ReportRefreshed is raised either way.
        /// </summary>
        public override void Refresh()
        {
            this.BuildDetaildescriptor();
            this._customer.ParamValue = this._customer.Value;
            this._initialDate.ParamValue = this._initialDate.Value.ToString("yyyy-MM-dd");
            this._finalDate.ParamValue = this._finalDate.Value.ToString("yyyy-MM-dd");

            DataTable userData = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
            if(userData != null)
            {
                this.SetValues(this.GetValuesFromDataTable(userData) as List<ItemContractSalesData>);
            }

            if(this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Replaces the descriptor collection on each refresh with one grid detail named Details.
        /// That name matches the Details list GetValuesFromDataTable fills with
        /// ItemContractDetailData rows, and the property setter raises the change notice.
        /// </summary>
        private void BuildDetaildescriptor()
        {
            ObservableCollection < DetailDescriptor > detailDescriptors = new ObservableCollection<DetailDescriptor>();

            detailDescriptors.Add(new GridDetailDescriptor("Details", typeof(ItemContractDetailData), Language.Translate(13539), true));
            this.BindingDetailDescriptor = detailDescriptors;
        }

        #endregion Report & Param Management

        #region Query & Datamanipulation

        /// <summary>
        /// Picks SQL dialect pieces by IniFile.DbType: for 2 the identifier uses || and the price a
        /// case expression, otherwise concat and if(). Both join DocumentKeyId, a space, SerieId, a
        /// slash and Number; key A, serie 1 and number 25 give A 1/25.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            string documentIdentifierHolder;
            string valueCalc;

            if (IniFile.DbType == 2)
            {
                documentIdentifierHolder = "(DocHeaders.DocumentKeyId || ' ' || DocHeaders.SerieId || '/' || DocHeaders.Number)";
                // ContractSalesPrice is the header Total when TaxInclude is set and TotalIncome
                // otherwise; with Total 123 and TotalIncome 100, a contract with TaxInclude 1
                // reports 123.
                valueCalc = @"case when ItemContractRec.TaxInclude = 1 then DocHeaders.Total else DocHeaders.TotalIncome end";
            }
            else
            {
                documentIdentifierHolder = "concat(DocHeaders.DocumentKeyId, ' ', DocHeaders.SerieId, '/', DocHeaders.Number)";
                valueCalc = "if(ItemContractRec.TaxInclude, DocHeaders.Total, DocHeaders.TotalIncome)";
            }

            ReportQuery reportQuery = new ReportQuery();
            reportQuery.DataTableName = "ItemContractRecord";
            string customer = "";

            // The customer condition ends with "and" so it chains onto the date condition; without
            // a customer only a space is inserted and the clause starts with the date range.
            if (this._customer.ParamValue != string.Empty)
            {
                customer = " ItemContractRec.EntityKeyId = @p_customer and ";
            }
            else
            {
                customer = " ";
            }

            // The dates go into the text as quoted literals, while the customer goes through the
            // @p_customer placeholder. Rows whose header InvoiceType is NC are left out.
            reportQuery.WhereClause = " where " + customer +
                                 " Date(ItemContractRec.RecordDate) between '" + this._initialDate.ParamValue + "' and '" + this._finalDate.ParamValue + "' and DocHeaders.InvoiceType != 'NC'  ";

            // Cost is the sum of cost price times quantity over the bodies linked through relation
            // type 16. Profit is TotalNetAmount minus that cost. For example, a net of 100 with
            // two linked lines costing 10 x 3 and 5 x 2 gives a cost of 40 and a profit of 60.
            // Rows are grouped per contract record.
            reportQuery.Sql =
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
	                            " + documentIdentifierHolder + @" AS DocumentIdentifier,
	                            DocHeaders.DocumentTypeId AS DocumentTypeId,
	                            DocHeaders.SerieId AS SerieId,
	                            DocHeaders.Number AS Number,
                                "+ valueCalc + @" AS ContractSalesPrice,
                                sum(ifnull(DocBodies.AverageCostPrice,0) * ifnull(refs.Quantity,0)) as TotalAverageCostPrice,
	                            sum(ifnull(DocBodies.LastCostPrice, 0) * ifnull(refs.Quantity,0)) as TotalCostPrice,
                                (DocHeaders.TotalNetAmount - sum(ifnull(DocBodies.AverageCostPrice,0) * ifnull(refs.Quantity,0))) as ProfitAverageCostPrice,
	                            (DocHeaders.TotalNetAmount - sum(ifnull(DocBodies.LastCostPrice,0) * ifnull(refs.Quantity,0))) as ProfitCostPrice
                            from ItemContractRecord as ItemContractRec
	                            left join DocumentsHeaders as DocHeaders on ItemContractRec.DocumentGuid = DocHeaders.Guid 
	                            left join documentsreferences as refs on refs.OriginDocumentGuid = ItemContractRec.Guid and refs.RelationType = 16
	                            left join DocumentsBodys as DocBodies on DocBodies.Guid = refs.DestinationBodyGuid

                        " + reportQuery.WhereClause + @" group by ItemContractRec.Guid order by DocHeaders.creationDate  ;";

            return reportQuery;
        }

        /// <summary>
        /// Builds one ItemContractSalesData per row. Each column is read only when it is not
        /// DBNull, so missing values keep the property defaults. Every value goes through ToString
        /// before Convert or Guid.Parse, and Convert parses decimals and dates with the current
        /// culture.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List < ItemContractSalesData > contracts = new List<ItemContractSalesData>();
            // Replaced before the loop, so if a row throws, the dictionary holds only the rows
            // read before it.
            this._summaries = new Dictionary<Guid, ItemContractSalesReportSummary>();

            try
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    ItemContractSalesData contract = new ItemContractSalesData();

                    if (row.IsNull("Guid") == false)
                    {
                        contract.RecordGuid = Guid.Parse(row["Guid"].ToString());
                    }

                    if (row.IsNull("RecordDate") == false)
                    {
                        contract.RecordDate = Convert.ToDateTime(row["RecordDate"].ToString());
                    }
                    

                    if (row.IsNull("ExpireTimeUnit") == false)
                    {
                        contract.ExpireTimeUnit = (PeriodicityUnity)Convert.ToInt32(row["ExpireTimeUnit"].ToString());
                    }

                    if (row.IsNull("ExpireTime") == false)
                    {
                        contract.ExpireTime = Convert.ToInt32(row["ExpireTime"].ToString());
                    }
                    

                    if (row.IsNull("Max_Value") == false)
                    {
                        contract.MaxValue = Convert.ToDecimal(row["Max_Value"].ToString());
                    }

                    if (row.IsNull("TaxInclude") == false)
                    {
                        contract.TaxInclude = Convert.ToBoolean(row["TaxInclude"].ToString());
                    }
                    
                    
                    if (row.IsNull("DocumentGuid") == false)
                    {
                        contract.DocumentGuid = Guid.Parse(row["DocumentGuid"].ToString());
                    }

                    if (row.IsNull("DocumentIdentifier") == false)
                    {
                        contract.DocumentIdentifier = row["DocumentIdentifier"].ToString();
                    }

                    if (row.IsNull("DocumentTypeId") == false)
                    {
                        contract.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                    }

                    if (row.IsNull("SerieId") == false)
                    {
                        contract.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                    }

                    if (row.IsNull("Number") == false)
                    {
                        contract.Number = Convert.ToInt32(row["Number"].ToString());
                    }
                    

                    if (row.IsNull("ItemKeyId") == false)
                    {
                        contract.ItemKeyId = row["ItemKeyId"].ToString();                        
                    }
                    

                    if (row.IsNull("EntityKeyId") == false)
                    {
                        contract.EntityKeyId = row["EntityKeyId"].ToString();
                    }
                    

                    if (row.IsNull("TotalValue") == false)
                    {
                        contract.SpentAmount = Convert.ToDecimal(row["TotalValue"].ToString());
                    }
                    

                    if (row.IsNull("FullyCharged") == false)
                    {
                        contract.FullyCharged = Convert.ToBoolean(row["FullyCharged"].ToString());
                    }

                    if (row.IsNull("Credited") == false)
                    {
                        contract.Credited = Convert.ToBoolean(row["Credited"].ToString());
                    }

                    if (row.IsNull("Inactive") == false)
                    {
                        contract.Inactive = Convert.ToBoolean(row["Inactive"].ToString());
                    }

                    if (row.IsNull("ExpiredDate") == false)
                    {
                        contract.ExpiredDate = Convert.ToDateTime(row["ExpiredDate"].ToString());
                    }


                    // Loads the record's detail lines, which the summary built further down sums:
                    // detail limits 5 and 3 with spent quantities 2 and 1 give MaxQuantity 8 and
                    // SpentQuantity 3.
                    if (contract.RecordGuid != null)
                    {
                        // One provider call per row, by the record Guid's text. Each detail
                        // carries its RecordGuid, which SelectedSummary looks up in the summaries.
                        List<ItemContractDetailRecord> details = new ItemContractDetailRecordProvider().GetAll(contract.RecordGuid.ToString());
                        contract.Details = new List<ItemContractDetailData>();
                        foreach (ItemContractDetailRecord detail in details)
                        {
                            contract.Details.Add(new ItemContractDetailData()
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
                    }

                    if (contract.ItemKeyId != null && GlobalVars.GlobalDictionaryItems.ContainsKey(contract.ItemKeyId))
                    {
                        // The item description is looked up in the global item dictionary by key;
                        // a key it does not hold leaves the description empty.
                        contract.ItemDescription = GlobalVars.GlobalDictionaryItems[contract.ItemKeyId].Description;
                    }

                    // -1 keeps every row; otherwise the row's ItemContractState must equal the
                    // chosen value. The contract is added before its price and cost fields are set
                    // below, but the list holds the same object, so those values still appear.
                    if (this._state.Value == -1 || (int)contract.ItemContractState == this._state.Value)
                    {
                        contracts.Add(contract);
                    }

                    // Cost and profit come from the grouped SQL sums: the PCM fields take the
                    // average-cost figures and the PCU fields the last-cost figures.
                    if (row.IsNull("ContractSalesPrice") == false)
                    {
                        contract.ContractSalesPrice = Convert.ToDecimal(row["ContractSalesPrice"].ToString());
                    }

                    if (row.IsNull("TotalAverageCostPrice") == false)
                    {
                        contract.PCMCost = Convert.ToDecimal(row["TotalAverageCostPrice"].ToString());
                    }

                    if (row.IsNull("TotalCostPrice") == false)
                    {
                        contract.PCUCost = Convert.ToDecimal(row["TotalCostPrice"].ToString());
                    }

                    if (row.IsNull("ProfitAverageCostPrice") == false)
                    {
                        contract.PCMProfit = Convert.ToDecimal(row["ProfitAverageCostPrice"].ToString());
                    }

                    if (row.IsNull("ProfitCostPrice") == false)
                    {
                        contract.PCUProfit = Convert.ToDecimal(row["ProfitCostPrice"].ToString());
                    }

                    // Dictionary.Add throws when a RecordGuid appears twice. The catch below then
                    // logs the error and passes it on.
                    this._summaries.Add(contract.RecordGuid, new ItemContractSalesReportSummary()
                    {
                        ContractGuid = contract.RecordGuid,
                        ExpireTimeHolder = contract.ExpireTimeHolder,
                        MaxQuantity = contract.Details.Sum(d => d.LimitQuantity),
                        MaxValue = contract.MaxValue,
                        SpentAmount = contract.SpentAmount,
                        SpentQuantity = contract.Details.Sum(d => d.SpentQuantity),
                        State = contract.ItemContractState,
                        TaxInclude = contract.TaxInclude
                    });                    
                }    
            }
            catch(Exception ex)
            {
                // Logs and rethrows with the original stack. Refresh does not catch it, so the
                // exception reaches Refresh's caller and ReportRefreshed is not raised.
                Log.Write(ex);
                throw;
            }

            return contracts;
        }

        /// <summary>
        /// The as cast yields null for any list that is not a List&lt;ItemContractSalesData&gt;,
        /// which SelectedSummary then treats as no data.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = values as List<ItemContractSalesData>;
        }

        public override string ReportGuid
        {
            get => "187C0D37-D399-4DFD-B4B2-F2BA99216253";
        }

        #endregion Query & Datamanipulation

        #region Summary Logic

        /// <summary>
        /// Excluded from JSON serialization. Setting it raises the change notice for
        /// ReportSummaryData rather than SelectedItem, so bindings reread SelectedSummary for the
        /// new row.
        /// </summary>
        [JsonIgnore]
        public override object SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                this._selectedItem = value;
                this.RaisePropertyChanged("ReportSummaryData");
            }
        }

        /// <summary>
        /// Maps the selection to its contract summary: a contract row and its detail rows both
        /// resolve through RecordGuid. With rows loaded but nothing selected, the getter selects
        /// the first row and raises the ReportSummaryData notice. That read still returns null, and
        /// the next read returns the first row's summary. Any other selected type gives null.
        /// </summary>
        public ItemContractSalesReportSummary SelectedSummary
        {
            get
            {
                if (this._values == null)
                {
                    return null;
                }

                ItemContractSalesReportSummary data = null;
                if (this._summaries != null && this.SelectedItem != null)
                {
                    if (this.SelectedItem is ItemContractSalesData && this._summaries.ContainsKey((this.SelectedItem as ItemContractSalesData).RecordGuid))
                    {
                        data = this._summaries[(this.SelectedItem as ItemContractSalesData).RecordGuid];
                    }
                    else if (this.SelectedItem is ItemContractDetailData && this._summaries.ContainsKey((this.SelectedItem as ItemContractDetailData).RecordGuid))
                    {
                        data = this._summaries[(this.SelectedItem as ItemContractDetailData).RecordGuid];
                    }
                }
                else if (this._values.Count > 0)
                {
                    this.SelectedItem = this._values[0];
                }

                return data;
            }
        }

        /// <summary>
        /// Summary panel data; reading it can change SelectedItem, as SelectedSummary does when
        /// nothing is selected.
        /// </summary>
        public override object ReportSummaryData => this.SelectedSummary;

        #endregion Summary Logic

        #region Menu Options

        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a group with a single lock button that runs InactivateSelectedContract and is
        /// enabled through CanExecute; the button is also kept in _inactive.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
          
            MenuGroup menuGroup = new MenuGroup("ItemContractSalesReportOptions", Language.Translate(4185));

            this._inactive = RalnoRa.GC.Reports.Utils.Extensions.AppendMenuButton(
                 menuGroup, viewId, "lockTransaction", Language.Translate(42991),
                 new CommandParameter("lock"), "16x16/document-lock.png", "32x32/document-lock.png",
                 this.InactivateSelectedContract,
                 null,
                 this.CanExecute
            );

            return menuGroup;
        }

        /// <summary>
        /// Disabled when there is neither a current item nor any multi-selection, and when the
        /// current item is an already inactive ItemContractSalesBaseData. Anything else enables it,
        /// such as a detail row or a multi-selection with no current item.
        /// </summary>
        private bool CanExecute(CommandParameter obj)
        {
            //check if selectedItem or if selectedItems not null count > 0
            if (this.SelectedItem == null)
                if (this.SelectedItems == null || this.SelectedItems.Count == 0)
                    return false;
            
            if(this.SelectedItem is ItemContractSalesBaseData && (this.SelectedItem as ItemContractSalesBaseData).Inactive == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With more than one selected row, each is taken as an ItemContractSalesData and passed to
        /// SetInactiveContract with false, and visitedGuids keeps the list from the last call. A
        /// single selection uses the RecordGuid of a contract or detail row.
        /// </summary>
        private void InactivateSelectedContract(CommandParameter obj)
        {
            //check if selectedItem or if selectedItems not null count > 0
            if (this.SelectedItem == null)
                if (this.SelectedItems == null || this.SelectedItems.Count == 0)
                    return;

            ItemContractRecordProvider contractProvider = new ItemContractRecordProvider();

            List<Guid> visitedGuids = new List<Guid>();

            if (this.SelectedItems != null && this.SelectedItems.Count > 1)
            {
                foreach (object item in this.SelectedItems)
                {
                    ItemContractSalesData data = item as ItemContractSalesData;

                    visitedGuids = contractProvider.SetInactiveContract(data.RecordGuid, false);
                }
            }
            else if (this.SelectedItem != null)
            {
                if (this.SelectedItem is ItemContractSalesBaseData)
                {

                    ItemContractSalesBaseData data = this.SelectedItem as ItemContractSalesBaseData;

                    visitedGuids = contractProvider.SetInactiveContract(data.RecordGuid, false);
                }
                else if (this.SelectedItem is ItemContractDetailData)
                {
                    ItemContractDetailData data = this.SelectedItem as ItemContractDetailData;

                    visitedGuids = contractProvider.SetInactiveContract(data.RecordGuid, false);
                }
            }

            // A non-empty Guid list from the provider shows the Ok message, and an empty one the
            // Info message.
            if (visitedGuids.Count > 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Ok, Language.Translate(42992), Language.Translate(42993));
            }
            else
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Info, Language.Translate(42992), Language.Translate(42994));
            }
        }

        #endregion Menu Options
    }
}
