/*
 * Builds a report of item stock movements over a date range. The constructor sets up the filter
 * parameters, and GetQuery turns their current values into SQL. Refresh runs that query through
 * ReportDataProvider and passes the resulting DataTable to GetValuesFromDataTable, which maps each
 * row into a record and stores the list in _values for Values to expose. The mapping step works
 * out each row's stock behaviour, its effective quantity and, for outputs, its margins from the
 * order and consignment quantity columns. A change to the warehouse parameter starts a refresh by
 * itself, and ReportRefreshed is raised after each refresh that does not throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(40317)]
    [ReportDataType(typeof(ItemMovementGlobalData))]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemMovementGlobalReport : ReportBase
    {
        /// <summary>
        /// Refresh and SetValues replace this list instance rather than filling it. A reference
        /// taken earlier through Values therefore keeps the older rows.
        /// </summary>
        private List<ItemMovementGlobalData> _values = new List<ItemMovementGlobalData>();
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// GetQuery reads these parameter fields on every call, so each query reflects their values
        /// at that moment. Each ParamHolder is the placeholder name that the generated SQL refers
        /// to.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameterList<int> _itemCategories;
        private ReportParameterList<string> _warehouse;
        private ReportParameterList<int> _behaviour;

        /// <summary>
        /// Builds the column set from ItemMovementGlobalData and three parameter groups: dates,
        /// warehouse with behaviour, and item category. The defaults select everything in the last
        /// month: initial date one month before today, final date today, warehouse "All", behaviour
        /// -1 and category 0.
        /// </summary>
        public ItemMovementGlobalReport()
        {
            //Setup report colums with model type 
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(ItemMovementGlobalData));

            //Setup Report Parameter Initial Date
            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false,
            };

            //Setup Report Parameter Final Date
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false,
            };

            //Create Grouping for Date Parameters
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                {
                    _initialDate,
                    _finalDate
                }
            });

            //Setup Report Parameter Warehouse
            var listWarehousesCombo = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            // "All" is a sentinel key placed first in the list. GetQuery compares the warehouse
            // value against this exact string to drop the warehouse equality test, so no warehouse
            // id may produce the same text.
            listWarehousesCombo.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));
            _warehouse = new ReportParameterList<string>
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = listWarehousesCombo,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };
            // Any PropertyChanged on the warehouse parameter reruns the whole query at once. The
            // other parameters have no such handler here, so their changes only show after the
            // next Refresh call.
            _warehouse.PropertyChanged += (a, c) => Refresh();

            //Setup Report Parameter Stock Behaviour
            _behaviour = new ReportParameterList<int>
            {
                Name = "StockBehaviour",
                Caption = Language.Translate(38093),
                ParamHolder = "@p_behavour",
                Value = -1,
                Dynamic = false
            };
            // -1 is the "all" choice that GetQuery tests to skip the behaviour filter. Values 0 to
            // 2 are compared against DocumentsBodys.StockBehavior when chosen.
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072))); //all
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(31988))); //real
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(31989))); //order
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(2, Language.Translate(31990))); //consignment


            //Create Grouping for Orders and Warehouse Parameters
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
            {
                Parameters = new List<ReportParameter>
                {
                    _warehouse,
                    _behaviour
                }
            });


            //Setup Report Parameter Item Categories
            var listItemCat = new ItemCategoriesProvider().GetAll().Select(x => new KeyValuePair<int, string>(x.Id, x.Description)).ToList();
            // Key 0 is the "all categories" entry placed ahead of the real categories. GetQuery
            // treats 0 as "no category filter", so a category stored with id 0 could not be
            // selected on its own.
            listItemCat.Insert(0, new KeyValuePair<int, string>(0, Language.Translate(33022)));
            _itemCategories = new ReportParameterList<int>
            {
                Name = "ItemCategories",
                Caption = Language.Translate(39349) + ":",
                ValueList = listItemCat,
                ParamHolder = "@p_category",
                Value = 0,
                Dynamic = false,
                IsVisible = listItemCat.Count > 0
            };

            // The category parameter gets a group of its own, captioned with the same text as the
            // parameter.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(39349))
            {
                Parameters = new List<ReportParameter>
                {
                    _itemCategories
                }
            });
        }


        #region Properties

        /// <summary>
        /// Translated on every read, so the name follows the current language.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(40317); }
        }

        /// <summary>
        /// Returns whichever list the last Refresh or SetValues stored.
        /// </summary>
        public override IList Values => _values;

        public override Type ValuesType
        {
            get { return typeof(ItemMovementGlobalData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// A fixed identifier that, unlike Name, does not change with the language.
        /// </summary>
        public override string ReportGuid
        {
            get { return "6F5CC324-A24E-4B3B-8930-A1D800742028"; }
        }

        #endregion

        /// <summary>
        /// Runs the query built from the current parameters, maps the rows into _values and then
        /// notifies listeners through ReportRefreshed.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                DataTable dataTable;
                // The overload that takes ParameterGroups is used only when HasParameters reports
                // parameters to supply.
                if (HasParameters())
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
                }
                else
                {
                    dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
                }

                // A null table leaves the previous _values in place, yet ReportRefreshed is still
                // raised below.
                if (dataTable != null)
                {
                    _values = (List<ItemMovementGlobalData>)GetValuesFromDataTable(dataTable);
                }

                //notify the view that the report has ben refreshed
                if (ReportRefreshed != null)
                {
                    ReportRefreshed(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // Any failure from the query or the mapping is logged and swallowed. _values keeps
                // its prior rows and ReportRefreshed is not raised, so the view shows stale data.
                Log.Write(e);
            }
        }

        /// <summary>
        /// Assembles the SQL text and a separate WHERE clause from the current parameter values,
        /// adding the behaviour filter and category join only when a specific choice is made.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // ItemStockOrders drives the query; the left joins keep every stock row even when no
            // document line, stock-controlled attribute set or entity matches, in which case those
            // columns are null. For each document line, the Attribs subquery joins attribute pairs
            // ordered by attribute id. Attribute 2 with value 7 and attribute 1 with value 4 give
            // "{1,4};{2,7}". ReportQuery.WHERE_CLAUSE marks where the filter belongs, before the
            // ordering by date, flow and close date.
            string sqlQueryBase = @"SELECT 
                        ItemStockOrders.ItemKeyId,
                        DocumentsBodys.ItemDescription,
                        DocumentsBodys.Number AS Number, 
                    	ItemStockOrders.TaxPointDate AS StockDate, 
                      	ItemStockOrders.StockFlow AS StockFlow, 
                    	ItemStockOrders.Quantity AS Quantity, 
                        ItemStockOrders.CustomerOrderQuantity AS CustomerOrderQuantity, 
                        ItemStockOrders.CustomerConsignmentQuantity AS CustomerConsignmentQuantity, 
                        ItemStockOrders.SupplierOrderQuantity AS SupplierOrderQuantity, 
                        ItemStockOrders.SupplierConsignmentQuantity AS SupplierConsignmentQuantity, 
                        ItemStockOrders.WarehouseId AS WarehouseId, 
                     	DocumentsBodys.SerieId AS SerieId, 
                        DocumentsBodys.DocumentTypeId AS DocumentTypeId, 
                     	DocumentsBodys.EntityKeyId AS EntityKeyId, 
                    	Entities.Name AS EntityName, 
                        DocumentsBodys.AverageCostPrice AS AverageCostPrice, 
                        DocumentsBodys.LastCostPrice AS LastCostPrice, 
                        DocumentsBodys.TotalNetAmount AS TotalAmount, 
                     	DocumentsBodys.Terminal AS Terminal, 
                        ItemStockOrders.DocumentGuid AS DocumentGuid,
                        Attribs.attributecode
                    FROM 
                        ItemStockOrders <<ITEMCATEGORIES>>
                     		LEFT JOIN 
                        documentsbodys AS DocumentsBodys ON DocumentsBodys.Guid = ItemStockOrders.DetailGuid 
                            LEFT JOIN
                        (SELECT 
                                diam.documentGuid, diam.DetailGuid, diam.ItemKeyId, group_concat('{', diam.Attributeid, ',', diam.attributevalueid,'}' order by diam.Attributeid separator ';') as attributecode
                            FROM
                                detailitemattributesmapping as diam 
                                    INNER JOIN 
                                itemattributemapping AS iam ON diam.ItemKeyId = iam.ItemKeyId AND diam.AttributeId=iam.AttributeId AND diam.AttributeValueId=iam.AttributeValueId
                            WHERE 
                                iam.StockControl = 1
                            GROUP BY
                                diam.documentGuid,
                                diam.DetailGuid
                            ) AS Attribs ON ItemStockOrders.documentGuid = attribs.DocumentGuid AND ItemStockOrders.detailGuid = attribs.detailGuid AND ItemStockOrders.ItemKeyId = attribs.ItemKeyId

                            LEFT JOIN
                        entities AS Entities ON DocumentsBodys.EntityKeyId = Entities.KeyId  " + ReportQuery.WHERE_CLAUSE + @"
                    ORDER BY StockDate, StockFlow, DocumentsBodys.CloseDate;"
                ;

            // Both dates go through DATE(), so time parts are ignored and both ends are inclusive.
            // A movement late on the final day still qualifies. With the "All" warehouse, the
            // clause still needs a predicate after its trailing AND, and WarehouseId >= 0 supplies
            // one.
            ReportQuery reportQuery = new ReportQuery
            {
                Sql = sqlQueryBase,
                WhereClause =
                    $"WHERE (DATE({_initialDate.ParamHolder}) <= DATE (ItemStockOrders.TaxPointDate) AND DATE({_finalDate.ParamHolder}) >= DATE (ItemStockOrders.TaxPointDate)) AND {(_warehouse.Value != "All" ? "ItemStockOrders.WarehouseId = " + _warehouse.ParamHolder + " " : "ItemStockOrders.WarehouseId >= 0 ")}",
                DataTableName = "itemStockOrders"
            };


            // The behaviour filter refers to DocumentsBodys. Because that table is left joined,
            // stock rows without a matching document line drop out once a behaviour is chosen.
            if (_behaviour.Value != -1)
            {
                reportQuery.WhereClause += $" AND DocumentsBodys.StockBehavior={_behaviour.ParamHolder}";
            }

            // The <<ITEMCATEGORIES>> marker must be replaced in both branches, or it would reach
            // the database as literal text.
            if (_itemCategories.Value == 0)
            {
                reportQuery.Sql = reportQuery.Sql.Replace("<<ITEMCATEGORIES>>", "");
            }
            else
            {
                // The inner join sits right after ItemStockOrders and carries the category test in
                // its ON condition. Stock rows whose item is not linked to the chosen category are
                // dropped.
                reportQuery.Sql = reportQuery.Sql.Replace("<<ITEMCATEGORIES>>", $"INNER JOIN ItemCategoriesReference ON ItemCategoriesReference.ItemKeyId = ItemStockOrders.ItemKeyId AND ItemCategoriesReference.ItemCategoriesId = {_itemCategories.ParamHolder} ");
            }

            return reportQuery;
        }

        /// <summary>
        /// Turns each DataRow into a record. Columns that are null leave the property at its
        /// default: null for strings, zero for numbers, the default value for enums and dates.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ItemMovementGlobalData> list = new List<ItemMovementGlobalData>();

            try
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    ItemMovementGlobalData report = new ItemMovementGlobalData();

                    if (!row.IsNull("ItemKeyId")) { report.ItemKeyId = row.Field<string>("ItemKeyId"); }
                    if (!row.IsNull("ItemDescription")) { report.ItemDescription = row.Field<string>("ItemDescription"); }
                    if (!row.IsNull("Number")) { report.Number = row.Field<int>("Number"); }
                    if (!row.IsNull("StockDate")) { report.StockDate = row.Field<DateTime>("StockDate"); }
                    // Quantity is read after the four order and consignment columns but may be
                    // overwritten by them just below.
                    if (!row.IsNull("StockFlow")) { report.StockFlow = row.Field<StockFlow>("StockFlow"); }
                    if (!row.IsNull("CustomerOrderQuantity")) { report.CustomerOrderQuantity = row.Field<decimal>("CustomerOrderQuantity"); }
                    if (!row.IsNull("CustomerConsignmentQuantity")) { report.CustomerConsignmentQuantity = row.Field<decimal>("CustomerConsignmentQuantity"); }
                    if (!row.IsNull("SupplierOrderQuantity")) { report.SupplierOrderQuantity = row.Field<decimal>("SupplierOrderQuantity"); }
                    if (!row.IsNull("SupplierConsignmentQuantity")) { report.SupplierConsignmentQuantity = row.Field<decimal>("SupplierConsignmentQuantity"); }
                    if (!row.IsNull("Quantity")) { report.Quantity = row.Field<decimal>("Quantity"); }

                    // Order quantities are checked before consignment ones, and any positive one
                    // replaces Quantity with the sum of that pair. Customer order 3 plus supplier
                    // order 2 gives Order with Quantity 5. A row with order 1 and consignment 4
                    // becomes Order with Quantity 1. A row with none positive keeps the Quantity
                    // column and is marked Real.
                    if (report.CustomerOrderQuantity > 0 || report.SupplierOrderQuantity > 0)
                    {
                        report.StockBehaviour = StockBehaviour.Order;
                        report.Quantity = report.CustomerOrderQuantity + report.SupplierOrderQuantity;
                    }
                    else if (report.CustomerConsignmentQuantity > 0 || report.SupplierConsignmentQuantity > 0)
                    {
                        report.StockBehaviour = StockBehaviour.Consignment;
                        report.Quantity = report.CustomerConsignmentQuantity + report.SupplierConsignmentQuantity;
                    }
                    else
                    {
                        report.StockBehaviour = StockBehaviour.Real;
                    }

                    // WarehouseDescription is filled only when the id is found in
                    // GlobalVars.GlobalListWarehouses; otherwise it stays null.
                    if (!row.IsNull("WarehouseId"))
                    {
                        report.WarehouseId = row.Field<int>("WarehouseId");
                        var warehouse = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == report.WarehouseId);
                        if (warehouse != null)
                        {
                            report.WarehouseDescription = warehouse.Description;
                        }
                    }

                    if (!row.IsNull("SerieId")) { report.SerieId = row.Field<int>("SerieId"); }
                    if (!row.IsNull("DocumentTypeId")) { report.DocumentTypeId = row.Field<int>("DocumentTypeId"); }
                    if (!row.IsNull("AverageCostPrice")) { report.AverageCostPrice = row.Field<decimal>("AverageCostPrice"); }
                    if (!row.IsNull("LastCostPrice")) { report.LastCostPrice = row.Field<decimal>("LastCostPrice"); }
                    // TotalAmount must be read before the margin step below, which divides it by
                    // the quantity.
                    if (!row.IsNull("TotalAmount")) { report.TotalAmount = row.Field<decimal>("TotalAmount"); }
                    if (!row.IsNull("EntityKeyId")) { report.EntityKeyId = row.Field<string>("EntityKeyId"); }
                    if (!row.IsNull("EntityName")) { report.EntityName = row.Field<string>("EntityName"); }
                    if (!row.IsNull("Terminal")) { report.Terminal = row.Field<int>("Terminal"); }
                    // The column is read as text and parsed. A malformed value makes the Guid
                    // constructor throw, which ends the whole mapping through the catch below.
                    if (!row.IsNull("DocumentGuid")) { report.DocumentGuid = new Guid(row.Field<string>("DocumentGuid")); }

                    // Margins are computed only for outputs with a positive quantity, which also
                    // avoids dividing by zero. The quantity used is the effective one set above. A
                    // total of 50 over Quantity 5 gives a unit price of 10, compared against both
                    // the average and the last cost price.
                    if (report.StockFlow == StockFlow.Output && report.Quantity > 0)
                    {
                        decimal price = report.TotalAmount / report.Quantity;
                        report.MarginPCM = Calculate.CalculateMargin(price, report.AverageCostPrice, false);
                        report.MarginPCU = Calculate.CalculateMargin(price, report.LastCostPrice, false);
                    }

                    // Left null for rows without stock-controlled attributes, because the Attribs
                    // join yields no value for them.
                    if (!row.IsNull("AttributeCode")) report.AttributeCode = row["AttributeCode"].ToString();

                    // ContainsKey guards the indexer, so unknown or empty item keys leave Item
                    // unset instead of throwing.
                    if (!string.IsNullOrEmpty(report.ItemKeyId) && GlobalVars.GlobalDictionaryItems.ContainsKey(report.ItemKeyId))
                    {
                        report.Item = GlobalVars.GlobalDictionaryItems[report.ItemKeyId];
                    }

                    list.Add(report);
                }
            }
            catch (Exception e)
            {
                // Rethrowing after logging lets Refresh's own handler see the failure, so no
                // partial list replaces _values.
                Log.Write(e);
                throw;
            }


            return list;
        }

        /// <summary>
        /// The argument must be a List&lt;ItemMovementGlobalData&gt;; any other IList fails the
        /// cast with an InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemMovementGlobalData>)values;
        }
    }

    /// <summary>
    /// A display row for item movements. Its attributes set column captions, widths, visibility and
    /// cell templates, and Browsable(false) hides a property from the grid while keeping it
    /// available as data.
    /// </summary>
    [ClassTranslation(32183)]
    public class ItemMovementData
    {
        [Browsable(false)]
        [DisplayNameLocalized(32193)]
        [ColumnWidth(150)]
        [DocumentTypesCellTemplate]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        [DisplayNameLocalized(32192)]
        [ColumnWidth(150)]
        [DocumentSeriesCellTemplate]
        public int SerieId { get; set; }

        [Browsable(false)]
        [DisplayNameLocalized(32184)]
        [ColumnWidth(100)]
        public int Number { get; set; }

        /// <summary>
        /// Built anew on every read from the document type, series and number. It is therefore
        /// read-only and only as current as those three properties. The link template opens the
        /// document named by the DocumentGuid property.
        /// </summary>
        [DisplayNameLocalized(32204)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        public string DocumentInfo
        {
            get
            {
                DocumentIdentifier documentIdentifier = new DocumentIdentifier(DocumentTypeId, SerieId, Number);
                return documentIdentifier.StringIdentifier;
            }
        }

        /// <summary>
        /// Hidden from display but needed by name, because the DocumentInfo link template refers to
        /// "DocumentGuid".
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [DisplayNameLocalized(32185)]
        [ColumnWidth(100)]
        [DateCellTemplate(true)]
        public DateTime StockDate { get; set; }

        [DisplayNameLocalized(32189)]
        [EnumCellTemplate(typeof(StockFlow))]
        [ColumnWidth(150)]
        public StockFlow StockFlow { get; set; }

        [DisplayNameLocalized(37147)]
        [EnumCellTemplate(typeof(StockBehaviour))]
        [ColumnWidth(150)]
        public StockBehaviour StockBehaviour { get; set; }

        [DisplayNameLocalized(32190)]
        [ColumnWidth(150)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(32205)]
        [ColumnWidth(150)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal BalanceQuantity { get; set; }

        [DisplayNameLocalized(32118)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal CustomerOrderQuantity { get; set; }

        [DisplayNameLocalized(37148)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal CustomerOrderBalance { get; set; }

        [DisplayNameLocalized(32119)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal CustomerConsignmentQuantity { get; set; }

        [DisplayNameLocalized(37149)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal CustomerConsignmentBalance { get; set; }

        [DisplayNameLocalized(32120)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal SupplierOrderQuantity { get; set; }

        [DisplayNameLocalized(37150)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal SupplierOrderBalance { get; set; }

        [DisplayNameLocalized(32121)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal SupplierConsignmentQuantity { get; set; }

        [DisplayNameLocalized(37151)]
        [QuantityCellTemplate(EDocumentType.Stock)]
        public decimal SupplierConsignmentBalance { get; set; }

        [DisplayNameLocalized(32206)]
        [ColumnWidth(150)]
        [AmountCellTemplate]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// The warehouse link on WarehouseDescription refers to this property by its name
        /// "WarehouseId", so renaming it would break the link.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.SearchVisibility)]
        public int WarehouseId { get; set; }

        [DisplayNameLocalized(32191)]
        [EntityLinkCellTemplate(typeof(WarehouseBE), "WarehouseId")]
        public string WarehouseDescription { get; set; }

        [DisplayNameLocalized(32208)]
        [ColumnWidth(150)]
        [AmountCellTemplate(true)]
        public decimal AverageCostPrice { get; set; }

        [DisplayNameLocalized(32237)]
        [PercentageCellTemplate]
        [ColumnWidth(150)]
        public decimal MarginPCM { get; set; }

        [DisplayNameLocalized(32236)]
        [ColumnWidth(150)]
        [AmountCellTemplate(true)]
        public decimal LastCostPrice { get; set; }

        [DisplayNameLocalized(32238)]
        [PercentageCellTemplate]
        [ColumnWidth(150)]
        public decimal MarginPCU { get; set; }

        /// <summary>
        /// EntityName's sensitive-data template also keys on "EntityKeyId", so both columns depend
        /// on this property's name.
        /// </summary>
        [DisplayNameLocalized(32198)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.KeyId), "EntityKeyId")]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(32199)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), nameof(Entity.Name), "EntityKeyId")]
        public string EntityName { get; set; }

        [DisplayNameLocalized(32200)]
        [ColumnWidth(100)]
        public int Terminal { get; set; }

        [Browsable(false)]
        public bool IgnoreCostPrices { get; set; }
    }

    /// <summary>
    /// Holds an average cost price and a last cost price together, both set by the constructor and
    /// both changeable afterwards.
    /// </summary>
    public class AverageAndLastCostPrice
    {
        public AverageAndLastCostPrice(decimal averageCostPrice, decimal lastCostPrice)
        {
            AverageCostPrice = averageCostPrice;
            LastCostPrice = lastCostPrice;
        }

        public decimal AverageCostPrice { get; set; }
        public decimal LastCostPrice { get; set; }
    }

    /// <summary>
    /// Carries an item key, a date range and total balances per quantity kind: overall, customer
    /// order, customer consignment, supplier order and supplier consignment.
    /// </summary>
    public class HeaderParameters
    {
        public string ItemKeyId { get; set; }
        public Date InitialDate { get; set; }
        public Date FinalDate { get; set; }
        public decimal TotalBalanceQuantity { get; set; }
        public decimal TotalCustomerOrderBalance { get; set; }
        public decimal TotalCustomerConsignmentBalance { get; set; }
        public decimal TotalSupplierOrderBalance { get; set; }
        public decimal TotalSupplierConsignmentBalance { get; set; }
    }
}
