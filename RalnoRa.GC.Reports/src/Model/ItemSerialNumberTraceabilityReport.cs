/*
 * Builds a report of document lines that moved serial-numbered items within a date range, along
 * with each line's batch, identifiers, warehouse and entity. The constructor creates the parameter
 * groups. It also wires the serial-type selection to the identifier captions and the warehouse
 * choice to an immediate Refresh. Refresh runs the SQL from GetQuery through ReportDataProvider,
 * maps the resulting table with GetValuesFromDataTable into _values, and raises ReportRefreshed.
 * GetQuery unions two SELECTs and applies the same user filters to both. The mapping reinterprets
 * each line's stock flow against the origin line it references, and fills the _dates header that
 * GetGenericReport hands out together with the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(ItemSerialNumberTraceabilityData))]
    [ClassTranslation(39624)]
    [ParameterEntityType(typeof(ItemBE))]
    public class ItemSerialNumberTraceabilityReport : ReportBase
    {
        #region Variable Declarations

        /// <summary>
        /// Column definitions come from ItemSerialNumberTraceabilityData through
        /// Extensions.GetColumns once, in the constructor, and Columns returns this same
        /// collection.
        /// </summary>
        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        /// <summary>
        /// Warehouse Ids are held as strings so the sentinel "All" can share the list; GetQuery
        /// treats "All" as no warehouse condition.
        /// </summary>
        private ReportParameterList<string> _warehouse;
        /// <summary>
        /// -1 means any behaviour; any other value adds a StockBehavior equality to both clause
        /// texts.
        /// </summary>
        private ReportParameterList<int> _behaviour;
        /// <summary>
        /// -1 means any type; a change of selection reshapes the identifier fields through
        /// serialNumberTypesSelectedChanged.
        /// </summary>
        private ReportParameterList<int> _serialNumberTypes;
        private ReportParameterLookup<string, ItemBE> _item;
        private ReportParameterLookup<string, Entity> _entity;
        /// <summary>
        /// For each identifier, an empty Value adds no condition and a non-empty one adds an exact
        /// match on the isn column with the same number.
        /// </summary>
        private ReportParameter<string> _identifier1;
        private ReportParameter<string> _identifier2;
        private ReportParameter<string> _identifier3;
        /// <summary>
        /// Rows of the last successful mapping; Refresh and SetValues replace the reference, and
        /// Values and GetGenericReport read it.
        /// </summary>
        private List<ItemSerialNumberTraceabilityData> _values = new List<ItemSerialNumberTraceabilityData>();
        /// <summary>
        /// Report header, written at the end of GetValuesFromDataTable with the item parameter and
        /// the date range, and passed on by GetGenericReport.
        /// </summary>
        private HeaderParameters _dates = new HeaderParameters();
        #endregion

        #region Constructor
        public ItemSerialNumberTraceabilityReport()
        {
            _columns = Extensions.GetColumns(typeof(ItemSerialNumberTraceabilityData));

            // The default range runs from one month ago to today; GetQuery compares both bounds
            // inclusively on calendar date against TaxPointDate.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@p_initialDate",
                Value = Date.Today.AddMonths(-1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@p_finalDate",
                Value = Date.Today,
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>
                 {
                     _initialDate,
                     _finalDate
                 }
            });

            _item = new ReportParameterLookup<string, ItemBE>()
            {
                Name = "Item",
                Caption = Language.Translate(33089),
                Value = "",
                ParamHolder = "@p_item",
                Dynamic = false,
                CaptionWidth = 140
            };

            // Shown as a combo box; the -1 entry added below is both the default and the no-filter
            // option.
            _serialNumberTypes = new ReportParameterList<int>
            {
                Name = "SerialNumberTypes",
                Description = "",
                Caption = string.Concat(Language.Translate(39622), ":"),
                ParamHolder = "@p_serialNumberType",
                Value = -1,
                Dynamic = false,
                ValueWidth = 120,
                CaptionWidth = 140,
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };
            // The handler only changes identifier captions and visibility; it neither rebuilds the
            // query nor calls Refresh.
            _serialNumberTypes.SelectionChanged += serialNumberTypesSelectedChanged;
            _serialNumberTypes.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(39623)));

            // Options follow the enumeration order of the global serial number types and are keyed
            // by each type's Id, which is the key the selection handler looks up.
            foreach (SerialNumberType serialNumberType in GlobalVars.GlobalSerialNumberTypes.Values)
            {
                _serialNumberTypes.ValueList.Add(new KeyValuePair<int, string>(serialNumberType.Id, serialNumberType.Description));
            }

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>
                 {
                     _item,
                     _serialNumberTypes
                     
                 }
            });

            // All three identifiers start visible with generic captions, the same state that the
            // else branch of the selection handler restores.
            _identifier1 = new ReportParameter<string>
            {
                Name = "Identifier1",
                Value = "",
                Caption = string.Concat(Language.Translate(39619), ":"),
                ParamHolder = "@p_identifier1",
                Dynamic = false,
                IsVisible = true
            };

            _identifier2 = new ReportParameter<string>
            {
                Name = "Identifier2",
                Value = "",
                Caption = string.Concat(Language.Translate(39620), ":"),
                ParamHolder = "@p_identifier2",
                Dynamic = false,
                IsVisible = true
            };

            _identifier3 = new ReportParameter<string>
            {
                Name = "Identifier3",
                Value = "",
                Caption = string.Concat(Language.Translate(39621), ":"),
                ParamHolder = "@p_identifier3",
                Dynamic = false,
                IsVisible = true
            };

            // The identifiers get their own group, although it uses the same caption text as the
            // item group above.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33090))
            {
                Parameters = new List<ReportParameter>
                 {
                     _identifier1,
                     _identifier2,
                     _identifier3

                 }
            });

            // Ids are turned into strings because this list is keyed by string, which leaves room
            // for the "All" entry inserted at index 0.
            List<KeyValuePair<string, string>> warehouseList = GlobalVars.GlobalListWarehouses.Select(x => new KeyValuePair<string, string>(x.Id.ToString(), x.Description)).ToList();

            warehouseList.Insert(0, new KeyValuePair<string, string>("All", Language.Translate(33072)));

            _warehouse = new ReportParameterList<string>()
            {
                Name = "Warehouse",
                Caption = Language.Translate(33084),
                ValueList = warehouseList,
                ParamHolder = "@p_warehouse",
                Value = "All",
                Dynamic = false
            };
            // Any property change on the warehouse parameter calls Refresh, which builds the SQL
            // again; the warehouse Value decides in GetQuery whether a condition or " 1 = 1 " is
            // emitted.
            _warehouse.PropertyChanged += new PropertyChangedEventHandler((a, c) => Refresh());

            _behaviour = new ReportParameterList<int>()
            {
                Name = "StockBehaviour",
                Caption = Language.Translate(38093),
                ParamHolder = "@p_behavour",
                Value = -1,
                Dynamic = false
            };
            // -1 is the default and adds no condition; choosing 0, 1 or 2 passes that number as
            // the StockBehavior value.
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(33072)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(31988)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(1, Language.Translate(31989)));
            _behaviour.ValueList.Add(new KeyValuePair<int, string>(2, Language.Translate(31990)));

            // An empty Value adds no entity condition; unlike the other parameters, this one sets
            // ShowOnWidget.
            _entity = new ReportParameterLookup<string, Entity>()
            {
                Name = "Entity",
                Caption = Language.Translate(33025),
                Value = "",
                ParamHolder = "@p_entity",
                ShowOnWidget = true,
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33085))
            {
                Parameters = new List<ReportParameter>
                 {
                     _warehouse,
                     _behaviour,
                     _entity
                 }
            });
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs on each serial type selection. All three identifiers are first hidden and blanked,
        /// so no caption from the previous type survives; then either the chosen type's labels or
        /// the generic ones are applied. Only Caption and IsVisible change. Each identifier's Value
        /// is kept, and GetQuery adds a condition for any non-empty Value whether the field is
        /// shown or not.
        /// </summary>
        private void serialNumberTypesSelectedChanged(object sender, EventArgs e)
        {
            _identifier1.IsVisible = false;
            _identifier1.Caption = "";
            _identifier2.IsVisible = false;
            _identifier2.Caption = "";
            _identifier3.IsVisible = false;
            _identifier3.Caption = "";

            // Both -1 and a type Id missing from the global dictionary fall to the else branch,
            // which shows all three generic identifiers.
            if (_serialNumberTypes.Value != -1 && GlobalVars.GlobalSerialNumberTypes.ContainsKey(_serialNumberTypes.Value))
            {
                var serialNumberType = GlobalVars.GlobalSerialNumberTypes[_serialNumberTypes.Value];
                _identifier1.Caption = string.Concat(serialNumberType.Identifier1, ":");
                // For a known type Identifier1 is always shown, while 2 and 3 appear only when
                // that type's UseIdentifier flags are set. Example: a type with UseIdentifier2
                // true and UseIdentifier3 false shows two fields.
                _identifier1.IsVisible = true;
                if(serialNumberType.UseIdentifier2)
                {
                    _identifier2.Caption = string.Concat(serialNumberType.Identifier2, ":");
                    _identifier2.IsVisible = true;
                }

                if (serialNumberType.UseIdentifier3)
                {
                    _identifier3.Caption = string.Concat(serialNumberType.Identifier3, ":");
                    _identifier3.IsVisible = true;
                }
            }
            else
            {
                _identifier1.IsVisible = true;
                _identifier1.Caption = string.Concat(Language.Translate(39619), ":");
                _identifier2.IsVisible = true;
                _identifier2.Caption = string.Concat(Language.Translate(39620), ":");
                _identifier3.IsVisible = true;
                _identifier3.Caption = string.Concat(Language.Translate(39621), ":");
            }
        }
        #endregion

        #region Properties

        public override string Name
        {
            get { return Language.Translate(39624); }
        }

        /// <summary>
        /// Returns the live list rather than a copy; Refresh and SetValues swap the reference.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(ItemSerialNumberTraceabilityData); }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }
		#endregion
		#region SetValues
		/// <summary>
		/// The cast throws InvalidCastException for any IList that is not a
		/// List&lt;ItemSerialNumberTraceabilityData&gt;; null passes the cast and becomes the new
		/// _values.
		/// </summary>
		public override void SetValues(IList values)
		{
			_values = (List<ItemSerialNumberTraceabilityData>)values;
		}
		#endregion

		#region GetGenericReport
		/// <summary>
		/// Pairs the current rows with _dates, whose fields are written only by
		/// GetValuesFromDataTable.
		/// </summary>
		public override GenericReport GetGenericReport()
        {
            
            return new GenericReport<HeaderParameters, ItemSerialNumberTraceabilityData>()
            {
                Details = _values,
                Header = _dates
            };
        }
        #endregion

        #region Functions
        /// <summary>
        /// The query is built again on each call, so the current parameter values shape the SQL
        /// text. Parameter groups are passed to the provider only when HasParameters is true. A
        /// null table leaves the previous rows in place and ReportRefreshed is still raised,
        /// whereas an exception from mapping propagates before the event.
        /// </summary>
        public override void Refresh()
        {
            DataTable dataTable;
            if (this.HasParameters())
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);
            }
            else
            {
                dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            }

            if (dataTable != null)
            {
                _values = (List<ItemSerialNumberTraceabilityData>)GetValuesFromDataTable(dataTable);
            }

            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Two SELECTs are joined by UNION ALL, with the same column list in the same order;
        /// GetValuesFromDataTable reads those columns by name. ReportQuery.WHERE_CLAUSE sits after
        /// the first branch's joins and OTHER_CLAUSES after the second's. WhereClause and
        /// OtherClauses are built in parallel so every user filter reaches both branches. The final
        /// ORDER BY sorts the whole union by StockDate, DocumentTypeId and SerieId ascending, then
        /// Number descending.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // First branch: document lines joined to serial number detail rows. Its INNER JOIN on
            // ItemSerialNumber drops lines without a detail row, despite the earlier LEFT JOIN.
            // dr2 and db2 reach the origin line, which supplies OriginalStockFlow and
            // OriginalStockBehavior. Second branch: lines with no detail row, matched to serial
            // numbers by item key and attribute code, where IFNULL makes a null code equal an
            // empty one. HAVING removes lines that matched no serial number, and their original
            // columns are NULL.
            ReportQuery query = new ReportQuery
            {
                Sql = "SELECT db.DocumentTypeId AS DocumentTypeId,\r\n" +
                           "        db.SerieId AS SerieId,\r\n" +
                           "        db.Number AS Number,\r\n" +
                           "        db.DocumentGuid AS DocumentGuid,\r\n" +
                           "        isnd.SerialNumberGuid,\r\n" +
                           "        db.ItemKeyId AS ItemKeyId,\r\n" +                 
                           "        db.ItemDescription AS ItemDescription,\r\n" +
                           "        isn.AttributeCode AS AttributeCode,\r\n" +
                           "        ib.KeyId AS BatchKeyId,\r\n" +
                           "        ib.BatchTypeId AS BatchTypeId,\r\n" +
                           "        isn.Identifier1 AS Identifier1,\r\n" +
                           "        isn.Identifier2 AS Identifier2,\r\n" +
                           "        isn.Identifier3 AS Identifier3,\r\n" +
                           "        isn.SerialNumberType AS SerialNumberType,\r\n" +
                           "        db.TaxPointDate AS StockDate,\r\n" +
                           "        db.StockFlow AS StockFlow,\r\n" +
                           "        db2.Stockflow AS OriginalStockFlow,\r\n" +
                           "        db.StockBehavior,\r\n" +
                           "        db2.StockBehavior AS OriginalStockBehavior,\r\n" +
                           "        db.OriginWarehouse AS WarehouseId,\r\n" +
                           "        db.EntityKeyId AS EntityKeyId,\r\n" +
                           "        db.Terminal AS Terminal\r\n" +
                           " FROM\r\n" +
                           "     DocumentsBodys AS db\r\n" +
                           "         LEFT JOIN\r\n" +
                           "     ItemSerialNumberDetail AS isnd ON db.Guid = isnd.DetailGuid AND db.DocumentGuid = isnd.DocumentGuid\r\n" +
						   "         INNER JOIN\r\n" +
						   "     ItemSerialNumber AS isn ON isnd.SerialNumberGuid = isn.Guid\r\n" +
                           "         LEFT JOIN\r\n" +
                           "     ItemBatch AS ib ON isn.BatchGuid = ib.Guid\r\n" +
                           "         LEFT JOIN\r\n" +
                           "     DocumentsReferences AS dr ON isnd.DetailGuid = dr.OriginBodyGuid\r\n" +
                           "         LEFT JOIN\r\n" +
                           "     DocumentsReferences AS dr2 ON isnd.DetailGuid = dr2.DestinationBodyGuid AND dr2.OriginBodyGuid != '00000000-0000-0000-0000-000000000000'\r\n" +
                           "         LEFT JOIN\r\n" +
                           "     DocumentsBodys AS db2 ON dr2.OriginBodyGuid = db2.Guid\r\n" +
                           ReportQuery.WHERE_CLAUSE +
                           "\r\nGROUP BY db.DocumentTypeId, db.SerieId, db.Number, isn.Guid, isn.AttributeCode, isn.BatchGuid, db.OriginWarehouse, db.StockFlow, db2.Stockflow\r\n" +
                           " \r\nUNION ALL \r\n" +
                           "\r\nSELECT \r\n" +
                           "    db.DocumentTypeId AS DocumentTypeId,\r\n" +
                           "    db.SerieId AS SerieId,\r\n" +
                           "    db.Number AS Number,\r\n" +
                           "    db.DocumentGuid AS DocumentGuid,\r\n" +
                           "    isnd.SerialNumberGuid,\r\n" +
                           "    db.ItemKeyId AS ItemKeyId,\r\n" +    
                           "    db.ItemDescription AS ItemDescription,\r\n" +
                           "    isn.AttributeCode AS AttributeCode,\r\n" +
                           "    ib.KeyId AS BatchKeyId,\r\n" +
                           "    ib.BatchTypeId AS BatchTypeId,\r\n" +
                           "    isn.Identifier1 AS Identifier1,\r\n" +
                           "    isn.Identifier2 AS Identifier2,\r\n" +
                           "    isn.Identifier3 AS Identifier3,\r\n" +
                           "    isn.SerialNumberType AS SerialNumberType,\r\n" +
                           "    db.TaxPointDate AS StockDate,\r\n" +
                           "    db.StockFlow AS StockFlow,\r\n" +
                           "    NULL AS OriginalStockFlow,\r\n" +
                           "    db.StockBehavior,\r\n" +
                           "    NULL AS OriginalStockBehavior,\r\n" +
                           "    db.OriginWarehouse AS WarehouseId,\r\n" +
                           "    db.EntityKeyId AS EntityKeyId,\r\n" +
                           "    db.Terminal AS Terminal\r\n" +
                           "FROM\r\n" +
                           "    DocumentsBodys AS db\r\n" +
                           "        LEFT JOIN\r\n" +
                           "    ItemAttributeDetails AS IAD ON db.DocumentGuid = IAD.DocumentGuid AND db.Guid = IAD.DetailGuid\r\n" +
                           "        LEFT JOIN\r\n" +
                           "    ItemSerialNumber AS isn ON db.ItemKeyId = isn.ItemKeyId AND IFNULL(IAD.AttributeCode, '') = IFNULL(isn.AttributeCode, '')\r\n" +
                           "        LEFT JOIN\r\n" +
                           "    ItemSerialNumberDetail AS isnd ON isn.Guid = isnd.SerialNumberGuid AND db.Guid = isnd.DetailGuid\r\n" +
                           "        LEFT JOIN\r\n" +
                           "    ItemBatch AS ib ON isn.BatchGuid = ib.Guid\r\n" +
                           ReportQuery.OTHER_CLAUSES +
                           "\r\nGROUP BY db.DocumentTypeId , db.SerieId , db.Number , isn.Guid , isn.AttributeCode , isn.BatchGuid , db.OriginWarehouse , db.StockFlow\r\n" +
                           "HAVING isn.Guid IS NOT NULL\r\n" +
                           "\r\n" +
                           "ORDER by StockDate, DocumentTypeId, SerieId, Number DESC;",
                WhereClause = "WHERE \r\n" +
                                    "                                    (((db.StockFlow = 1 OR db.StockFlow = 2 OR db.StockFlow = 3 OR NOT dr2.DestinationBodyGuid IS NULL) AND\r\n" +
                                    "                                    NOT isnd.SerialNumberGuid IS NULL) OR (db.StockFlow = 5)) AND\r\n" +
                                    "                                    (DATE(" + _initialDate.ParamHolder + ") <= DATE (db.TaxPointDate) AND \r\n" +
                                    "                                    DATE(" + _finalDate.ParamHolder + ") >= DATE (db.TaxPointDate)) AND \r\n                                    " +
                                    (_warehouse.Value != "All" ? "db.OriginWarehouse = " + _warehouse.ParamHolder + " " : " 1 = 1 ")
                                    ,
                OtherClauses = "WHERE \r\n" +
                                    "                                    db.StockFlow = 5 AND isnd.SerialNumberGuid IS NULL AND\r\n" +
                                    "                                    (DATE(" + _initialDate.ParamHolder + ") <= DATE (db.TaxPointDate) AND \r\n" +
                                    "                                    DATE(" + _finalDate.ParamHolder + ") >= DATE (db.TaxPointDate)) AND \r\n                                    " +
                                    (_warehouse.Value != "All" ? "db.OriginWarehouse = " + _warehouse.ParamHolder + " " : " 1 = 1 ")
                                    ,
                DataTableName = "ItemSerialNumberTraceability"
            };

            // Each optional filter is appended to both texts with the same ParamHolder. The " 1 =
            // 1 " emitted for "All" keeps the leading AND of these appends valid. The base
            // conditions differ. The first branch keeps lines with flow 1, 2 or 3, or lines that
            // are a reference destination, when they have a serial detail, plus any flow 5 line.
            // The second keeps only flow 5 lines without a detail. Both limit TaxPointDate to the
            // inclusive range.
            if (!string.IsNullOrEmpty(_item.Value))
            {
                query.WhereClause += " AND db.ItemKeyId = " + _item.ParamHolder;
                query.OtherClauses += " AND db.ItemKeyId = " + _item.ParamHolder;
            }

            if (_behaviour.Value != -1)
            {
                query.WhereClause += " AND db.StockBehavior = " + _behaviour.ParamHolder;
                query.OtherClauses += " AND db.StockBehavior = " + _behaviour.ParamHolder;
            }

            // -1, the default option, adds no condition; any other value is the selected type's
            // Id.
            if (_serialNumberTypes.Value != -1)
            {
                query.WhereClause += " AND isnd.SerialNumberType = " + _serialNumberTypes.ParamHolder;
                query.OtherClauses += " AND isnd.SerialNumberType = " + _serialNumberTypes.ParamHolder;
            }

            // Identifier values match exactly and only when non-empty; the visibility set by the
            // selection handler plays no part here.
            if (!String.IsNullOrEmpty(_identifier1.Value))
            {
                query.WhereClause += " AND isn.Identifier1 = " + _identifier1.ParamHolder;
                query.OtherClauses += " AND isn.Identifier1 = " + _identifier1.ParamHolder;
            }

            if (!String.IsNullOrEmpty(_identifier2.Value))
            {
                query.WhereClause += " AND isn.Identifier2 = " + _identifier2.ParamHolder;
                query.OtherClauses += " AND isn.Identifier2 = " + _identifier2.ParamHolder;
            }

            if (!String.IsNullOrEmpty(_identifier3.Value))
            {
                query.WhereClause += " AND isn.Identifier3 = " + _identifier3.ParamHolder;
                query.OtherClauses += " AND isn.Identifier3 = " + _identifier3.ParamHolder;
            }

            // The query is returned without being run; Refresh executes it.
            if (!string.IsNullOrEmpty(_entity.Value))
            {
                query.WhereClause += " AND db.EntityKeyId = " + _entity.ParamHolder;
                query.OtherClauses += " AND db.EntityKeyId = " + _entity.ParamHolder;
            }

            return query;
        }

        /// <summary>
        /// Maps query rows to report rows. Each column is read only when it is not DBNull,
        /// otherwise the property keeps its default. Stock flow is reinterpreted against the
        /// originating document line. Any exception stops the loop and is passed on to the
        /// caller.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<ItemSerialNumberTraceabilityData> result = new List<ItemSerialNumberTraceabilityData>();
            // Reset at the top of each row, so the INVENTORY quantity rule sees only the current
            // row's serial number.
            Guid? serialNumberGuid = null;

            // These origin values live outside the loop and are reassigned only inside the
            // StockFlow branch. For a row whose StockFlow is null, they still hold the previous
            // row's values when the StockBehavior step reads them.
            StockFlow originalStockFlow = StockFlow.UNDEFINED;
            StockBehaviour originalStockBehaviour = StockBehaviour.PHYSICAL_STOCK;

            try
            {
                for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
                {
                    serialNumberGuid = null;
                    DataRow row = dataTable.Rows[rowIndex];
                    var itemSerialNumberTraceabilityData = new ItemSerialNumberTraceabilityData();

                    // Every column is guarded by IsNull because the LEFT JOINs and the second
                    // branch yield NULLs, and Field<T> with a value type throws on DBNull.
                    if (!row.IsNull("DocumentTypeId"))
                    {
                        itemSerialNumberTraceabilityData.DocumentTypeId = row.Field<int>("DocumentTypeId");
                    }

                    if (!row.IsNull("SerieId"))
                    {
                        itemSerialNumberTraceabilityData.SerieId = row.Field<int>("SerieId");
                    }

                    if (!row.IsNull("Number"))
                    {
                        itemSerialNumberTraceabilityData.Number = row.Field<int>("Number");
                    }

                    if (!row.IsNull("DocumentGuid"))
                    {
                        // DocumentGuid arrives as text; a value not in a Guid format makes the
                        // constructor throw, which ends the mapping through the catch below.
                        itemSerialNumberTraceabilityData.DocumentGuid = new Guid(row.Field<string>("DocumentGuid"));
                    }

                    if (!row.IsNull("ItemKeyId"))
                    {
                        itemSerialNumberTraceabilityData.ItemKeyId = row.Field<string>("ItemKeyId");
                    }

                    if (!row.IsNull("ItemDescription"))
                    {
                        itemSerialNumberTraceabilityData.ItemDescription = row.Field<string>("ItemDescription");
                    }

                    if (!row.IsNull("AttributeCode"))
                    {
                        // Turns the attribute key into readable text, skipping elements whose
                        // attribute or value is not found. Example: elements resolving to
                        // attribute Color value Red and attribute Size value M give "Color: Red;
                        // Size: M". An empty code leaves AttributeHolder untouched.
                        var attributeCode = row.Field<string>("AttributeCode");
                        if (!string.IsNullOrEmpty(attributeCode))
                        {
                            List<string> attributeVariations = new List<string>();
                            var elements = ItemAttributeElement.FromKey(attributeCode);
                            foreach (var element in elements)
                            {
                                if (GlobalVars.GlobalDicItemAttribute.ContainsKey(element.ItemAttributeId))
                                {
                                    var itemAttribute = GlobalVars.GlobalDicItemAttribute[element.ItemAttributeId];
                                    var variation = itemAttribute.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);

                                    if (variation != null)
                                    {
                                        attributeVariations.Add(itemAttribute.Name + ": " + variation.Value);
                                    }
                                }
                            }

                            itemSerialNumberTraceabilityData.AttributeHolder = string.Join("; ", attributeVariations);
                        }
                    }

                    if (!row.IsNull("BatchKeyId"))
                    {
                        itemSerialNumberTraceabilityData.BatchKeyId = row.Field<string>("BatchKeyId");
                    }

                    // Batch and serial number type ids are shown as descriptions from global
                    // dictionaries; an id missing there leaves the text property at its default.
                    int batchType = 0;
                    if (!row.IsNull("BatchTypeId"))
                    {
                        batchType = row.Field<int>("BatchTypeId");
                        if (GlobalVars.GlobalBatchTypes.ContainsKey(batchType))
                        {
                            itemSerialNumberTraceabilityData.BatchType = GlobalVars.GlobalBatchTypes[batchType].Description;
                        }
                    }

                    if (!row.IsNull("Identifier1"))
                    {
                        itemSerialNumberTraceabilityData.Identifier1 = row.Field<string>("Identifier1");
                    }

                    if (!row.IsNull("Identifier2"))
                    {
                        itemSerialNumberTraceabilityData.Identifier2 = row.Field<string>("Identifier2");
                    }

                    if (!row.IsNull("Identifier3"))
                    {
                        itemSerialNumberTraceabilityData.Identifier3 = row.Field<string>("Identifier3");
                    }


                    int serialNumberType = 0;
                    if (!row.IsNull("SerialNumberType"))
                    {
                        serialNumberType = row.Field<int>("SerialNumberType");
                        if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberType))
                        {
                            itemSerialNumberTraceabilityData.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberType].Description;
                        }
                    }

                    if (!row.IsNull("StockDate"))
                    {
                        itemSerialNumberTraceabilityData.StockDate = row.Field<DateTime>("StockDate");
                    }

                    // When the row has no origin line, the original flow and behaviour default to
                    // UNDEFINED and PHYSICAL_STOCK. With those defaults, the steps below leave the
                    // row's own flow unchanged.
                    if (!row.IsNull("StockFlow"))
                    {
                        itemSerialNumberTraceabilityData.StockFlow = row.Field<StockFlow>("StockFlow");

                        if(!row.IsNull("OriginalStockFlow"))
                        {
                            originalStockFlow = row.Field<StockFlow>("OriginalStockFlow");
                        }
                        else
                        {
                            originalStockFlow = StockFlow.UNDEFINED; 
                        }

                        if(!row.IsNull("OriginalStockBehavior"))
                        {
                            originalStockBehaviour = (StockBehaviour)Convert.ToInt32(row["OriginalStockBehavior"].ToString());
                        }
                        else
                        {
                            originalStockBehaviour = StockBehaviour.PHYSICAL_STOCK;
                        }

                        //Estes annuls têm de reverter o Stock Flow para poder contabilizar as diferentes combinações possíveis entre devoluções, notas de crédito e notas de débito!
                        if(itemSerialNumberTraceabilityData.StockFlow == StockFlow.UNDEFINED)
                        {
                            // An undefined line takes the opposite of its origin's flow: an IN
                            // origin gives OUT and an OUT origin gives IN. Any other origin leaves
                            // the line UNDEFINED.
                            if(originalStockFlow == StockFlow.IN)
                            {
                                itemSerialNumberTraceabilityData.StockFlow = StockFlow.OUT;
                            }
                            else if(originalStockFlow == StockFlow.OUT)
                            {
                                itemSerialNumberTraceabilityData.StockFlow = StockFlow.IN;
                            }
                        }
                        else if(itemSerialNumberTraceabilityData.StockFlow == originalStockFlow && originalStockBehaviour != StockBehaviour.EXPECTED_OUTGOING)
                        {
                            // A line that repeats its origin's flow becomes UNDEFINED, so it adds
                            // nothing to AvailableQuantity below, unless the origin's behaviour is
                            // EXPECTED_OUTGOING. Example: a line with flow OUT whose origin is OUT
                            // with physical behaviour ends UNDEFINED.
                            itemSerialNumberTraceabilityData.StockFlow = StockFlow.UNDEFINED;
                        }
                    }

                    if (!row.IsNull("StockBehavior"))
                    {
                        itemSerialNumberTraceabilityData.StockBehaviour = (StockBehaviour)row.Field<int>("StockBehavior");

                        //Reverter Comportamentos para contabilização 
                        if (originalStockBehaviour == StockBehaviour.EXPECTED_INCOMMING)
                        {
                            // When the origin line was EXPECTED_INCOMMING, the row takes that
                            // behaviour instead of its own.
                            itemSerialNumberTraceabilityData.StockBehaviour = StockBehaviour.EXPECTED_INCOMMING;
                        }
                    }

                    if (!row.IsNull("SerialNumberGuid"))
                    {
                        // Only the presence of this value matters; it feeds the INVENTORY quantity
                        // rule and is not stored on the row.
                        serialNumberGuid = new Guid(row["SerialNumberGuid"].ToString());
                    }

                    // AvailableQuantity describes this row alone, starting from the new instance's
                    // value. IN, OUT and TRANSFER_CORRECT each add one, so the figure is not
                    // signed by direction. INVENTORY sets it to 1 with a serial number and 0
                    // without, and UNDEFINED or other flows leave it unchanged.
                    if (itemSerialNumberTraceabilityData.StockFlow == StockFlow.IN)
                    {
                        itemSerialNumberTraceabilityData.AvailableQuantity++;
                    }
                    else if (itemSerialNumberTraceabilityData.StockFlow == StockFlow.OUT || itemSerialNumberTraceabilityData.StockFlow == StockFlow.TRANSFER_CORRECT)//se for correcção de saldo, conta dentro
                    {
                        itemSerialNumberTraceabilityData.AvailableQuantity++;
                    }
                    else if (itemSerialNumberTraceabilityData.StockFlow == StockFlow.INVENTORY)
                    {
                        if (serialNumberGuid != null)
                        {
                            itemSerialNumberTraceabilityData.AvailableQuantity = 1;
                        }
                        else
                        {
                            itemSerialNumberTraceabilityData.AvailableQuantity = 0;
                        }
                    }

                    if (!row.IsNull("WarehouseId"))
                    {
                        itemSerialNumberTraceabilityData.WarehouseId = row.Field<int>("WarehouseId");
                        // The description is taken from the global warehouse list entry whose Id
                        // equals the value just read.
                        itemSerialNumberTraceabilityData.WarehouseDescription = GlobalVars.GlobalListWarehouses.FirstOrDefault(x => x.Id == itemSerialNumberTraceabilityData.WarehouseId).Description;
                    }

                    if (!row.IsNull("EntityKeyId"))
                    {
                        itemSerialNumberTraceabilityData.EntityKeyId = row.Field<string>("EntityKeyId");
                    }

                    // The name is filled only for keys present in the global entity dictionary. An
                    // INVENTORY row with key "0" gets an empty name; any other entry is cast to
                    // Account to read its Name.
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(itemSerialNumberTraceabilityData.EntityKeyId))
                    {
                        if (itemSerialNumberTraceabilityData.StockFlow == StockFlow.INVENTORY && itemSerialNumberTraceabilityData.EntityKeyId == "0")
                        {
                            itemSerialNumberTraceabilityData.EntityName = "";
                        }
                        else
                        {
                            var account = (Account)GlobalVars.GlobalDictionaryEntities[itemSerialNumberTraceabilityData.EntityKeyId];
                            itemSerialNumberTraceabilityData.EntityName = account.Name;
                        }
                        
                    }

                    if (!row.IsNull("Terminal"))
                    {
                        itemSerialNumberTraceabilityData.Terminal = row.Field<int>("Terminal");
                    }

                    // Only leading rows are filtered. Until something is added, INVENTORY rows
                    // with quantity 0 are dropped; after the first row is in result, such rows are
                    // kept. Example: INVENTORY/0, INVENTORY/0, IN, INVENTORY/0 keeps the last two.
                    if (result.Count == 0 && itemSerialNumberTraceabilityData.StockFlow == StockFlow.INVENTORY && itemSerialNumberTraceabilityData.AvailableQuantity == 0)
                    {
                        continue;
                    }
                    else
                    {
                        result.Add(itemSerialNumberTraceabilityData);
                    }
                    
                }
                
                // The header is written only after every row has been mapped, so a throw leaves
                // _dates unchanged. ItemKeyId takes the parameter object's ToString, not its
                // Value.
                _dates.ItemKeyId = _item.ToString();
                _dates.InitialDate = _initialDate.Value;
                _dates.FinalDate = _finalDate.Value;
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown with throw, which keeps its
                // stack trace; Refresh then leaves _values as it was.
                Console.WriteLine(e);
                throw;
            }

            return result;
        }
        #endregion
    }
}
