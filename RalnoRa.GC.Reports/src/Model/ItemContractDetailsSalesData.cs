/*
 * Defines two contract-consumption reports and their row types. Each report builds a SQL query
 * from its customer and item-contract parameters and turns the returned DataTable into typed rows.
 * Rows start from document body lines, joined through document references to contract detail
 * records and then to the contract, so each row is one document line with the limits and totals of
 * the contract it counted against. Parameters are created in the constructor, GetQuery reads their
 * current values on every call, GetValuesFromDataTable maps columns by alias name, and SetValues
 * stores the list that Values exposes. ItemContractDetailSalesReport keeps only lines tied to a
 * contract and adds the contract's customer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// Row type for one document line and the contract detail it consumed. Most properties are
    /// plain copies of query columns. ContractState and DetailState are recomputed from those
    /// copies each time they are read. DetailAmount switches between the gross and net value
    /// depending on TaxInclude.
    /// </summary>
    public class ItemContractDetailsSalesBaseData
    {

        private string _itemKeyId;
        private decimal _limitQuantity;
        private decimal _usedQuantity;
        /// <summary>
        /// Gross line amount, written only through the DetailAmount setter.
        /// </summary>
        private decimal _detailValue;
        private decimal _usedAmount;
        private decimal _detailQuantity;
        private string _itemDetailKeyId;
        /// <summary>
        /// Net line amount, written through DetailNetAmount and returned by DetailAmount when
        /// TaxInclude is false.
        /// </summary>
        private decimal _detailNetValue;
        private decimal _limitAmount;

        /// <summary>
        /// The string given to EntityType, contract.ItemKeyId, is the same alias-qualified column
        /// that GetQuery selects as ItemKeyId.
        /// </summary>
        [DisplayNameLocalized(40012)]
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [EntityType(typeof(ItemBE), "contract.ItemKeyId", true)]
        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        [DisplayNameLocalized(40000)]
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(40013)]
        [EntityLinkCellTemplate("ContractDocumentTypeId", DocTypeField.DocumentTypes, "ContractSerieId", "ContractNumber", NullText = "Nenhum Detalhe Consumido")]
        public string ContractDocumentIdentifier { get; set; }

        [Browsable(false)]
        public int ContractDocumentTypeId { get; set; }

        [Browsable(false)]
        public int ContractSerieId { get; set; }

        [Browsable(false)]
        public int ContractNumber { get; set; }

        [DisplayNameLocalized(33460)]
        [DateCellTemplate(true, false)]
        public DateTime ContractConsumptionDate { get; set; }

        [DisplayNameLocalized(40015)]
        [EnumCellTemplate(typeof(ItemContractState), false, false)]
        public ItemContractState ContractState
        {
            // Has no setter and no backing field, so the value is always derived from the five
            // contract fields at read time. A row whose contract columns were null keeps the
            // defaults for those fields (DateTime.MinValue, false, 0), and the helper receives
            // those defaults.
            get { return ItemContractManagerHelper.ContractState(ExpiredDate, FullyCharged, Inactive, ContractMaxValue, ContractSpentAmount); }

        }

        [DisplayNameLocalized(35461)]
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemDetailKeyId", NullText = "Nenhum Detalhe Consumido")]
        [EntityType(typeof(ItemBE), "bodies.ItemKeyId", true)]
        public string ItemDetailKeyId
        {
            get { return _itemDetailKeyId; }
            set { _itemDetailKeyId = value; }
        }

        [DisplayNameLocalized(40016)]
        [EnumCellTemplate(typeof(ItemContractDetailState), false, false)]
        public ItemContractDetailState DetailState
        {
            // Derived on each read from the detail's limit and spent values. Those four properties
            // must be filled before the state is shown, because nothing caches the result.
            get { return ItemContractManagerHelper.ContractDetailState(LimitQuantity, SpentQuantity, LimitAmount, SpentAmount); }

        }

        [DisplayNameLocalized(40009)]
        [QuantityCellTemplate]
        public decimal DetailQuantity { get { return _detailQuantity; } set { _detailQuantity = value; } }

        [DisplayNameLocalized(40010)]
        [QuantityCellTemplate]
        public decimal LimitQuantity { get { return _limitQuantity; } set { _limitQuantity = value; } }

        [Browsable(false)]
        public decimal SpentQuantity { get { return _usedQuantity; } set { _usedQuantity = value; } }

        [DisplayNameLocalized(39466)]
        [AmountCellTemplate]
        public decimal DetailAmount { get { return TaxInclude ? _detailValue : _detailNetValue; } set { _detailValue = value; } }

        [DisplayNameLocalized(40017)]
        [AmountCellTemplate]
        public decimal LimitAmount { get { return _limitAmount; } set { _limitAmount = value; } }


        [Browsable(false)]
        public decimal SpentAmount { get { return _usedAmount; } set { _usedAmount = value; } }

        [Browsable(false)]
        public DateTime ExpiredDate { get; set; }

        [Browsable(false)]
        public bool FullyCharged { get; set; }

        [Browsable(false)]
        public bool Inactive { get; set; }

        [Browsable(false)]
        public decimal ContractMaxValue { get; set; }

        [Browsable(false)]
        public decimal ContractSpentAmount { get; set; }

        [Browsable(false)]
        public decimal DetailNetAmount { get { return _detailNetValue; } set { _detailNetValue = value; } }

        /// <summary>
        /// Only code in this assembly can set it. Both readers copy it from contract.TaxInclude,
        /// and DetailAmount depends on it.
        /// </summary>
        [Browsable(false)]
        public bool TaxInclude { get; internal set; }

        /// <summary>
        /// Shows the text built by the documentIdentifier expression in GetQuery. The three hidden
        /// properties that follow carry the type, series and number named in the template.
        /// </summary>
        [DisplayNameLocalized(32029)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.DocumentTypes, "SerieId", "Number", NullText = "Nenhum Detalhe Consumido")]
        public string DocumentIdentifier { get; set; }

        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        public int SerieId { get; set; }

        [Browsable(false)]
        public int Number { get; set; }
    }

    /// <summary>
    /// Report over ItemContractDetailsSalesBaseData rows. It applies no contract filter of its own,
    /// so without parameters it lists every document line, including lines with no contract
    /// reference.
    /// </summary>
    [ReportDataType(typeof(ItemContractDetailsSalesBaseData))]
    public class ItemContractDetailSalesByCustomerReport : ReportBase
    {

        private List<ItemContractDetailsSalesBaseData> _values = new List<ItemContractDetailsSalesBaseData>();
        private ObservableCollection<Framework.Column> _columns;
        private ReportParameterList<string> _contractItems;
        private ReportParameterLookup<string, Entity> _customer;

        /// <summary>
        /// SetupParams runs first so that both parameter objects and their groups exist before the
        /// report is used. The column list is then taken from the row type.
        /// </summary>
        public ItemContractDetailSalesByCustomerReport()
        {
            SetupParams();
            _columns = Utils.Extensions.GetColumns(typeof(ItemContractDetailsSalesBaseData));
        }

        private void SetupParams()
        {
            // The default value "all" matches the first entry from populateContractItems and the
            // test in GetQuery. With that value, no item condition is added.
            _contractItems = new ReportParameterList<string>
            {
                Name = "Item",
                Caption = Language.Translate(40012),
                ParamHolder = "@p_itemContract",
                Value = "all",
                Dynamic = false,
                ShowOnWidget = true,
                ValueList = populateContractItems()
            };

            // An empty value means no customer filter, because GetQuery compares ParamValue with
            // string.Empty.
            _customer = new ReportParameterLookup<string, Entity>
            {
                Name = "Customer",
                Caption = Language.Translate(33025),
                Value = string.Empty,
                ParamHolder = "@p_customer",
                Dynamic = false,
                ShowOnWidget = true
            };

            // Each parameter gets its own group. The customer group is added first, then the item
            // group.
            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter> { _customer }
            });

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter> { _contractItems }
            });
        }

        /// <summary>
        /// Builds the choice list once, at construction, from the global item cache. Items added to
        /// the cache later only appear in a new report instance. The list holds an "all" entry and
        /// then one entry per item-contract item, using KeyId as both key and display text, in the
        /// cache's enumeration order.
        /// </summary>
        private List<KeyValuePair<string, string>> populateContractItems()
        {
            {
                List<KeyValuePair<string, string>> _genericList = new List<KeyValuePair<string, string>>();

                var contratcItems = GlobalVars.GlobalDictionaryItems.Values.Where(x => x.ItemType == ItemTypeEnum.ItemContract);

                _genericList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));

                foreach (ItemBE item in contratcItems)
                {
                    _genericList.Add(new KeyValuePair<string, string>(item.KeyId, item.KeyId));
                }
                return _genericList;
            }
        }

        public override string Name
        {
            get { return Language.Translate(40526); }
        }

        /// <summary>
        /// Before SetValues is called, this is the empty list created with the field.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemContractDetailsSalesBaseData); }
        }

        public override ReportQuery GetQuery()
        {
            string documentIdentifier;
            if (IniFile.DbType == 2)
            {
                // Produces text such as "X 3/17" for a document type KeyId of X, series 3 and
                // number 17. The other branch builds the same text with CONCAT.
                documentIdentifier = "(docTypes.KeyId || ' ' || bodies.SerieId || '/' || bodies.Number)";
            }
            else
            {
                documentIdentifier = "CONCAT(docTypes.KeyId, ' ', bodies.SerieId, '/', bodies.Number)";
            }

            var dataTableName = new ReportQuery();

            dataTableName.DataTableName = "ItemContractDetailRecord";

            // When a customer is chosen, the condition is on contract.EntityKeyId. That removes
            // lines whose left joins found no contract, because a null key never equals the
            // parameter.
            dataTableName.WhereClause = _customer.ParamValue != string.Empty ? " contract.EntityKeyId = @p_customer " : string.Empty;

            // Adds the item condition only when a specific item is chosen, joined with " and " if
            // a customer condition already exists. With a customer set and item "X", the clause
            // becomes " contract.EntityKeyId = @p_customer  and  details.ItemKeyId =
            // @p_itemContract  ". With no customer and "all", it stays empty.
            dataTableName.WhereClause = _contractItems.Value == "all" ? dataTableName.WhereClause : (dataTableName.WhereClause != string.Empty ? dataTableName.WhereClause + " and " : string.Empty) + " details.ItemKeyId = @p_itemContract  ";

            // The where keyword is added only when some condition exists, so an unfiltered query
            // has no where clause at all.
            if (dataTableName.WhereClause != string.Empty)
            {
                dataTableName.WhereClause = " where " + dataTableName.WhereClause;
            }
            // All joins are left joins from documentsbodys, so every body line is kept, and the
            // contract and detail columns come back null where no reference of the given relation
            // type exists. ContractDocumentGuid has no matching property and is used by the reader
            // only to look up the contract's header. ContractConsumptionDate is the body line's
            // creation date, which also sets the row order.
            dataTableName.Sql = @"Select 
                            contract.ItemKeyId as ItemKeyId,
                            bodies.ItemKeyId as ItemDetailKeyId,
                            bodies.Quantity as DetailQuantity,
                            details.MaxQuantity as LimitQuantity,
                            details.TotalQuantity as SpentQuantity,
                            bodies.TotalAmount as DetailAmount,
                            bodies.TotalNetAmount as DetailNetAmount,
                            details.Max_Value as LimitAmount,
                            details.TotalValue as SpentAmount,
                            contract.ExpiredDate as ExpiredDate,
                            contract.FullyCharged as FullyCharged,
                            contract.Inactive as Inactive,
                            contract.Max_Value as ContractMaxValue,
                            contract.TotalValue as ContractSpentAmount,
                            contract.TaxInclude as TaxInclude,
	                        " + documentIdentifier + @" AS DocumentIdentifier,
	                        bodies.DocumentTypeId AS DocumentTypeId,
	                        bodies.SerieId AS SerieId,
	                        bodies.Number AS Number,
                            contract.DocumentGuid as ContractDocumentGuid,
                            bodies.CreationDate as ContractConsumptionDate
                        from
	                        documentsbodys as bodies
	                        left join  documentsreferences as refs on refs.DestinationBodyGuid = bodies.Guid and refs.RelationType = 16
	                        left join itemcontractdetailrecord as details on refs.OriginBodyGuid = details.Guid
	                        left join itemcontractrecord as contract on details.RecordGuid = contract.Guid 
	                        left join xconfigdocumentstypes as docTypes on bodies.DocumentTypeId = docTypes.Id
                            " + dataTableName.WhereClause + @"
                        order by bodies.CreationDate
                            ; ";

            return dataTableName;
        }

        /// <summary>
        /// Builds a new list with one row per DataTable row, in table order. An empty table gives
        /// an empty list. Each column is copied only when it is not null, so a missing value leaves
        /// the property at its default.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ItemContractDetailsSalesBaseData> _list = new List<ItemContractDetailsSalesBaseData>();
            // Any exception is logged, stops the loop and is passed on, so the rows built before
            // the failure are never returned as the whole list.
            try
            {
                foreach (DataRow dr in data.Rows)
                {
                    ItemContractDetailsSalesBaseData l = new ItemContractDetailsSalesBaseData();

                    if (!dr.IsNull("ItemKeyId"))
                    {
                        l.ItemKeyId = dr["ItemKeyId"].ToString();
                    }

                    if (!dr.IsNull("ItemDetailKeyId"))
                    {
                        l.ItemDetailKeyId = dr["ItemDetailKeyId"].ToString();
                    }

                    if (!dr.IsNull("DetailQuantity"))
                    {
                        // Every numeric, date and boolean value goes through ToString and is
                        // parsed back, so parsing follows the current culture. The decimal
                        // separator and date format of the text must match that culture.
                        l.DetailQuantity = Convert.ToDecimal(dr["DetailQuantity"].ToString());
                    }

                    if (!dr.IsNull("LimitQuantity"))
                    {
                        l.LimitQuantity = Convert.ToDecimal(dr["LimitQuantity"].ToString());
                    }

                    if (!dr.IsNull("SpentQuantity"))
                    {
                        l.SpentQuantity = Convert.ToDecimal(dr["SpentQuantity"].ToString());
                    }

                    if (!dr.IsNull("DetailAmount"))
                    {
                        l.DetailAmount = Convert.ToDecimal(dr["DetailAmount"].ToString());
                    }
                    if (!dr.IsNull("DetailNetAmount"))
                    {
                        l.DetailNetAmount = Convert.ToDecimal(dr["DetailNetAmount"].ToString());
                    }
                    if (!dr.IsNull("LimitAmount"))
                    {
                        l.LimitAmount = Convert.ToDecimal(dr["LimitAmount"].ToString());
                    }
                    if (!dr.IsNull("SpentAmount"))
                    {
                        l.SpentAmount = Convert.ToDecimal(dr["SpentAmount"].ToString());
                    }
                    if (!dr.IsNull("ExpiredDate"))
                    {
                        l.ExpiredDate = Convert.ToDateTime(dr["ExpiredDate"].ToString());
                    }

                    if (!dr.IsNull("FullyCharged"))
                    {
                        // Convert.ToBoolean on text accepts only true or false, ignoring case and
                        // surrounding white space. Any other text, such as 1 or 0, throws a
                        // FormatException, which the catch block logs and rethrows.
                        l.FullyCharged = Convert.ToBoolean(dr["FullyCharged"].ToString());
                    }
                    if (!dr.IsNull("Inactive"))
                    {
                        l.Inactive = Convert.ToBoolean(dr["Inactive"].ToString());
                    }
                    if (!dr.IsNull("ContractMaxValue"))
                    {
                        l.ContractMaxValue = Convert.ToDecimal(dr["ContractMaxValue"].ToString());
                    }
                    if (!dr.IsNull("ContractSpentAmount"))
                    {
                        l.ContractSpentAmount = Convert.ToDecimal(dr["ContractSpentAmount"].ToString());
                    }

                    if (!dr.IsNull("TaxInclude"))
                    {
                        l.TaxInclude = Convert.ToBoolean(dr["TaxInclude"].ToString());
                    }

                    if (!dr.IsNull("DocumentIdentifier"))
                    {
                        l.DocumentIdentifier = dr["DocumentIdentifier"].ToString();
                    }

                    if (!dr.IsNull("DocumentTypeId"))
                    {
                        l.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());
                    }

                    if (!dr.IsNull("SerieId"))
                    {
                        l.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
                    }

                    if (!dr.IsNull("Number"))
                    {
                        l.Number = Convert.ToInt32(dr["Number"].ToString());
                    }

                    // ItemKeyId is null when the line has no contract. A key missing from the item
                    // cache leaves the description empty.
                    if (l.ItemKeyId != null && Utils.GlobalVars.GlobalDictionaryItems.ContainsKey(l.ItemKeyId))
                    {
                        l.ItemDescription = Utils.GlobalVars.GlobalDictionaryItems[l.ItemKeyId].Description;
                    }

                    if (!dr.IsNull("ContractDocumentGuid"))
                    {
                        // Runs one header lookup for every row that has a contract, so several
                        // lines of the same contract repeat the same lookup. The column text must
                        // parse as a Guid. The header supplies all four contract document
                        // properties.
                        DocumentHeaderBE docH = new DocumentHeaderProvider().Get(new Guid(dr["ContractDocumentGuid"].ToString())
                            , "DocumentsHeaders");
                        l.ContractDocumentIdentifier = docH.DocumentIdentifier;
                        l.ContractDocumentTypeId = docH.DocumentTypeId;
                        l.ContractSerieId = docH.SerieId;
                        l.ContractNumber = docH.Number;
                    }

                    if (!dr.IsNull("ContractConsumptionDate"))
                    {
                        l.ContractConsumptionDate = Convert.ToDateTime(dr["ContractConsumptionDate"].ToString());
                    }

                    // The row is added only after every column has been read, so a row that fails
                    // partway is never added.
                    _list.Add(l);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
            return _list;
        }

        public override void SetValues(IList values)
        {
            // The list must be the concrete List type of this row class, as GetValuesFromDataTable
            // returns. Any other IList fails the cast with InvalidCastException. The list is
            // stored as given, not copied.
            _values = (List<ItemContractDetailsSalesBaseData>)values;
        }

        public override string ReportGuid
        {
            // A fixed identifier string. The derived report returns a different one.
            get { return "187C0D37-D399-4DFD-B4B2-F2BA99216254"; }
        }
    }
    /// <summary>
    /// Row type for ItemContractDetailSalesReport. It adds the contract's customer key and a name
    /// looked up from it.
    /// </summary>
    public class ItemContractDetailsSalesData : ItemContractDetailsSalesBaseData
    {
        [Browsable(false)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(38056)]
        [EntityType(typeof(Entity), "ItemContractRec.EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        public string EntityName
        {

            get
            {
                // Returns an empty string when the key is null or absent from the entity cache. A
                // cached entity must be an Account, or the cast throws.
                if ((EntityKeyId != null) && GlobalVars.GlobalDictionaryEntities.ContainsKey(EntityKeyId))
                { return ((Account)GlobalVars.GlobalDictionaryEntities[EntityKeyId]).Name; }
                return string.Empty;
            }


        }
    }

    /// <summary>
    /// Variant report that lists only lines tied to a contract, reads the customer key into each
    /// row and sets AutoGenerate. Its parameters, SQL shape and reader otherwise follow the base
    /// report.
    /// </summary>
    [ReportDataType(typeof(ItemContractDetailsSalesData))]
    [ClassTranslation(40020)]
    public class ItemContractDetailSalesReport : ReportBase
    {

        private List<ItemContractDetailsSalesData> _values = new List<ItemContractDetailsSalesData>();
        private ObservableCollection<Framework.Column> _columns;
        private ReportParameterList<string> _contractItems;
        private ReportParameterLookup<string, Entity> _customer;

        public ItemContractDetailSalesReport()
        {
            SetupParams();
            AutoGenerate = true;
            _columns = Utils.Extensions.GetColumns(typeof(ItemContractDetailsSalesData));
        }

        private void SetupParams()
        {
            // Built the same way as in the base report, including the "all" default that GetQuery
            // tests.
            _contractItems = new ReportParameterList<string>
            {
                Name = "Item",
                Caption = Language.Translate(40012),
                ParamHolder = "@p_itemContract",
                Value = "all",
                Dynamic = false,
                ShowOnWidget = true,
                ValueList = populateContractItems()
            };

            _customer = new ReportParameterLookup<string, Entity>
            {
                Name = "Customer",
                Caption = Language.Translate(33025),
                Value = string.Empty,
                ParamHolder = "@p_customer",
                Dynamic = false,
                ShowOnWidget = true
            };

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter> { _customer }
            });

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter> { _contractItems }
            });
        }

        private List<KeyValuePair<string, string>> populateContractItems()
        {
            {
                List<KeyValuePair<string, string>> _genericList = new List<KeyValuePair<string, string>>();

                var contratcItems = GlobalVars.GlobalDictionaryItems.Values.Where(x => x.ItemType == ItemTypeEnum.ItemContract);

                _genericList.Add(new KeyValuePair<string, string>("all", Language.Translate(14412)));

                foreach (ItemBE item in contratcItems)
                {
                    _genericList.Add(new KeyValuePair<string, string>(item.KeyId, item.KeyId));
                }
                return _genericList;
            }
        }


        public override string Name
        {
            get { return Language.Translate(40526); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemContractDetailsSalesData); }
        }

        public override ReportQuery GetQuery()
        {
            string documentIdentifier;
            // When DbType is 2 the || concatenation form is used. For any other value CONCAT is
            // used. The base variant makes the same choice.
            if (IniFile.DbType == 2)
            {
                documentIdentifier = "(docTypes.KeyId || ' ' || bodies.SerieId || '/' || bodies.Number)";
            }
            else
            {
                documentIdentifier = "concat(docTypes.KeyId, ' ', bodies.SerieId, '/', bodies.Number)";
            }

            var dataTableName = new ReportQuery();

            dataTableName.DataTableName = "ItemContractDetailRecord";
            // This fixed condition drops lines with no contract reference. It also means the
            // clause is never empty, so the customer condition can start with " and " without a
            // check.
            dataTableName.WhereClause = " contract.ItemKeyId is not null ";
            dataTableName.WhereClause += _customer.ParamValue != string.Empty ? " and contract.EntityKeyId = @p_customer " : string.Empty;
            // Here the emptiness test is always true, so the item condition always gets " and ".
            // With no customer and item "X", the clause becomes " contract.ItemKeyId is not null
            // and  details.ItemKeyId = @p_itemContract  ".
            dataTableName.WhereClause += _contractItems.Value == "all" ? string.Empty : (dataTableName.WhereClause != string.Empty ? " and " : string.Empty) + " details.ItemKeyId = @p_itemContract  ";

            // Always true in this variant, so the query always has a where clause.
            if (dataTableName.WhereClause != string.Empty)
            {
                dataTableName.WhereClause = " where " + dataTableName.WhereClause;
            }

            // Adds contract.EntityKeyId as EntityKeyId, which the reader copies for EntityName.
            // The join chain, the ordering and the other aliases are the same as in the base
            // query.
            dataTableName.Sql = @"Select 
                            contract.ItemKeyId as ItemKeyId,
                            bodies.ItemKeyId as ItemDetailKeyId,
                            bodies.Quantity as DetailQuantity,
                            details.MaxQuantity as LimitQuantity,
                            details.TotalQuantity as SpentQuantity,
                            bodies.TotalAmount as DetailAmount,
                            bodies.TotalNetAmount as DetailNetAmount,
                            details.Max_Value as LimitAmount,
                            details.TotalValue as SpentAmount,
                            contract.ExpiredDate as ExpiredDate,
                            contract.FullyCharged as FullyCharged,
                            contract.Inactive as Inactive,
                            contract.Max_Value as ContractMaxValue,
                            contract.TotalValue as ContractSpentAmount,
                            contract.TaxInclude as TaxInclude,
                            contract.EntityKeyId as EntityKeyId,
	                        " + documentIdentifier + @" AS DocumentIdentifier,
	                        bodies.DocumentTypeId AS DocumentTypeId,
	                        bodies.SerieId AS SerieId,
	                        bodies.Number AS Number,
                            contract.DocumentGuid as ContractDocumentGuid,
                            bodies.creationDate as ContractConsumptionDate
                        from
	                        documentsbodys as bodies
	                        left join  documentsreferences as refs on refs.DestinationBodyGuid = bodies.Guid and refs.RelationType = 16
	                        left join itemcontractdetailrecord as details on refs.OriginBodyGuid = details.Guid
	                        left join itemcontractrecord as contract on details.RecordGuid = contract.Guid 
	                        left join xconfigdocumentstypes as docTypes on bodies.DocumentTypeId = docTypes.Id
                            " + dataTableName.WhereClause + @"
                        order by bodies.creationDate
                            ; ";

            return dataTableName;
        }

        /// <summary>
        /// Mirrors the base reader and also copies EntityKeyId, which EntityName needs. It has the
        /// same culture dependence and passes exceptions on the same way.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var _list = new List<ItemContractDetailsSalesData>();
            try
            {
                foreach (DataRow dr in data.Rows)
                {
                    var l = new ItemContractDetailsSalesData();

                    if (!dr.IsNull("ItemKeyId"))
                    {
                        l.ItemKeyId = dr["ItemKeyId"].ToString();
                    }

                    if (!dr.IsNull("ItemDetailKeyId"))
                    {
                        l.ItemDetailKeyId = dr["ItemDetailKeyId"].ToString();
                    }

                    if (!dr.IsNull("DetailQuantity"))
                    {
                        l.DetailQuantity = Convert.ToDecimal(dr["DetailQuantity"].ToString());
                    }

                    if (!dr.IsNull("LimitQuantity"))
                    {
                        l.LimitQuantity = Convert.ToDecimal(dr["LimitQuantity"].ToString());
                    }

                    if (!dr.IsNull("SpentQuantity"))
                    {
                        l.SpentQuantity = Convert.ToDecimal(dr["SpentQuantity"].ToString());
                    }

                    if (!dr.IsNull("DetailAmount"))
                    {
                        l.DetailAmount = Convert.ToDecimal(dr["DetailAmount"].ToString());
                    }
                    if (!dr.IsNull("DetailNetAmount"))
                    {
                        l.DetailNetAmount = Convert.ToDecimal(dr["DetailNetAmount"].ToString());
                    }
                    if (!dr.IsNull("LimitAmount"))
                    {
                        l.LimitAmount = Convert.ToDecimal(dr["LimitAmount"].ToString());
                    }
                    if (!dr.IsNull("SpentAmount"))
                    {
                        l.SpentAmount = Convert.ToDecimal(dr["SpentAmount"].ToString());
                    }
                    if (!dr.IsNull("ExpiredDate"))
                    {
                        l.ExpiredDate = Convert.ToDateTime(dr["ExpiredDate"].ToString());
                    }

                    if (!dr.IsNull("FullyCharged"))
                    {
                        l.FullyCharged = Convert.ToBoolean(dr["FullyCharged"].ToString());
                    }
                    if (!dr.IsNull("Inactive"))
                    {
                        l.Inactive = Convert.ToBoolean(dr["Inactive"].ToString());
                    }
                    if (!dr.IsNull("ContractMaxValue"))
                    {
                        l.ContractMaxValue = Convert.ToDecimal(dr["ContractMaxValue"].ToString());
                    }
                    if (!dr.IsNull("ContractSpentAmount"))
                    {
                        l.ContractSpentAmount = Convert.ToDecimal(dr["ContractSpentAmount"].ToString());
                    }

                    if (!dr.IsNull("TaxInclude"))
                    {
                        l.TaxInclude = Convert.ToBoolean(dr["TaxInclude"].ToString());
                    }

                    if (!dr.IsNull("DocumentIdentifier"))
                    {
                        l.DocumentIdentifier = dr["DocumentIdentifier"].ToString();
                    }

                    if (!dr.IsNull("DocumentTypeId"))
                    {
                        l.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());
                    }

                    if (!dr.IsNull("SerieId"))
                    {
                        l.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
                    }

                    if (!dr.IsNull("Number"))
                    {
                        l.Number = Convert.ToInt32(dr["Number"].ToString());
                    }

                    // Without this key, EntityName returns an empty string for the row.
                    if (!dr.IsNull("EntityKeyId"))
                    {
                        l.EntityKeyId = dr["EntityKeyId"].ToString();
                    }

                    // The fixed not-null filter on contract.ItemKeyId means this branch runs for
                    // every row. A key missing from the item cache leaves the description empty.
                    if (l.ItemKeyId != null && Utils.GlobalVars.GlobalDictionaryItems.ContainsKey(l.ItemKeyId))
                    {
                        l.ItemDescription = Utils.GlobalVars.GlobalDictionaryItems[l.ItemKeyId].Description;
                    }

                    if (!dr.IsNull("ContractDocumentGuid"))
                    {
                        // Same per-row header lookup as in the base reader. Because of the
                        // not-null filter, it runs for most rows, so its cost grows with the row
                        // count.
                        DocumentHeaderBE docH = new DocumentHeaderProvider().Get(new Guid(dr["ContractDocumentGuid"].ToString())
                            , "DocumentsHeaders");
                        l.ContractDocumentIdentifier = docH.DocumentIdentifier;
                        l.ContractDocumentTypeId = docH.DocumentTypeId;
                        l.ContractSerieId = docH.SerieId;
                        l.ContractNumber = docH.Number;
                    }

                    if (!dr.IsNull("ContractConsumptionDate"))
                    {
                        l.ContractConsumptionDate = Convert.ToDateTime(dr["ContractConsumptionDate"].ToString());
                    }

                    _list.Add(l);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
            return _list;
        }

        public override void SetValues(IList values)
        {
            // Needs the concrete List of ItemContractDetailsSalesData that this report's reader
            // returns. A list of the base row type fails the cast.
            _values = (List<ItemContractDetailsSalesData>)values;
        }

        public override string ReportGuid
        {
            // A fixed identifier that differs from the base report's value.
            get { return "187C0D37-D399-4DFD-B4B2-F2BA99216255"; }
        }
    }
}
