/*
 * Builds a stock map of serial-numbered items, with one row per serial number and warehouse, for a
 * date range and optional filters. The constructor builds the parameter groups. Refresh runs the
 * SQL from GetQuery and passes the resulting table through GetValuesFromDataTable to
 * FillListItemSerialNumber. That method replays the document-line movements in date order, adjusts
 * each serial number's available quantity per warehouse, and then applies the warehouse,
 * zero-quantity and extra-field options in memory. The finished list is stored in _values, which
 * Values, GetGenericReport and SetValues share. ItemsRelatedsData is a separate row shape with
 * localized column metadata.
 */
using RalnoRa.GC.Reports.Model;
using RalnoRa.Entities;
using System.Collections.Generic;
using System.Collections;
using RalnoRa.Framework;
using RalnoRa.Utils;
using System;
using System.Collections.ObjectModel;
using RalnoRa.Utils.Localization;
using System.Data;
using System.Linq;
using System.ComponentModel;
using RalnoRa.Utils.Printing;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Data.Providers;

namespace RalnoRa.GC.Reports.Reports
{
    [ReportDataType(typeof(ItemSerialNumberStockData))]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemSerialNumberMapReport : ReportBase
    {
        /// <summary>
        /// Header data for the generic report; GetValuesFromDataTable fills it after each non-null
        /// table is converted.
        /// </summary>
        private readonly HeaderParameters _dates = new HeaderParameters();
        /// <summary>
        /// Starts as an empty list, so Values returns an empty list before the first Refresh;
        /// Refresh and SetValues replace the reference.
        /// </summary>
        private List<ItemSerialNumberStockData> _values = new List<ItemSerialNumberStockData>();
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Hidden and set to Date.MinValue, so by default the date range has no practical lower
        /// bound and only the end date limits it.
        /// </summary>
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Used only after aggregation in FillListItemSerialNumber; it never reaches the SQL.
        /// </summary>
        private ReportParameter<bool> _excludeZero;
        /// <summary>
        /// Stays in the parameter group only when extra tables exist for ItemSerialNumber;
        /// FillListItemSerialNumber reads its value either way.
        /// </summary>
        private ReportParameter<bool> _includeExtraFields;
        private ReportParameterLookup<string, ItemBE> _item;
        /// <summary>
        /// A value of -1 means every serial number type; GetQuery adds no type filter in that case.
        /// </summary>
        private ReportParameterList<int> _serialNumberTypes;
        private ReportParameter<string> _identifier1;
        private ReportParameter<string> _identifier2;
        private ReportParameter<string> _identifier3;
        /// <summary>
        /// Keys are warehouse ids as strings, plus the "All" entry; the filter runs in memory by
        /// comparing against WarehouseId.ToString().
        /// </summary>
        private ReportParameterList<string> _warehouse;

        public ItemSerialNumberMapReport()
        {
            // The columns come from the row type's properties, extended with ItemSerialNumber's
            // extendable-object columns, so CustomValues filled under "include extra fields" has
            // columns to appear in.
            _columns = Extensions.GetColumns(typeof(ItemSerialNumberStockData));
            Extensions.AppendExtendableObjectColumns(typeof(ItemSerialNumber), _columns);

            _initialDate = new ReportParameter<Date>
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.MinValue,
                Dynamic = false,
                IsVisible = false
            };
            _finalDate = new ReportParameter<Date>
            {
                Name = "EndDate",
                Description = Language.Translate(40608),
                Caption = Language.Translate(40607),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };
            _excludeZero = new ReportParameter<bool>
            {
                Caption = Language.Translate(40606),
                Value = false,
                CaptionWidth = 220
            };
            // The date range and exclude-zero flag share the first group; the extra-fields flag
            // joins them conditionally below.
            var scope = new List<ReportParameter> { _initialDate, _finalDate, _excludeZero };
            _includeExtraFields = new ReportParameter<bool>
            {
                Name = "IncludeExtraFields",
                Caption = Language.Translate(39133),
                Value = false
            };
            // The lookup uses the type's simple name as the key.
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(ItemSerialNumber).Name))
            {
                scope.Add(_includeExtraFields);
            }
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972)) { Parameters = scope });

            _item = new ReportParameterLookup<string, ItemBE>
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false,
                CaptionWidth = 140
            };
            _serialNumberTypes = new ReportParameterList<int>
            {
                Name = "SerialNumberTypes",
                Description = "",
                Caption = Language.Translate(39622) + ":",
                ParamHolder = "@p_serialNumberType",
                Value = -1,
                Dynamic = false,
                ValueWidth = 120,
                CaptionWidth = 140,
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };
            // The -1 entry comes first as the "all types" choice and matches the parameter's
            // initial Value.
            _serialNumberTypes.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(39623)));
            // Each configured type adds its Id as a key; GetQuery compares that key with
            // isn.SerialNumberType.
            foreach (SerialNumberType serialNumberType in GlobalVars.GlobalSerialNumberTypes.Values)
            {
                _serialNumberTypes.ValueList.Add(new KeyValuePair<int, string>(serialNumberType.Id, serialNumberType.Description));
            }

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = new List<ReportParameter>(2) { _item, _serialNumberTypes }});

            _identifier1 = new ReportParameter<string>()
            {
                Name = "Identifier1",
                Value = "",
                Caption = Language.Translate(39619) + ":",
                ParamHolder = "@p_identifier1",
                Dynamic = false,
                IsVisible = true
            };
            _identifier2 = new ReportParameter<string>()
            {
                Name = "Identifier2",
                Value = "",
                Caption = Language.Translate(39620) + ":",
                ParamHolder = "@p_identifier2",
                Dynamic = false,
                IsVisible = true
            };
            _identifier3 = new ReportParameter<string>()
            {
                Name = "Identifier3",
                Value = "",
                Caption = Language.Translate(39621) + ":",
                ParamHolder = "@p_identifier3",
                Dynamic = false,
                IsVisible = true
            };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090)) { Parameters = new List<ReportParameter>(3) { _identifier1, _identifier2, _identifier3 }});

            // Ids are turned into strings so they match the comparison in
            // FillListItemSerialNumber; "All" is inserted at index 0 as the no-filter choice.
            var initialValues = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();
            initialValues.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));
            _warehouse = new ReportParameterList<string>()
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = initialValues,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };
            // Any property change on the warehouse parameter runs a full Refresh, which
            // re-executes the query and rebuilds the list.
            _warehouse.PropertyChanged += (a, c) => { Refresh(); };
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085)) { Parameters = new List<ReportParameter>(1) { _warehouse } });
        }

        public override string Name
        {
            get { return Language.Translate(43156); }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see whatever the last Refresh or SetValues
        /// stored.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemSerialNumberStockData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override string ReportGuid
        {
            // Fixed identifier string returned for this report.
            get { return "164DC80E-83AC-4B7C-9EC6-C5BB28C0DF5A"; }
        }
        public override bool HasGenericReport => true;

        public override GenericReport GetGenericReport()
        {
            // The generic report holds references to _values and _dates as they are at call time;
            // a later Refresh assigns a new list that this instance does not see.
            return new GenericReport<HeaderParameters, ItemSerialNumberStockData> { Details = _values, Header = _dates };
        }
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override void Refresh()
        {
            DataTable dataTable;
            if (HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }
            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable always builds a
                // List<ItemSerialNumberStockData>.
                _values = (List<ItemSerialNumberStockData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The first SELECT reads lines that carry serial-number details; the INNER JOIN drops
        /// lines without one. Through DocumentsReferences (dr2) it also brings the origin line's
        /// stock flow and behaviour, which FillListItemSerialNumber uses to reinterpret copied
        /// lines. The second SELECT reads stock-flow-5 lines without a detail and matches serial
        /// numbers by item and attribute code, treating NULL and '' alike; HAVING drops lines with
        /// no matching serial number. WhereClause filters the first half and OtherClauses the
        /// second. Ordering by TaxPointDate matters because flow 5 sets quantities outright rather
        /// than adding to them.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            var reportQuery = new ReportQuery
            {
                Sql = @"SELECT 
    isn.*,
    ib.KeyId AS BatchKeyId,
    ib.BatchTypeId AS BatchTypeId,
    isnd.SerialNumberGuid,
    db.Stockflow,
    db2.Stockflow AS OriginalStockFlow,
    db.StockBehavior,
    db2.StockBehavior AS OriginalStockBehavior,
    db.OriginWarehouse,
    db.DestinationWarehouse,
    db.TaxPointDate,
    db.DocumentTypeId,
    db.SerieId,
    db.Number
FROM
    DocumentsBodys AS db
        LEFT JOIN
    ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid
        AND db.DocumentGuid = isnd.DocumentGuid
        INNER JOIN
    ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid
        LEFT JOIN
    ItemBatch AS ib ON isn.BatchGuid = ib.Guid
        LEFT JOIN
    DocumentsReferences AS dr ON isnd.DetailGuid = dr.OriginBodyGuid
        LEFT JOIN
    DocumentsReferences AS dr2 ON isnd.DetailGuid = dr2.DestinationBodyGuid
        LEFT JOIN
    DocumentsBodys AS db2 ON dr2.OriginBodyGuid = db2.Guid
    " + ReportQuery.WHERE_CLAUSE + @"
GROUP BY db.DocumentTypeId, db.SerieId, db.Number, isn.Guid, isn.AttributeCode, isn.BatchGuid, db.OriginWarehouse, db.StockFlow, db2.Stockflow

UNION ALL 

SELECT 
    isn.*,
    ib.KeyId AS BatchKeyId,
    ib.BatchTypeId AS BatchTypeId,
    isnd.SerialNumberGuid,
    db.Stockflow,
    NULL AS OriginalStockFlow,
    db.StockBehavior,
    NULL AS OriginalStockBehavior,
    db.OriginWarehouse,
    db.DestinationWarehouse,
    db.TaxPointDate,
    db.DocumentTypeId,
    db.SerieId,
    db.Number
FROM
    DocumentsBodys AS db
        LEFT JOIN
    ItemAttributeDetails AS IAD ON db.DocumentGuid = IAD.DocumentGuid
        AND db.Guid = IAD.DetailGuid
        LEFT JOIN
    ItemSerialNumber AS isn ON db.ItemKeyId = isn.ItemKeyId
        AND IFNULL(IAD.AttributeCode, '') = IFNULL(isn.AttributeCode, '')
        LEFT JOIN
    ItemSerialNumberDetail AS isnd ON isn.Guid = isnd.SerialNumberGuid
        AND db.Guid = isnd.DetailGuid
        LEFT JOIN
    ItemBatch AS ib ON isn.BatchGuid = ib.Guid
" + ReportQuery.OTHER_CLAUSES + @"
GROUP BY db.DocumentTypeId , db.SerieId , db.Number , isn.Guid , isn.AttributeCode , isn.BatchGuid , db.OriginWarehouse , db.StockFlow
HAVING isn.Guid IS NOT NULL

ORDER BY TaxPointDate, DocumentTypeId, SerieId, Number;",
                WhereClause = @"WHERE 
                                   (DATE(" + _initialDate.ParamHolder + @") <= DATE(db.TaxPointDate) AND DATE(" + _finalDate.ParamHolder + @") >= DATE (db.TaxPointDate)) AND
                                   (((db.StockFlow = 1 OR db.StockFlow = 2 OR db.StockFlow = 3 OR NOT dr2.DestinationBodyGuid IS NULL) AND
                                   NOT isnd.SerialNumberGuid IS NULL) OR (db.StockFlow = 5)) ",
                OtherClauses = @"WHERE 
                                    db.StockFlow = 5 AND isnd.SerialNumberGuid IS NULL AND
                                    (DATE(" + _initialDate.ParamHolder + @") <= DATE (db.TaxPointDate) AND DATE(" + _finalDate.ParamHolder + @") >= DATE (db.TaxPointDate)) ",
                DataTableName = "ItemSerialNumberStockData"

            };
            // Each optional filter is appended to both clauses so the two halves of the UNION stay
            // consistent. Only the placeholder name is concatenated; the value itself is bound
            // from ParameterGroups. An empty string means no filter.
            if (!string.IsNullOrEmpty(_item.Value))
            {
                reportQuery.WhereClause += " AND isn.ItemKeyId = " + _item.ParamHolder;
                reportQuery.OtherClauses += " AND isn.ItemKeyId = " + _item.ParamHolder;
            }
            // -1 is the "all types" entry added in the constructor.
            if (_serialNumberTypes.Value != -1)
            {
                reportQuery.WhereClause += " AND isn.SerialNumberType = " + _serialNumberTypes.ParamHolder;
                reportQuery.OtherClauses += " AND isn.SerialNumberType = " + _serialNumberTypes.ParamHolder;
            }
            // The three identifier filters are independent and combine with AND, so filling two of
            // them requires both to match.
            if (!string.IsNullOrEmpty(_identifier1.Value))
            {
                reportQuery.WhereClause += " AND isn.Identifier1 = " + _identifier1.ParamHolder;
                reportQuery.OtherClauses += " AND isn.Identifier1 = " + _identifier1.ParamHolder;
            }
            if (!string.IsNullOrEmpty(_identifier2.Value))
            {
                reportQuery.WhereClause += " AND isn.Identifier2 = " + _identifier2.ParamHolder;
                reportQuery.OtherClauses += " AND isn.Identifier2 = " + _identifier2.ParamHolder;
            }
            if (!string.IsNullOrEmpty(_identifier3.Value))
            {
                reportQuery.WhereClause += " AND isn.Identifier3 = " + _identifier3.ParamHolder;
                reportQuery.OtherClauses += " AND isn.Identifier3 = " + _identifier3.ParamHolder;
            }
            return reportQuery;
        }

        /// <summary>
        /// A null table yields an empty list and leaves _dates unchanged; otherwise the header is
        /// refreshed with the item and the date range that produced these rows.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var list = new List<ItemSerialNumberStockData>();

            // Errors while building the list are written to the console and passed on to the
            // caller.
            try
            {
                if (dataTable != null)
                {
                    list = FillListItemSerialNumber(dataTable);
                    // Stores the item parameter's ToString() result, not its Value.
                    _dates.ItemKeyId = _item.ToString();
                    _dates.InitialDate = _initialDate.Value;
                    _dates.FinalDate = _finalDate.Value;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // A bare throw rethrows the exception with its original stack trace after logging
                // it.
                throw;
            }
            return list;
        }

        /// <summary>
        /// Aggregates rows into one ItemSerialNumberStockData per key "serialGuid_warehouseId". For
        /// example, a purchase line (flow 1) into warehouse 3 followed by a sale (flow 2) from
        /// warehouse 3 takes the "g_3" entry from 1 to 0. The stock dictionary holds the
        /// per-warehouse rows. The serial-number dictionary holds one ItemSerialNumber per serial
        /// and is used only to load extra fields.
        /// </summary>
        private List<ItemSerialNumberStockData> FillListItemSerialNumber(DataTable dt)
        {
            ItemSerialNumberStockData itemSerialNumberStock;
            ItemSerialNumberStockData itemSerialNumberStockTemp;
            var lst = new List<ItemSerialNumberStockData>();
            var itemSerialNumberDictionary = new Dictionary<string, ItemSerialNumber>();
            var itemSerialNumberStockDictionary = new Dictionary<string, ItemSerialNumberStockData>();

            var serialNumberType = 0;
            Guid serialNumberGuid = Guid.Empty;
            Guid? serialNumberDetailGuid = null;

            var originWareHouse = 0;
            var destinationWareHouse = 0;
            StockBehaviour originBehavior = StockBehaviour.Aditive;
            StockBehaviour originalBehavior = StockBehaviour.Aditive;
            var originStockFlow = -1;
            var originalStockFlow = 0;
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Most per-row values are reset here so that a NULL column in this row does not
                // inherit the previous row's value.
                itemSerialNumberStock = new ItemSerialNumberStockData();
                serialNumberType = 0;
                serialNumberGuid = Guid.Empty;
                serialNumberDetailGuid = null;
                originStockFlow = -1;
                originWareHouse = 0;
                destinationWareHouse = 0;
                originalBehavior = StockBehaviour.Aditive;
                originalStockFlow = 0;

                DataRow dataRow = dt.Rows[i];

                // A NULL Guid leaves Guid.Empty, so all such rows fold into the
                // "Guid.Empty_warehouse" entries.
                if (!dataRow.IsNull("Guid"))
                {
                    serialNumberGuid = new Guid(dataRow["Guid"].ToString());
                }
                if (!dataRow.IsNull("OriginWarehouse"))
                {
                    originWareHouse = Convert.ToInt32(dataRow["OriginWarehouse"].ToString());
                }
                if (!dataRow.IsNull("DestinationWarehouse"))
                {
                    destinationWareHouse = Convert.ToInt32(dataRow["DestinationWarehouse"].ToString());
                }
                // Only the first row for a serial/warehouse pair fills the descriptive fields;
                // later rows for the same pair only change AvailableQuantity below. A NULL
                // OriginWarehouse becomes warehouse 0.
                if (itemSerialNumberStockDictionary.ContainsKey(serialNumberGuid + "_" + originWareHouse))
                {
                    itemSerialNumberStock = itemSerialNumberStockDictionary[serialNumberGuid + "_" + originWareHouse];
                }
                else
                {
                    itemSerialNumberStock.Guid = serialNumberGuid;
                    if (!dataRow.IsNull("ItemKeyId"))
                    {
                        itemSerialNumberStock.ItemKeyId = dataRow["ItemKeyId"].ToString();
                    }
                    itemSerialNumberStock.WarehouseId = originWareHouse;
                    // An id missing from the global warehouse list leaves WarehouseDescription
                    // unset.
                    var lstWarehouses = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemSerialNumberStock.WarehouseId);
                    if (lstWarehouses != null)
                    {
                        itemSerialNumberStock.WarehouseDescription = lstWarehouses.Description;
                    }
                    if (!dataRow.IsNull("Identifier1"))
                    {
                        itemSerialNumberStock.Identifier1 = dataRow["Identifier1"].ToString();
                    }
                    if (!dataRow.IsNull("Identifier2"))
                    {
                        itemSerialNumberStock.Identifier2 = dataRow["Identifier2"].ToString();
                    }
                    if (!dataRow.IsNull("Identifier3"))
                    {
                        itemSerialNumberStock.Identifier3 = dataRow["Identifier3"].ToString();
                    }
                    if (!dataRow.IsNull("SerialNumberType"))
                    {
                        serialNumberType = Convert.ToInt32(dataRow["SerialNumberType"].ToString());
                        if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberType))
                        {
                            itemSerialNumberStock.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberType];
                        }
                    }
                    if (!dataRow.IsNull("AttributeCode"))
                    {
                        itemSerialNumberStock.AttributeCode = dataRow["AttributeCode"].ToString();
                    }
                    if (!dataRow.IsNull("BatchGuid"))
                    {
                        itemSerialNumberStock.BatchGuid = new Guid(dataRow["BatchGuid"].ToString());
                    }
                    if (!dataRow.IsNull("BatchKeyId"))
                    {
                        itemSerialNumberStock.BatchKeyId = dataRow["BatchKeyId"].ToString();
                    }
                    if (!dataRow.IsNull("BatchTypeId"))
                    {
                        itemSerialNumberStock.BatchTypeId = Convert.ToInt32(dataRow["BatchTypeId"].ToString());
                    }
                    // Item, group id and group description are filled only when the item key is in
                    // the global item dictionary; ItemGroup may be null, which leaves
                    // GroupDescription null.
                    if (GlobalVars.GlobalDictionaryItems.ContainsKey(itemSerialNumberStock.ItemKeyId))
                    {
                        itemSerialNumberStock.Item = GlobalVars.GlobalDictionaryItems[itemSerialNumberStock.ItemKeyId];
                        itemSerialNumberStock.GroupId = itemSerialNumberStock.Item.GroupId;
                        itemSerialNumberStock.GroupDescription = itemSerialNumberStock.Item.ItemGroup?.Description;
                    }
                    itemSerialNumberStockDictionary.Add(serialNumberGuid + "_" + originWareHouse, itemSerialNumberStock);
                }
                // Keyed by the Guid string alone, so a serial number seen in several warehouses
                // gets one entry here.
                if (!itemSerialNumberDictionary.ContainsKey(serialNumberGuid.ToString()))
                {
                    itemSerialNumberDictionary.Add(serialNumberGuid.ToString(), new ItemSerialNumber
                    {
                        Guid = itemSerialNumberStock.Guid,
                        ItemKeyId = itemSerialNumberStock.ItemKeyId,
                        Identifier1 = itemSerialNumberStock.Identifier1,
                        Identifier2 = itemSerialNumberStock.Identifier2,
                        Identifier3 = itemSerialNumberStock.Identifier3
                    });
                }
                // The presence of a detail GUID decides the flow-5 outcome further down.
                if (!dataRow.IsNull("SerialNumberGuid"))
                {
                    serialNumberDetailGuid = new Guid(dataRow["SerialNumberGuid"].ToString());
                }

                // The line's own flow is reinterpreted against its origin line. A flow-0 line
                // takes the inverse of its origin's flow (1 becomes 2, 2 becomes 1). A line with
                // the same flow as its origin counts as no movement (0) unless the origin was a
                // revaluation. If the origin's behaviour is Open, the result is inverted again,
                // and anything other than 1 or 2 becomes 0. For example, flow 0 with origin flow 1
                // and origin behaviour Open goes 0 → 2 → 1. A NULL OriginalStockFlow leaves 0, so
                // a flow-0 line without an origin stays 0.
                if (!dataRow.IsNull("Stockflow"))
                {
                    originStockFlow = Convert.ToInt32(dataRow["Stockflow"].ToString());
                    if (!dataRow.IsNull("OriginalStockFlow"))
                    {
                        originalStockFlow = Convert.ToInt32(dataRow["OriginalStockFlow"].ToString());
                    }
                    if (!dataRow.IsNull("OriginalStockBehavior"))
                    {
                        originalBehavior = (StockBehaviour)Convert.ToInt32(dataRow["OriginalStockBehavior"].ToString());
                    }
                    if (originStockFlow == 0)
                    {
                        if (originalStockFlow == 1)
                        {
                            originStockFlow = 2;
                        }
                        else if (originalStockFlow == 2)
                        {
                            originStockFlow = 1;
                        }
                    }
                    else if (originStockFlow == originalStockFlow && originalBehavior != StockBehaviour.Revaluation)
                    {
                        originStockFlow = 0;
                    }
                    if (originalBehavior == StockBehaviour.Open)
                    {
                        if (originStockFlow == 1)
                        {
                            originStockFlow = 2;
                        }
                        else if (originStockFlow == 2)
                        {
                            originStockFlow = 1;
                        }
                        else
                        {
                            originStockFlow = 0;
                        }
                    }
                }

                // An Open line whose origin is not Open has its flow inverted when its document
                // type is a purchase; a NULL DocumentTypeId becomes 0, which matches no configured
                // type. An Open origin forces the line's behaviour to Open, so that the behaviour
                // check below counts it.
                if (!dataRow.IsNull("StockBehavior"))
                {
                    originBehavior = (StockBehaviour)Convert.ToInt32(dataRow["StockBehavior"].ToString());
                    if (originBehavior == StockBehaviour.Open && originalBehavior != StockBehaviour.Open)
                    {
                        var documentTypeId = 0;
                        if (!dataRow.IsNull("DocumentTypeId"))
                        {
                            documentTypeId = dataRow.Field<int>("DocumentTypeId");
                        }
                        var documentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == documentTypeId);
                        if (documentType != null && documentType.DocumentType == (int)EDocumentType.Purchase)
                        {
                            if (originStockFlow == 1)
                            {
                                originStockFlow = 2;
                            }
                            else if (originStockFlow == 2)
                            {
                                originStockFlow = 1;
                            }
                        }
                    }
                    if (originalBehavior == StockBehaviour.Open)
                    {
                        originBehavior = StockBehaviour.Open;
                    }
                }

                // Flow 1 adds one and flows 2 and 3 subtract one, but only for Aditive or Open
                // behaviour; other flows or behaviours leave the quantity unchanged. Flow 5 sets
                // the quantity outright. First-SELECT rows always carry SerialNumberGuid because
                // of the INNER JOIN, so they set 1. Second-SELECT rows are filtered to a NULL
                // SerialNumberGuid, so they set 0.
                if (originStockFlow == 1)
                {
                    if (originBehavior == StockBehaviour.Aditive || originBehavior == StockBehaviour.Open)
                    {
                        itemSerialNumberStock.AvailableQuantity += 1;
                    }
                }
                else if (originStockFlow == 2 || originStockFlow == 3)
                {
                    if (originBehavior == StockBehaviour.Aditive || originBehavior == StockBehaviour.Open)
                    {
                        itemSerialNumberStock.AvailableQuantity -= 1;
                    }
                }
                else if (originStockFlow == 5)
                {
                    if (serialNumberDetailGuid.HasValue)
                    {
                        itemSerialNumberStock.AvailableQuantity = 1;
                    }
                    else
                    {
                        itemSerialNumberStock.AvailableQuantity = 0;
                    }
                }
                // A destination warehouse gets the mirror of the origin's change. For example, a
                // flow-2 transfer from warehouse 1 to warehouse 4 takes the "g_1" entry down by
                // one and "g_4" up by one. A new destination entry copies the origin entry's
                // descriptive fields through Clone, then takes a zero quantity and the
                // destination's id and description. Flow 5 leaves the destination unchanged.
                if (destinationWareHouse != 0)
                {
                    itemSerialNumberStockTemp = new ItemSerialNumberStockData();

                    if (itemSerialNumberStockDictionary.ContainsKey(serialNumberGuid + "_" + destinationWareHouse))
                    {
                        itemSerialNumberStockTemp = itemSerialNumberStockDictionary[serialNumberGuid + "_" + destinationWareHouse];
                    }
                    else
                    {
                        itemSerialNumberStockTemp = itemSerialNumberStock.Clone();
                        itemSerialNumberStockTemp.AvailableQuantity = 0;
                        itemSerialNumberStockTemp.WarehouseId = destinationWareHouse;
                        var lstWarehouses = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemSerialNumberStockTemp.WarehouseId);
                        if (lstWarehouses != null)
                        {
                            itemSerialNumberStockTemp.WarehouseDescription = lstWarehouses.Description;
                        }
                        itemSerialNumberStockDictionary.Add(serialNumberGuid + "_" + destinationWareHouse, itemSerialNumberStockTemp);
                    }
                    if (originStockFlow == 1)
                    {
                        if (originBehavior == StockBehaviour.Aditive || originBehavior == StockBehaviour.Open)
                        {
                            itemSerialNumberStockTemp.AvailableQuantity -= 1;
                        }
                    }
                    else if (originStockFlow == 2 || originStockFlow == 3)
                    {
                        if (originBehavior == StockBehaviour.Aditive || originBehavior == StockBehaviour.Open)
                        {
                            itemSerialNumberStockTemp.AvailableQuantity += 1;
                        }
                    }
                }
            }
            // The filters run after every movement is replayed, so excluded warehouses still
            // shaped the transfer arithmetic. Exclude-zero drops only entries equal to 0; negative
            // balances remain.
            if (itemSerialNumberStockDictionary.Count > 0)
            {
                lst = itemSerialNumberStockDictionary.Values.ToList();
                if (_warehouse.Value != "All")
                {
                    lst = lst.Where(x => x.WarehouseId.ToString() == _warehouse.Value).ToList();
                }
                if (_excludeZero.Value)
                {
                    lst = lst.Where(x => x.AvailableQuantity != 0).ToList();
                }

                if (_includeExtraFields.Value)
                {
                    // Extra fields are loaded for every serial number seen, including those
                    // filtered out above. Each remaining row then takes CustomValues by Guid, so
                    // all warehouse rows of one serial number receive the same values.
                    var extendableObjectDataProvider = new ExtendableObjectDataProvider<ItemSerialNumber>();
                    extendableObjectDataProvider.FillAll(itemSerialNumberDictionary);
                    foreach (ItemSerialNumberStockData lstTemp in lst)
                    {
                        string key = lstTemp.Guid.ToString();
                        if (itemSerialNumberDictionary.ContainsKey(key))
                        {
                            lstTemp.CustomValues = itemSerialNumberDictionary[key].CustomValues;
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// The cast requires a List&lt;ItemSerialNumberStockData&gt;; any other IList
        /// implementation fails with an InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<ItemSerialNumberStockData>)values;
        }
    }

    /// <summary>
    /// A row shape whose properties carry localized captions and column widths. Both key columns
    /// render as links to ItemBE entities, and DetailQuantity uses the quantity cell template.
    /// </summary>
    public class ItemsRelatedsData
    {
        [DisplayNameLocalized(31311)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string KeyId { get; set; }

        [DisplayNameLocalized(31314)]
        [ColumnWidth(230)]
        public string Description { get; set; }

        [DisplayNameLocalized(43163)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string DetailKeyId { get; set; }

        [DisplayNameLocalized(43164)]
        [ColumnWidth(230)]
        public string DetailDescription { get; set; }

        [DisplayNameLocalized(31595)]
        [ColumnWidth(230)]
        [QuantityCellTemplate]
        public decimal DetailQuantity { get; set; }
    }


}
